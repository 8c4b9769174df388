/*
 * Runs the startup sequence and survives the scene load it starts. Awake restores the sound and
 * music flags from Easy Save 2, defaulting to on, through the setters that apply them. Update
 * freezes the animator until Unity's splash screen finishes. After StartLoading it tells the
 * animator and caches the background manager. Reaching the Done state destroys the object, and
 * MoveToStart shows the main menu and unblocks the UI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using DarkTonic.MasterAudio;

public class Startup : MonoBehaviour
{
    public Animator animator;

    private bool m_gameAudio;
    public bool gameAudio
    {
        get { return m_gameAudio; }
        set
        {
            m_gameAudio = value;
            // Every assignment, including the one in Awake, saves the flag and then sets the
            // master volume to full or to silent.
            ES2.Save<bool>(m_gameAudio, "settings?tag=soundActive");

            if (value == true)
            {
                MasterAudio.MasterVolumeLevel = 1f;
            }
            else
            {
                MasterAudio.MasterVolumeLevel = 0f;
            }
        }
    }

    private bool m_gameMusic;
    public bool gameMusic
    {
        get { return m_gameMusic; }
        set
        {
            m_gameMusic = value;
            // Music is muted at playlist level, which leaves the master volume as gameAudio set
            // it.
            ES2.Save<bool>(m_gameMusic, "settings?tag=musicActive");
            if (value == true)
            {
                MasterAudio.UnmuteAllPlaylists();
            }
            else
            {
                MasterAudio.MuteAllPlaylists();
            }
        }
    }



    private bool loaded;
    private BackgroundManager backgroundManager;

    void Awake()
    {
        // Kept through the single-mode load in StartLoading, so the sequence can finish after this
        // scene is unloaded.
        DontDestroyOnLoad(gameObject);

        if (ES2.Exists("settings?tag=soundActive"))
        {
            gameAudio = ES2.Load<bool>("settings?tag=soundActive");
        }
        else
        {
            gameAudio = true;
        }

        if (ES2.Exists("settings?tag=musicActive"))
        {
            gameMusic = ES2.Load<bool>("settings?tag=musicActive");
        }
        else
        {
            gameMusic = true;
        }

        AdManager.SetGameObjectActive(gameObject, "First");
        AdManager.SetGameObjectActive(gameObject, "Last");
        AdManager.SetGameObjectActive(gameObject, "Label_AGameBy");
        AdManager.SetGameObjectActive(gameObject, "Label_MusicBy");
        AdManager.SetGameObjectActive(gameObject, "Label_Composer");
    }

    void Update()
    {
        if (SplashScreen.isFinished)
        {
            animator.speed = 1f;
        }
        else
        {
            animator.speed = 0f;
        }


        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Done"))
        {
            Destroy(gameObject);
        }
        else if (loaded == true && backgroundManager == null)
        {
            animator.SetBool("loaded", loaded);
            UIManager.Instance.FindCameras();
            backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
        }
    }

    public void StartLoading()
    {
        // UI replaces the current scenes and Menu is added on top. Both load on a later frame, so
        // their lookups wait for Update.
        SceneManager.LoadScene("UI", LoadSceneMode.Single);
        SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
        loaded = true;
    }

    public void MoveToStart()
    {
        backgroundManager.MoveToPosition("MainMenu");
        UIManager.Instance.UnblockAll();
    }
}
