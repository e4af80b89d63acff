using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fortune wheel's layer. Its spin button starts hidden until the player has signed in.
/// </summary>
public class LayerSpinControll : MonoBehaviour
{
    public Button btnSpin;

    public void ShowSpinButton()
    {
        btnSpin.gameObject.SetActive(true);
    }
}
