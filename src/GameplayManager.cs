using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

public class GameplayManager : MonoBehaviour {

    #region Constants
    public float starScore = 2500f;
    public float timeScore = 2500f;
    public string popcornSound = "sfx_collectpopcorn";
    #endregion
    //STAR SOUNDS
    public List<string> starSounds;
    #region Public Variables
    #endregion
    #region Private Variables
    //Private Variables
    //Gameplay stuff
    private GameplayState gameplayState;
    [HideInInspector]
    public int starsCollected;
    [HideInInspector]
    public int starsActivated;
    private float playTime;
    private float timeSinceStart;
    private float timeScale;
    public bool startedPlaying;
    public bool levelStarted;
    //Counters
    private int slidersUsed;
    private int buttonsUsed;
    private int gumsUsed;
    private int balloonsUsed;
    private int spidersUsed;
    private int wheelsUsed;
    private int cordsConnected;
    private int cordsReachedPopcorn;
    private int cordsOnLevel;
    //UI stuff
    private Camera gameplayCamera;
    private Camera endscreenCamera;
    private EndScreenCamera endScreenCameraScript;
    //Level info
    private LevelInfo levelInfo;
    //Dying Respawn
    private bool died;
    //Collected stars
    private List<Transform> collectedStars = new List<Transform>();
    #endregion
    #region Initialization

    private void Start() {
        gameplayCamera = GameObject.Find("GameplayCamera").GetComponent<Camera>();
        endscreenCamera = GameObject.Find("EndScreenCamera").GetComponent<Camera>();
        endScreenCameraScript = endscreenCamera.GetComponent<EndScreenCamera>();
        levelInfo = GameObject.Find("_Info").GetComponent<LevelInfo>();
        GameManager.Instance.SetupIngameManagers(this, gameplayCamera, endScreenCameraScript);
        StartLevel();
    }

    private void Update() {
        //Update the timer according to the time scale
        if (startedPlaying) {
            playTime += Time.deltaTime * timeScale;
        }
        if (levelStarted) {
            timeSinceStart += Time.deltaTime * timeScale;
        }
    }

    #endregion
    #region Functionality

    //Call this whenever gameplay state is changed
    public void SetState(GameplayState state) {
        gameplayState = state;
        switch (gameplayState) {
            case GameplayState.play:
                died = false;
                SolutionManager.Instance.Restart();
                UIManager.Instance.PushOut();
                Messenger.Broadcast("Gameplay Event", GameplayState.play);
                break;
            case GameplayState.died:
                PoolManager.Instance.ResetAll();
                UIManager.Instance.Transition(TransitionManager.TransitionType.restart, this); //Restart from beginning
                died = true;
                break;
            case GameplayState.restart:
                PoolManager.Instance.ResetAll();
                UIManager.Instance.Transition(TransitionManager.TransitionType.restart, this); //Restart from beginning
                break;
            case GameplayState.restartComplete:
                if (!died) { //If we restarted the level instead of getting dead
                    Messenger.Broadcast("Gameplay Event", GameplayState.restart);
                } else if (died) { //If we died then use the right event
                    Messenger.Broadcast("Gameplay Event", GameplayState.died);
                }
                //Reset everything and start over
                Reset();
                SetState(GameplayState.play);
                UIManager.Instance.PushIn("Ingame");
                GameManager.Instance.currentLevelRestarts++;
                break;
            case GameplayState.gameOver:
                //Level is complete
                startedPlaying = false;
                Messenger.Broadcast("Gameplay Event", GameplayState.gameOver);
                //Stop the sizzling sound of the laser
                MasterAudio.StopAllOfSound("sfx_laser_loop");
                //End screen
                UIManager.Instance.PushIn("EndScreen");
                break;
        }
    }

    //Start the timer
    public void StartTimer() {
        if (!levelStarted) {
            timeSinceStart = 0;
            timeScale = 1;
            levelStarted = true;
        }
    }

