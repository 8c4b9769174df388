/*
 * Controls the pause screen. Each OnEnable restarts a countdown of pauseDelay seconds, after which
 * Update sets Time.timeScale to 0. Every way out restores timeScale to 1 and resumes the laser
 * loop sound group before switching menus. Restart also sets GameplayManager to its restart state.
 */
using UnityEngine;

public class Menu_Pause : MonoBehaviour
{
    public float pauseDelay;
    float pauseTimer;
    public MedalBar medalBar;

    GameplayManager gameplayManager;
    Menu menu;

    void Start()
    {
        menu = GetComponent<Menu>();
    }

    void OnEnable()
    {
        // GameplayManager is looked up by name on every enable; without it the medal bar is not
        // set up and restart only logs.
        if (GameObject.Find("_GameplayManager")) {
            gameplayManager = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
            SetupMedal();
        }

        // The countdown uses Time.deltaTime, which still advances because time has not been frozen
        // yet.
        pauseTimer = pauseDelay;

        AdManager.loadAd(0);
    }

    void Update()
    {
        if(pauseTimer > 0)  {
            pauseTimer -= Time.deltaTime;

            // Setting the timer to 0 stops the countdown from firing again until the next
            // OnEnable.
            if(pauseTimer <= 0)  {
                PauseGame();
				pauseTimer = 0;
            }
        }   
			
		// Escape resumes only when the menu is not transitioning and no popup is open.
		if(!menu.isInTransition() && Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive)
			OnClickPlay();
    }

    public void OnClickPlay()
    {
        UnPauseGame();
        UIManager.Instance.PushIn("Ingame");
    }

    public void OnClickLevelSelect()
    {
        // Time is restored before leaving, because level select is loaded while paused otherwise.
        UnPauseGame();
        UIManager.Instance.PushOut();
        GameManager.Instance.LoadLevelSelect();

        DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("sfx_laser_loop");
    }

    public void OnClickRestart()
    {
        UnPauseGame();
        UIManager.Instance.PushIn("Ingame");

        // Without a GameplayManager, restart only switches back to the in-game menu.
        if (gameplayManager) {
            gameplayManager.SetState(GameplayState.restart);
        }
        else {
            Debug.Log("GameplayManager is Null");
        }
    }

    public void OnClickMedalGoal()
    {
        UIManager.Instance.PopIn("MedalGoal");
    }

    void PauseGame()
    {
        Time.timeScale = 0;
    }

    void UnPauseGame()
    {
        // Resumes the laser loop that was paused elsewhere, before time is restored.
        DarkTonic.MasterAudio.MasterAudio.UnpauseSoundGroup("sfx_laser_loop");

        Time.timeScale = 1;
    }

    void SetupMedal()
    {
        bool hasMedal = GameManager.Instance.GetMedalStatus();

        medalBar.Setup(
            hasMedal,
            hasMedal
        );
    }
}
