/*
 * Records which weapon the player picked in the menu. Each public method is a handler with no
 * parameters: it sets nameGun to a fixed weapon name, stores it under the PlayerPrefs key
 * "nameGun", reads it back into nameGun and logs it. PlayerControl.Start later reads the same key
 * to decide which gun object to turn on.
 */
using UnityEngine;

public class MenuGun : MonoBehaviour
{
    public string nameGun;
    /// <summary>
    /// The stored string has to match a key in PlayerControl.gunDictionary exactly. If it doesn't,
    /// that lookup fails and the player gets the "Default" gun (AK).
    /// </summary>
    public void SaveDeagle()
    {
        nameGun = "Deagle";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SaveGlock()
    {
        nameGun = "Glock";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }


    public void SaveVector()
    {
        nameGun = "Vector";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SaveMP5()
    {
        nameGun = "MP5";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SaveAK()
    {
        nameGun = "AK";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
         Debug.Log (nameGun);
    }

    public void SaveM249()
    {
        nameGun = "M249";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SaveBarret()
    {
        nameGun = "Barret";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SaveCrossbow()
    {
        nameGun = "Crossbow";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SaveGrenade()
    {
        nameGun = "Grenade";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    public void SavePanzer()
    {
        nameGun = "Panzer";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

    /// <summary>
    /// "Distructor" is spelled the same way as the dictionary key in PlayerControl, so the lookup
    /// finds the ParticleDistructor object.
    /// </summary>
    public void SaveDistructor()
    {
        nameGun = "Distructor";
        PlayerPrefs.SetString("nameGun", nameGun);
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
    }

}
