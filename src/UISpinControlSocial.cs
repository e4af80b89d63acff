/*
 * Login panel that gates the spin: either button plays a click sound and starts that network's
 * login; success hides the panel and reveals the spin button on the controller passed to Show, and
 * failure shows a localized error.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UISpinControlSocial : MonoBehaviour {

	public Text txtMessage;
	public Button btnLoginFB;
	public Button btnLoginVK;

	private LayerSpinControll m_controller;
	private void Start () {
		btnLoginFB.onClick.AddListener (OnClickFBLogin);
		btnLoginVK.onClick.AddListener (OnClickVKLogin);
	}

	void OnClickVKLogin () {
		Singleton<MusicControll> .Instance.MakeSoundClickButton ();
		Singleton<VkontakteManager>.Instance.Login(OnLogin);
	}

	void OnClickFBLogin () {
		Singleton<MusicControll> .Instance.MakeSoundClickButton ();
		Singleton<FacebookManager>.Instance.Login(OnLogin);
	}

	void OnLogin(bool success) {
		if (success) {
			gameObject.SetActive (false);
			// m_controller stays null if the panel was enabled without Show, so a successful login
			// then only hides it.
			if (m_controller != null) {
				m_controller.ShowSpinButton ();
			}
		} else {
			txtMessage.text = Localizator.Get ("message_login_error");
		}
	}

	void OnEnable() {
		// Resets the prompt each time the panel becomes active, replacing any earlier error text.
		txtMessage.text = Localizator.Get ("need_login");
	}

	private void OnDestroy()
	{
		btnLoginFB.onClick.RemoveAllListeners ();
		btnLoginVK.onClick.RemoveAllListeners ();
	}

	public void Hide () {
		gameObject.SetActive (false);
	}

	public void Show(LayerSpinControll layerSpinControll) {
		m_controller = layerSpinControll;

		gameObject.SetActive (true);
	}
}
