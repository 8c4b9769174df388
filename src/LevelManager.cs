using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {
    //Public members
    public Animator loadscreenAnimation;
    //Private members
    private LoadState loadState;
    private string loadWorldID;
    private string loadLevelID;
    //Level and menu root
    private GameObject levelBackground;
    private GameObject menuBackground;

    private GameObject introRoot;

    //For menu and world transition
    private BackgroundManager backgroundManager;

    #region Enums
    private enum LoadState { LoadLevel, LoadNextLevel, LoadWorldSelect, LoadLevelSelect, LoadIntro };
    #endregion
    #region Initialization

    private void Start() {
        menuBackground = GameObject.Find("MenuBackground");
    }

    /// <summary>
    /// Load a level.
    /// </summary>
    /// <param name="worldID">World ID.</param>
    /// <param name="levelID">Level ID.</param>
    public void LoadLevel(string worldID, string levelID) {
        //Block UI again in case it wasn't already blocked
        UIManager.Instance.BlockAll();
        //Load it up
        loadState = LoadState.LoadLevel;
        loadWorldID = worldID;
        loadLevelID = levelID;
        PushInLoadScreen();
    }

    //Load level intro
    public void LoadIntro(string worldID, string levelID) {
        UIManager.Instance.BlockAll();
        loadState = LoadState.LoadIntro;
        loadWorldID = worldID;
        loadLevelID = levelID;
        PushInLoadScreen();
    }

    //Intro completed
    public void IntroComplete() {
        LoadLevel(loadWorldID, loadLevelID);
    }

    /// <summary>
    /// Loads the next level from within a level.
    /// </summary>
    /// <param name="levelID">Level ID.</param>
    public void LoadNextLevel(string levelID) {
        loadState = LoadState.LoadNextLevel;
        loadLevelID = levelID;
        StartLoading();
    }

    /// <summary>
    /// Load the world selection.
    /// </summary>
    public void LoadWorldSelect() {
        UIManager.Instance.BlockAll();
        loadState = LoadState.LoadWorldSelect;
        PushInLoadScreen();
    }

    /// <summary>
    /// Load the level selection.
    /// </summary>
    public void LoadLevelSelect() {
        UIManager.Instance.BlockAll();
        loadState = LoadState.LoadLevelSelect;
        PushInLoadScreen();
    }
    #endregion
    #region Functionality

    /// <summary>
    /// Starts the loading from game to game, level to level.
    /// </summary>
    public void StartLoading() {
        //First restart our pool manager
        SolutionManager.Instance.Restart();
        PoolManager.Instance.ResetAll();
        GameManager.Instance.currentLevelRestarts = 0;
        //QualityNames
        string quality = QualityManager.Instance.quality;
        string backgroundQuality = QualityManager.Instance.backgroundQuality;
        //Load
        if (loadState == LoadState.LoadLevel) {
            //Destroy background so we can load new one
            Destroy(menuBackground);
            Destroy(introRoot);
            Destroy(GameObject.Find("_GameplayManager"));
            SceneManager.LoadScene(loadLevelID, LoadSceneMode.Single);
            SceneManager.LoadScene(loadWorldID + backgroundQuality, LoadSceneMode.Additive);
            SceneManager.LoadScene("Gameplay", LoadSceneMode.Additive);
            UIManager.Instance.FindCameras();
            UIManager.Instance.PushOut();
            MusicManager.Instance.SwitchToIngame();
            QualityManager.Instance.GoToIngame();
            ScenesLoaded();
        } else if (loadState == LoadState.LoadNextLevel) {
            //Destroy background so we can load new one
            Destroy(GameObject.Find("_GameplayManager"));
            //Load Level
            SceneManager.LoadScene(loadLevelID, LoadSceneMode.Single);
            SceneManager.LoadScene("Gameplay", LoadSceneMode.Additive);
            UIManager.Instance.PushIn("Ingame");
        } else if (loadState == LoadState.LoadLevelSelect || loadState == LoadState.LoadWorldSelect) {
            //Destroy background so we can load new one
            Destroy(levelBackground);
            Destroy(GameObject.Find("_GameplayManager"));
            SceneManager.LoadScene("Menu", LoadSceneMode.Single);
            UIManager.Instance.FindCameras();
            MusicManager.Instance.SwitchToMenu();
            QualityManager.Instance.GoToMainMenu();
            ScenesLoaded();
            UIManager.Instance.PushOut();
        } else if (loadState == LoadState.LoadIntro) {
            MusicManager.Instance.SwitchToIntro();
            Destroy(menuBackground);
            Destroy(GameObject.Find("_GameplayManager"));
            SceneManager.LoadScene("Intro"+quality, LoadSceneMode.Single);
            //Load Intro
            introRoot = GameObject.Find("Intro");
            UIManager.Instance.PushOut();
            QualityManager.Instance.GoToIngame();
            ScenesLoaded();
        }
        //Cleanup listeners
        Messenger.Cleanup();
    }

    /// <summary>
    /// Activates the UI again when scene loading is completed.
    /// </summary>
    public void LoadCompleted() {
        //Find new root objects
        if (loadState == LoadState.LoadLevel) {
            levelBackground = GameObject.Find("LevelBackground");
            UIManager.Instance.PushIn("Ingame");
        } else if (loadState == LoadState.LoadWorldSelect) {
            menuBackground = GameObject.Find("MenuBackground");
            backgroundManager = menuBackground.transform.Find("_BackgroundManager").GetComponent<BackgroundManager>();
            backgroundManager.TeleportToPosition("WorldSelect");
        } else if (loadState == LoadState.LoadLevelSelect) {
            menuBackground = GameObject.Find("MenuBackground");
            backgroundManager = menuBackground.transform.Find("_BackgroundManager").GetComponent<BackgroundManager>();
            backgroundManager.TeleportToPosition("LevelSelect");
        }
        UIManager.Instance.UnblockAll();
    }

    /// <summary>
    /// Executes stuff needed when all scenes were loaded.
    /// </summary>
    private void ScenesLoaded() {
        PushOutLoadScreen();
    }
    #endregion
    #region Animations
    //Animations when loading
    private void PushInLoadScreen() {
        MusicManager.Instance.FadeOutAll();
        loadscreenAnimation.SetBool("active", true);
    }

    private void PushOutLoadScreen() {
        loadscreenAnimation.SetBool("active", false);
    }
    #endregion
}