    //Call this whenever the player interacted with the level i.e. clicked once to use a balloon
    public void InteractedWithLevel() {
        if (!startedPlaying) {
            playTime = 0;
            startedPlaying = true;
        }
    }

    public class Score {
        public int totalScore;
        public int timeBonus;
        public int starBonus;
    }

    public Score ReturnScore() {
        Score score = new Score();
        score.starBonus = (int)(starsCollected * starScore);
        score.timeBonus = (int)(timeScore - ((playTime - 1f) * 500f));
        score.timeBonus = Mathf.Clamp(score.timeBonus, 0, (int)timeScore);
        score.totalScore = score.timeBonus + score.starBonus;
        //If the solution manager limits the score we need to check if this solution is not greater than the medal
        if (SolutionManager.Instance.limitScore) {
            GameManager.Medal medal = GameManager.Instance.GetMedalGoals();
            if (medal != null && medal.scoreAsGoal) {
                score.totalScore = Mathf.Clamp(score.totalScore, 0, medal.scoreGoal);
                score.timeBonus = score.totalScore - score.starBonus;
            } else { //Set all bonuses to zero if the score doesn't matter for the medal or there is no medal
                score.totalScore = score.starBonus;
                score.timeBonus = 0;
            }
        }
        return score;
    }

    //Used in reached exit to check if we have medal
    public bool MedalCollectionCheck() {
        GameManager.Medal medal = GameManager.Instance.GetMedalGoals(); //Returns null if no medals available i.e. logged off
        if (medal == null) {
            return false;
        }
        //Does this level even have a medal?
        if (medal.hasMedal) {
            bool getStarMedal = medal.starGoal == starsCollected;
            bool getTimeMedal = medal.timeGoal >= playTime;
            bool getScoreMedal = medal.scoreGoal <= ReturnScore().totalScore;
            bool getSliderMedal = medal.sliders >= slidersUsed;
            bool getButtonMedal = medal.buttons >= buttonsUsed;
            bool getGumMedal = medal.gums >= gumsUsed;
            bool getBalloonMedal = medal.balloons >= balloonsUsed;
            bool getSpiderMedal = medal.spiders >= spidersUsed;
            bool getWheelMedal = medal.wheels >= wheelsUsed;
            int possibleMedals = 0;
            int listedMedals = 0;
            if (medal.starsAsGoal) {
                possibleMedals++;
                if (getStarMedal) {
                    listedMedals++;
                }
            }
            if (medal.timeAsGoal) {
                possibleMedals++;
                if (getTimeMedal) {
                    listedMedals++;
                }
            }
            if (medal.scoreAsGoal) {
                possibleMedals++;
                if (getScoreMedal) {
                    listedMedals++;
                }
            }
            if (medal.useSliders) {
                possibleMedals++;
                if (getSliderMedal) {
                    listedMedals++;
                }
            }
            if (medal.useButtons) {
                possibleMedals++;
                if (getButtonMedal) {
                    listedMedals++;
                }
            }
            if (medal.useGums) {
                possibleMedals++;
                if (getGumMedal) {
                    listedMedals++;
                }
            }
            if (medal.useBalloons) {
                possibleMedals++;
                if (getBalloonMedal) {
                    listedMedals++;
                }
            }
            if (medal.useSpiders) {
                possibleMedals++;
                if (getSpiderMedal) {
                    listedMedals++;
                }
            }
            if (medal.useWheels) {
                possibleMedals++;
                if (getWheelMedal) {
                    listedMedals++;
                }
            }
            return (listedMedals == possibleMedals);
        }
        return false;
    }

    //Can call this to query the current state
    public GameplayState GetState() {
        return gameplayState;
    }

    //Set with the level generator
    public void SetCordsOnLevel(int cords) {
        cordsOnLevel = cords;
    }

