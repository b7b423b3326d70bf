using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;


/// <summary>
/// Static flag read by PlayerControl.Start when the game scene spawns the player, so the menu
/// choice carries across scenes.
/// </summary>
public class ArmorToggleControl : MonoBehaviour
{
    public Toggle armorToggle;
    public static bool armorEnable; // Static-переменная armorEnable


    /// <summary>
    /// Resets both the flag and the toggle on each menu load so they start in agreement.
    /// </summary>
    private void Start()
    {
        armorEnable = false;
        armorToggle.isOn = false;
    }

    public void ArmorEnable()
    {
        // Flips rather than reading armorToggle.isOn, so it stays in step only if the toggle
        // starts off and every change calls this once.
        armorEnable = !armorEnable; //Если ArmorEnable == True, ArmorEnable =False. Если ArmorEnable == False, ArmorEnable = True
        Debug.Log("ArmorEnable:" + armorEnable.ToString());

    }
}
