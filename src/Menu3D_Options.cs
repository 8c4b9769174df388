/*
 * Runs the options screen. Start copies GameManager's sound and music flags into paired on/off
 * icons and hides the debug, privacy and game-service controls. Each toggle flips a GameManager
 * flag and redraws its icon pair. Other handlers open popups, or restore purchases and show more
 * games after a connection check. Escape returns to the main menu when this screen is the active
 * background position.
 */
using UnityEngine;

public class Menu3D_Options : MonoBehaviour
{
    public GameObject soundOn;
    public GameObject soundOff;

    public GameObject musicOn;
    public GameObject musicOff;

    public GameObject debugButton;
    public GameObject privacyButton;

    BackgroundManager backgroundManager;

    void Start()
    {
        // Found by object name; Update reads it every frame.
        backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();

        // Without a GameManager, the icon pairs keep the state set in the scene.
        if (GameManager.Instance)
        {
            soundOn.SetActive(GameManager.Instance.gameAudio);
            soundOff.SetActive(!GameManager.Instance.gameAudio);

            musicOn.SetActive(GameManager.Instance.gameMusic);
            musicOff.SetActive(!GameManager.Instance.gameMusic);
        }

        debugButton.SetActive(false);
        privacyButton.SetActive(false);

        AdManager.SetGameObjectActive(this.gameObject, "Middle", 0, false);

        AdManager.SetGameObjectActive(this.gameObject, "Icon_GPGS", 0, false);
        AdManager.SetGameObjectActive(this.gameObject, "Button_Leaderboards", 0, false);
        AdManager.SetGameObjectActive(this.gameObject, "Button_Achievements", 0, false);
    }

    void Update()
    {
        // Escape counts only with no popup open, Options as the active position and the background
        // at rest.
        if(Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive && backgroundManager.activePositionName == "Options" && !backgroundManager.movingToTarget)
            OnClickBack();
    }

    public void OnClickPrivacy()
    {
        Noodle.Gdpr.UI.GdprConsentPopupWindow.Show(trackingAllowed => {
            });
    }

    public void OnClickSoundToggle()
    {
        // Passes the inverse of the stored flag; SetSoundSetting then redraws the icons from
        // GameManager.
        SetSoundSetting(!GameManager.Instance.gameAudio);
    }

    public void OnClickMusicToggle()
    {
        SetMusicSetting(!GameManager.Instance.gameMusic);
    }

    public void OnClickLeaderboards()
    {
        GameServiceManager.Instance.OpenLeaderboard();
    }

    public void OnClickAchievements()
    {
        GameServiceManager.Instance.OpenAchievementList();
    }

    public void OnClickChangeLanguage()
    {
        UIManager.Instance.PopIn("ChangeLanguage");
    }

    public void OnClickRestorePurchases()
    {
        // Restore starts only after GameManager confirms a connection; otherwise the
        // CheckConnection popup opens.
        if (GameManager.Instance.isConnectionVerified() == true)
            TransactionManager.Instance.RestorePurchases();
        else
            UIManager.Instance.PopIn("CheckConnection");
    }

    public void OnClickDebugSettings()
    {
        UIManager.Instance.PopIn("DebugMenu");
    }

    public void OnClickCredits()
    {
        UIManager.Instance.PopIn("Credits");
    }

    public void OnClickMoreGames()
    {
        // Same connection gate as restore, here guarding the more-games page.
        if (GameManager.Instance.isConnectionVerified())
            NoodleNewsClient.ShowMoreGames();
        else
            UIManager.Instance.PopIn("CheckConnection");
    }

    public void OnClickBack()
    {
        // Returns to the main menu position; Update uses the same path for Escape.
        backgroundManager.MoveToPosition("MainMenu");
    }
    
    /// <summary>
    /// Writes the flag first and then reads it back for both icons, keeping the on and off icons
    /// exact opposites.
    /// </summary>
    void SetSoundSetting(bool active)
    {
        GameManager.Instance.gameAudio = active;
        soundOn.SetActive(GameManager.Instance.gameAudio);
        soundOff.SetActive(!GameManager.Instance.gameAudio);
    }

    /// <summary>
    /// Same pattern as SetSoundSetting, for the music flag and its icon pair.
    /// </summary>
    void SetMusicSetting(bool active)
    {
        GameManager.Instance.gameMusic = active;
        musicOn.SetActive(GameManager.Instance.gameMusic);
        musicOff.SetActive(!GameManager.Instance.gameMusic);
    }    
}
