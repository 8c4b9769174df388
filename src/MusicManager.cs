/*
 * Switches background music between a menu playlist and an in-game playlist, each on its own
 * MasterAudio PlaylistController found by object name. The inMenu and inIntro flags record which
 * mode is active. The Switch methods cross-fade between the controllers, and the focus handler
 * stops or restarts the active mode's playlist when the app loses or regains focus. The Switch
 * methods and FadeOutAll expect both controllers to exist.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class MusicManager : MonoBehaviour {

    #region Public Variables

    public static MusicManager Instance { get; private set; }

    #endregion
    #region Private Variables
    private bool inIntro;
    private PlaylistController playlistControllerIngame;
    private PlaylistController playlistControllerMenu;
    private string ingameController = "PlaylistController_Ingame";
    private string menuController = "PlaylistController_Menu";
    private string ingamePlaylist = "music_ingame";
    private string menuPlaylist = "music_menu";

    private bool inMenu = true;
    #endregion

    #region Initialization
    // Use this for initialization

    void Awake () {
        // Set in Awake so other scripts can reach it from their Start.
        Instance = this;
    }

    /// <summary>
    /// Either controller may be missing from the scene, so each lookup is guarded. Only the menu
    /// playlist starts here.
    /// </summary>
    void Start () {
        GameObject ingameControllerObject = GameObject.Find(ingameController);
        GameObject menuControllerObject = GameObject.Find(menuController);
		if (ingameControllerObject) {
			playlistControllerIngame = ingameControllerObject.GetComponent<PlaylistController> ();	
		}
		if (menuControllerObject) {
			playlistControllerMenu = menuControllerObject.GetComponent<PlaylistController> ();
		}
		if (playlistControllerMenu) {
			playlistControllerMenu.StartPlaylist (menuPlaylist);
			inMenu = true;
		}
	}

    /// <summary>
    /// In-game music checks the gameAudio setting, while menu music checks gameMusic. Regaining
    /// focus restarts the playlist by name instead of resuming it.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        //We dont want music to play in intro or while game-manager is not active
        if (inIntro || !GameManager.Instance) {
            return;
        }
        //Stop music
        if (!focus) {
            //Ingame
            if (playlistControllerIngame && GameManager.Instance.gameAudio && !inMenu) {
                playlistControllerIngame.StopPlaylist();
            } else if (playlistControllerMenu && GameManager.Instance.gameMusic && inMenu) {
                playlistControllerMenu.StopPlaylist();
            }
        } else { //Start music
            //Ingame
            if (playlistControllerIngame && GameManager.Instance.gameAudio && !inMenu) {
                playlistControllerIngame.StartPlaylist (ingamePlaylist);
            } else if (playlistControllerMenu && GameManager.Instance.gameMusic && inMenu) {
                playlistControllerMenu.StartPlaylist (menuPlaylist);
            }
        }

    }
    #endregion
    #region Functionality

    /// <summary>
    /// Starts in-game music, fading it to full volume over one second while the menu fades out over
    /// 0.2 seconds.
    /// </summary>
    public void SwitchToIngame() {
		inIntro = false;
		playlistControllerIngame.StartPlaylist (ingamePlaylist);
		playlistControllerIngame.FadeToVolume (1f, 1f);
		playlistControllerMenu.FadeToVolume (0, 0.2f);
		inMenu = false;
	}

	public void SwitchToMenu() {
		inIntro = false;
		playlistControllerIngame.FadeToVolume (0, 0.2f);
		playlistControllerMenu.StartPlaylist (menuPlaylist);
		playlistControllerMenu.FadeToVolume (1f, 1f);
		inMenu = true;
	}

    /// <summary>
    /// Only sets the flag, which stops focus changes from starting music during the intro.
    /// </summary>
    public void SwitchToIntro() {
        inIntro = true;
    }

	public void FadeOutAll() {
		playlistControllerIngame.FadeToVolume (0, 0.5f);
		playlistControllerMenu.FadeToVolume (0f, 0.5f);
	}

    #endregion
}