    //Count collected stars
    public void StarCollected(Transform star) {
        //make sure we don't count stars twice
        for (int i = 0; i < collectedStars.Count; i++) {
            if (collectedStars[i] == star) {
                return;
            }
        }
        collectedStars.Add(star);
        starsCollected++;
        //Make a sound
        MasterAudio.PlaySound(starSounds[starsCollected - 1]);
    }

    //Star was activated or deactivated
    public int StarActivated(bool activated) {
        if (activated) {
            starsActivated++;
        } else {
            starsActivated--;
        }
        return starsActivated;
    }

    //Slider was used
    public void UsedSlider() {
        InteractedWithLevel();
        slidersUsed++;
    }

    //Gum was used
    public void UsedGum() {
        InteractedWithLevel();
        gumsUsed++;
    }

    //Button was used
    public void UsedButton() {
        InteractedWithLevel();
        buttonsUsed++;
    }

    //Balloon was used
    public void UsedBalloon() {
        InteractedWithLevel();
        balloonsUsed++;
    }

    //Wheel was used
    public void UsedWheel() {
        InteractedWithLevel();
        wheelsUsed++;
    }

    //Spider was used
    public void UsedSpider() {
        InteractedWithLevel();
        spidersUsed++;
    }

    public bool RestartBeforeSolution(bool medalSolution) {
        //If we pause all objects we need to restart first
        if (levelInfo.solutionInfo.pauseAllTimedObjectsAtOnce || levelInfo.solutionInfo.pauseOnlyTimedStars) {
            return true;
        }
        //If we try a solution for the medal and there are either a time score goal or a score goal we need to restart
        if (medalSolution) {
            GameManager.Medal medal = GameManager.Instance.GetMedalGoals();
            if (medal != null && (medal.scoreAsGoal || medal.timeAsGoal)) {
                return true;
            }
        }
        //If none off objects was used i.e. none of the above is true we don't need to restart
        int objectsUsed = slidersUsed + balloonsUsed + buttonsUsed + gumsUsed + spidersUsed + wheelsUsed;
        return (objectsUsed != 0);
    }

    //Return the current timer since the started the level
    public float GetTimeSinceStart() {
        return timeSinceStart;
    }

    //Set timer scaling i.e. 0 or 1
    public void SetTimeScale(float scale) {
        timeScale = scale;
    }

    //Cord reached the exit
    public void CordReachedExit() {
        cordsConnected++;
        if (cordsConnected >= cordsOnLevel) {
            //Reset simulation
            SolutionManager.Instance.ResetSolution();
            //Level is complete
            SetState(GameplayState.gameOver);
        }
    }

    //Cord reached a popcorn
    public void CordReachedPopcorn() {
        cordsReachedPopcorn++;
        MasterAudio.PlaySound(popcornSound);
        if (cordsReachedPopcorn >= cordsOnLevel) {
            //Level is complete
            Messenger.Broadcast("Gameplay Event", GameplayState.reachedPopcorn);
        }
    }

    //Return active camera
    public Camera GetActiveCamera() {
        if (!gameplayCamera) {
            return null;
        }
        if (gameplayCamera.enabled) {
            return gameplayCamera;
        } else {
            return endscreenCamera;
        }
    }

    #region Init

    private void StartLevel() {
        //Start the actual gameplay process
        SetState(GameplayState.play);
    }

    //Reset to original state
    private void Reset() {
        collectedStars.Clear();
        starsCollected = 0;
        starsActivated = 0;
        cordsConnected = 0;
        gumsUsed = 0;
        slidersUsed = 0;
        buttonsUsed = 0;
        balloonsUsed = 0;
        spidersUsed = 0;
        wheelsUsed = 0;
        cordsReachedPopcorn = 0;
        playTime = 0;
        timeSinceStart = 0;
        startedPlaying = false;
        levelStarted = false;
        timeScale = 1;
    }
    #endregion
    #endregion
}
