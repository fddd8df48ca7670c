using UnityEngine;

/// <summary>
/// Account login (Combu). Only logging out is handled here: it forgets the remembered login.
/// </summary>
public class SkyGlassCombuLicenseManager : MonoBehaviour
{
    private DataController.DataController dataController;

    void Start()
    {
        dataController = FindObjectOfType<DataController.DataController>();
    }

    /// <summary>
    /// Clears auto-login and the saved user name and password, then saves the preferences.
    /// </summary>
    public void LogoutButtonPress()
    {
        dataController.playerSettings.autologin = false;
        dataController.playerSettings.combuRememberLogin = "False";
        dataController.playerSettings.combuSavedUsername = "";
        dataController.playerSettings.combuSavedPassword = "";
        dataController.SavePlayerPreferences();
    }
}
