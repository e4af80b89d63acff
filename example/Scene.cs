using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's objects around the social panel, made as Unity loads them, with the inspector's fields
/// set before the objects wake: the sound manager with a blank click clip, the wheel's layer with its
/// hidden spin button, and the hidden panel with its message text and two sign-in buttons.
/// </summary>
public class Scene
{
    public readonly UISpinControlSocial Panel;
    public readonly LayerSpinControll Layer;

    public Scene()
    {
        Singleton<MusicControll>.Instance.clickSound = AudioClip.Create("click", 1, 1, 44100, false);

        Layer = new GameObject("LayerSpin").AddComponent<LayerSpinControll>();
        Layer.btnSpin = Hidden("btnSpin").AddComponent<Button>();

        Panel = Hidden("UISpinControlSocial").AddComponent<UISpinControlSocial>();
        Panel.txtMessage = new GameObject("txtMessage").AddComponent<Text>();
        Panel.btnLoginFB = new GameObject("btnLoginFB").AddComponent<Button>();
        Panel.btnLoginVK = new GameObject("btnLoginVK").AddComponent<Button>();
    }

    /// <summary>
    /// Runs frames until no Start or coroutine waits for another one.
    /// </summary>
    public static void RunFrames()
    {
        for (int i = 0; i < 1000 && Frames.Run(); i++)
        {
        }
    }

    private static GameObject Hidden(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }
}
