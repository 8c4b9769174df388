/*
 * Loads a recorded level solution from a Resources file and walks the player through it one step
 * at a time, placing pooled marker objects and snap points for the current step. DrawLevelSolution
 * loads the steps and draws the first one. After that, each Update checks the current step's goal
 * against live level objects, rewinds to any earlier step the player has undone, and in some modes
 * slows time toward the last recorded timestamp. LoadSolution appends to the step list, so
 * Restart, which installs fresh lists, has to run before loading another solution. ButtonPress and
 * GumLetGo steps wait on CustomInput calls that clear their customEventNeeded flag.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class SolutionManager : MonoBehaviour {

  /// <summary>
  /// Set in Awake, so the last instance to wake is the one other code reaches.
  /// </summary>
  public static SolutionManager Instance { get; private set; }

  [System.Serializable]
  public class SolutionStep
  {
    /// <summary>
    /// Matched against LevelInfo.UniqueObject.id to find the live object this step moves, and
    /// against the id passed to CustomInput.
    /// </summary>
    public int objectID;
    public SolutionStepType stepType;
    /// <summary>
    /// Target position for placement steps; Tongue and Gum markers are placed here, and slider and
    /// spider handles snap to it.
    /// </summary>
    public Vector3 position;
    /// <summary>
    /// Only read from the file for Balloon and Wheel steps: the target balloon scale, rounded to
    /// one decimal, or the target wheel alpha.
    /// </summary>
    public float scale;
    /// <summary>
    /// Only read for Button, ButtonPress, Tongue and Gum steps. It is the marker's up vector for
    /// buttons and the handle's goal position for Tongue and Gum.
    /// </summary>
    public Vector3 direction;
    /// <summary>
    /// While true, a ButtonPress step is not complete, and a Gum step that directly follows a
    /// GumLetGo step cannot complete.
    /// </summary>
    public bool customEventNeeded = false;
    public float timeStamp;
    /// <summary>
    /// Line vertices for the Tongue and Gum guide line; only filled for those two types.
    /// </summary>
    public List<Vector3> points;
    /// <summary>
    /// Pooled markers are created the first time the step is drawn and reused when ErrorCheck
    /// rewinds to it. For Gum, index 1 is the goal marker.
    /// </summary>
    public List<SolutionObject> solutionVisualObjects;
  }

  [System.Serializable]
  public class LevelSolution
  {
    public int levelIndex;
    public int worldIndex;
    public List<SolutionStep> solutionSteps;
    /// <summary>
    /// Rebuilt in LoadSolution to parallel solutionSteps index for index. TimeCheck reads only the
    /// last entry.
    /// </summary>
    public List<float> timeStamps;
  }

  public enum SolutionStepType
  {
    Tack,
    Spike,
    Balloon,
    Zapper,
    ButtonPress,
    Star,
    Tongue,
    Gum,
    Button,
    GumLetGo,
    Spider,
    Wheel
  }

  /// <summary>
  /// Steps at index maxStep and beyond are not drawn. With drawSteps 3, steps 0 to 2 are shown, and
  /// completing step 2 sets reachedSolutionLimit.
  /// </summary>
  private int maxStep;

  public LevelSolution activeLevelSolution = new LevelSolution();
  public bool showingSolution;
  public bool reachedSolutionLimit = false;
  /// <summary>
  /// These three fields hold a request made by DrawSolutionCheck while a restart runs first.
  /// DrawLevelSolution clears the flag.
  /// </summary>
  public bool showSolutionOnNextStart = false;
  public bool showMedal = false;
  /// <summary>
  /// Set by TimeCheck once time pausing is active, and cleared by Restart.
  /// </summary>
  public bool limitScore = false;
  public int showSolutionOnNextStartSteps = 0;

  private string slowMotionId = "active";
  private string slowMotionSound = "sfx_solution_slowmotion";
  private string showSolutionSound = "sfx_solution_activated";
  /// <summary>
  /// Index into activeLevelSolution.solutionSteps. It moves forward in Update and can move back in
  /// ErrorCheck.
  /// </summary>
  private int currentSolutionStep;
  /// <summary>
  /// True only for a medal solution whose medal goal is score or time. Together with the level's
  /// solutionInfo flags, it turns on the slowdown in TimeCheck.
  /// </summary>
  private bool pauseForMedal;

  public Animator slowMotionAnimator;

  private PoolManager poolManager;
  private CordManager cordManager;
  private LevelInfo levelInfo;
  private GameplayManager gameplayManager;
  private List<LevelInfo.UniqueObject> uniqueObjects = new List<LevelInfo.UniqueObject>();

  private void Awake()
  {
    Instance = this;
  }

  void Start () {
    poolManager = GameObject.Find("_PoolManager").GetComponent<PoolManager>();
  }

  void Update () {
    // The range guard also ensures that solutionSteps, and so timeStamps, is not empty before
    // TimeCheck reads the last timestamp.
    if (showingSolution && currentSolutionStep < activeLevelSolution.solutionSteps.Count)
    {
      TimeCheck();
      // ErrorCheck runs before the goal check, so a rewind it triggers changes which step is
      // tested next.
      ErrorCheck();
      // If the step is done, update to the next one
      if (CheckStepGoal(currentSolutionStep))
      {
        StepCompleted(currentSolutionStep + 1);
      }
    }
  }

  /// <summary>
  /// Only tests whether the world and level file exists; the same name pattern is built in
  /// LoadSolution.
  /// </summary>
  public bool IsSolutionAvailable(bool medal)
  {
    int world = GameManager.Instance.GetCurrentWorldIndex();
    int level = GameManager.Instance.GetCurrentLevelIndex();
    ES2Settings settings = new ES2Settings();
    settings.saveLocation = ES2Settings.SaveLocation.Resources;
    string fileName = "";
    if (medal)
    {
      fileName = "medalsolution_level" + world + "-" + level + ".bytes";
    }
    else
    {
      fileName = "solution_level" + world + "-" + level + ".bytes";
    }

    if (ES2.Exists(fileName, settings))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// A drawSteps value of 0 means no limit, which in practice is 100 steps. The medal flag picks
  /// the medal solution file and may enable the slowdown at the last timestamp.
  /// </summary>
  public void DrawLevelSolution(int drawSteps = 0, bool medal = false)
  {
    // Loading appends to activeLevelSolution.solutionSteps, so any steps already in the list are
    // kept.
    LoadSolution(GameManager.Instance.GetCurrentWorldIndex(), GameManager.Instance.GetCurrentLevelIndex(), medal);

    if (activeLevelSolution == null || poolManager == null)
    {
      showingSolution = false;
      return;
    }

    // These references are looked up on each draw rather than in Start, because CheckStepGoal and
    // TimeCheck need the objects of the current level.
    cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
    levelInfo = GameObject.Find("_Info").GetComponent<LevelInfo>();
    pauseForMedal = false;
    if (medal)
    {
      GameManager.Medal goals = GameManager.Instance.GetMedalGoals();
      if (goals != null && (goals.scoreAsGoal || goals.timeAsGoal)) pauseForMedal = true;
    }
    // DrawNextStep and GetStepObject search this list to attach snap points and to read live
    // transforms.
    uniqueObjects = levelInfo.GetUniqueObjects();
    if(drawSteps == 0)
    {
      maxStep = 100;
    }
    else
    {
      maxStep = drawSteps;
    }
    // Draws the step at currentSolutionStep. Restart sets this index to 0, and nothing here resets
    // it.
    DrawNextStep();

    showingSolution = true;
    showSolutionOnNextStart = false;
    showMedal = false;
    reachedSolutionLimit = false;
  }

  /// <summary>
  /// If the gameplay manager asks for a restart first, the request is stored and the level
  /// restarts. Otherwise the solution is drawn right away.
  /// </summary>
  public void DrawSolutionCheck(int steps, bool medal)
  {
    if (GameManager.Instance.gameplayManager.RestartBeforeSolution(medal))
    {
      showSolutionOnNextStart = true;
      showMedal = medal;
      showSolutionOnNextStartSteps = steps;

      gameplayManager = GameManager.Instance.gameplayManager;
      gameplayManager.SetState(GameplayState.restart);

      UIManager.Instance.PushOut();
    }
    else
    {
      DrawLevelSolution(steps, medal);
      MasterAudio.PlaySound(showSolutionSound);
      Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionButton);
    }
  }

  /// <summary>
  /// Hides the markers but keeps the steps and the current index, so drawing the next step
  /// continues from the same place.
  /// </summary>
  public void HideLevelSolution()
  {
    for (int i = 0; i < activeLevelSolution.solutionSteps.Count; i++)
    {
      int objCount = activeLevelSolution.solutionSteps[i].solutionVisualObjects.Count;
      for (int j = 0; j < objCount; j++)
      {
        // Unity's bool conversion skips markers that have been destroyed or are null.
        if(activeLevelSolution.solutionSteps[i].solutionVisualObjects[j])
          activeLevelSolution.solutionSteps[i].solutionVisualObjects[j].Hide();
      }
    }
    showingSolution = false;
  }

  /// <summary>
  /// Returns every pooled solution marker and undoes the slow-motion animator and sound that
  /// PauseObjects started.
  /// </summary>
  public void ResetSolution()
  {
    activeLevelSolution.solutionSteps.Clear();
    poolManager.ResetPool(PoolManager.ItemType.SolutionObject);
    // The animator is only touched once it is initialized, since setting parameters before that
    // has no effect.
    if (slowMotionAnimator.isInitialized)
    {
      slowMotionAnimator.SetBool(slowMotionId, false);
      slowMotionAnimator.Play("Waiting");
    }
    MasterAudio.StopAllOfSound(slowMotionSound);
    showingSolution = false;
    reachedSolutionLimit = false;
    showMedal = false;
    pauseForMedal = false;
  }

  /// <summary>
  /// Gameplay code reports releases and button presses here. Input only counts while a solution is
  /// being shown.
  /// </summary>
  public void CustomInput(SolutionStepType type, int? objectId = null)
  {
    if (showingSolution)
    {
      // The GumLetGo step has already passed, because its goal check always returns true. The flag
      // that matters is therefore on the previous step, and clearing it lets the following Gum
      // step complete.
      if (type == SolutionStepType.GumLetGo && currentSolutionStep != 0)
      {
        SolutionStep prevStep = activeLevelSolution.solutionSteps[currentSolutionStep - 1];
        if (prevStep.stepType == SolutionStepType.GumLetGo && prevStep.customEventNeeded) prevStep.customEventNeeded = false;
      }
      else if (type == SolutionStepType.ButtonPress && currentSolutionStep < activeLevelSolution.solutionSteps.Count)
      {
        SolutionStep buttonPressStep = activeLevelSolution.solutionSteps[currentSolutionStep];
        if (buttonPressStep.stepType == SolutionStepType.ButtonPress)
        {
          // The nullable id is compared as a lifted equality. A null objectId never matches, so a
          // ButtonPress without an id completes nothing.
          if (objectId == buttonPressStep.objectID)
          {
            buttonPressStep.customEventNeeded = false;
          }
        }
      }
    }
  }

  /// <summary>
  /// Installs fresh empty lists, so the next LoadSolution starts clean.
  /// </summary>
  public void Restart()
  {
    activeLevelSolution = new LevelSolution();
    activeLevelSolution.solutionSteps = new List<SolutionStep>();
    activeLevelSolution.timeStamps = new List<float>();
    currentSolutionStep = 0;
    limitScore = false;

    if (showingSolution || DebugSettings.Instance.saveSolution) ResetSolution();
  }

  /// <summary>
  /// Walks back from the step before the current one. Any earlier step whose goal no longer holds
  /// causes a rewind to it, unless its object is also moved by the current step or by a later step
  /// that is still satisfied. Example: current step 2 moves object 9 and step 1 moves object 7. If
  /// step 1 fails, the walk rewinds to step 1. If step 1 holds, 7 is recorded, and then a failing
  /// step 0 on object 5 rewinds, while one on object 7 does not.
  /// </summary>
  private void ErrorCheck()
  {
    List<int> errorIds = new List<int>();
    for (int i = currentSolutionStep - 1; i >= 0; i--)
    {
      errorIds.Add(activeLevelSolution.solutionSteps[currentSolutionStep].objectID);
      bool completed = false;
      // Spider steps are never checked again and count as completed.
      if (activeLevelSolution.solutionSteps[i].stepType != SolutionStepType.Spider) completed = CheckStepGoal(i);
      else completed = true;
      if (!completed)
      {
        bool error = false;
        for (int j = 0; j < errorIds.Count; j++)
        {
          if (activeLevelSolution.solutionSteps[i].objectID == errorIds[j])
          {
            error = true;
          }
        }
        if (!error)
        {
          // StepCompleted hides the current markers and makes step i current again. Its markers
          // already exist, so DrawNextStep just shows them again.
          StepCompleted(i);
        }
      }
      else errorIds.Add(activeLevelSolution.solutionSteps[i].objectID);
    }
  }

  /// <summary>
  /// Slows time toward the last recorded timestamp. This applies only when the whole solution is
  /// drawn, meaning maxStep is at least the step count, and the level or the medal asks for
  /// pausing.
  /// </summary>
  private void TimeCheck()
  {
    if (maxStep < activeLevelSolution.solutionSteps.Count) return;
    bool pauseAllTimedObjectsAtOnce = levelInfo.solutionInfo.pauseAllTimedObjectsAtOnce;
    bool pauseOnlyTimedStars = levelInfo.solutionInfo.pauseOnlyTimedStars;
    float timeSinceStart = GameManager.Instance.gameplayManager.GetTimeSinceStart();
    int stepCount = activeLevelSolution.timeStamps.Count;
    float pauseAtTime = 0f;
    float timeScale = 1f;
    if (pauseAllTimedObjectsAtOnce || pauseOnlyTimedStars || pauseForMedal)
    {
      pauseAtTime = activeLevelSolution.timeStamps[stepCount - 1];
    }
    else return;
    // InverseLerp runs from the last timestamp T down to T - 0.25 and is clamped. With T = 10, a
    // time of 9.75 or earlier gives 1, 9.875 gives 0.5, and 10 or later gives 0, which freezes the
    // timed objects.
    timeScale = Mathf.InverseLerp(pauseAtTime, pauseAtTime - 0.25f, timeSinceStart);
    PauseObjects(timeScale);
    limitScore = true;
  }

  private void PauseObjects(float timeScale)
  {
    GameManager.Instance.gameplayManager.SetTimeScale(timeScale);
    // Below 0.95 the slow-motion animator and sound run. Otherwise the animator flag is cleared.
    if (timeScale < 0.95f)
    {
      slowMotionAnimator.SetBool(slowMotionId, true);
      MasterAudio.PlaySound(slowMotionSound);
    }
    else slowMotionAnimator.SetBool(slowMotionId, false);
    levelInfo.SetTimeScale(timeScale);
  }

  /// <summary>
  /// Returns true when the live object meets the step's goal. When the goal is not met and this is
  /// the current step, the markers are shown. Calls made from ErrorCheck for earlier steps also run
  /// any Balloon marker updates.
  /// </summary>
  private bool CheckStepGoal(int stepIndex)
  {
    // Looked up before the type check. Only the Balloon, Wheel and position branches dereference
    // it, so those steps need a matching unique object.
    LevelInfo.UniqueObject stepObject = GetStepObject(activeLevelSolution.solutionSteps[stepIndex].objectID);
    if (stepIndex < activeLevelSolution.solutionSteps.Count)
    {
      SolutionStep stepRef = activeLevelSolution.solutionSteps[stepIndex];
      int solutionObjectCount = activeLevelSolution.solutionSteps[stepIndex].solutionVisualObjects.Count;
      if (stepRef.stepType == SolutionStepType.Tongue)
      {
        Transform handleT = cordManager.GetHandleTransform(stepRef.objectID);
        CordManager.CordState handleState = cordManager.GetState(handleT);
        // Vector2 conversion drops z, so only x and y are compared.
        float distToGoal = Vector2.Distance(stepRef.direction, handleT.position);
        if (distToGoal < 0.2f && handleState == CordManager.CordState.moveToEnd)
        {
          return true;
        }
      }
      else if (stepRef.stepType == SolutionStepType.Balloon)
      {
        // Rounds to one decimal so the scale can be compared with the stored scale. For example,
        // 0.63 becomes 6.3, then 6, then 0.6.
        float scaleY = Mathf.Round(stepObject.transform.localScale.y * 10) / 10;
        // The balloon marker follows the live balloon, and its arrows show which way to resize it.
        stepRef.solutionVisualObjects[0].transform.position = stepObject.transform.position;
        if (scaleY == stepRef.scale)
        {
          return true;
        }
        else if (scaleY < stepRef.scale)
        {
          stepRef.solutionVisualObjects[0].ArrowsScaleUp();
        }
        else
        {
          stepRef.solutionVisualObjects[0].ArrowsScaleDown();
        }
      }
      else if (stepRef.stepType == SolutionStepType.Gum)
      {
        Transform handleT = cordManager.GetHandleTransform(stepRef.objectID);
        CordManager.CordState handleState = cordManager.GetState(handleT);
        float distToGoal = Vector2.Distance(stepRef.direction, handleT.position);
        if (stepIndex != 0)
        {
          SolutionStep prevStep = activeLevelSolution.solutionSteps[stepIndex - 1];
          // Blocks the Gum goal until CustomInput reports the release for the GumLetGo step before
          // it.
          if (prevStep.stepType == SolutionStepType.GumLetGo && prevStep.customEventNeeded) return false;
        }
        // Gum uses a looser radius of 1 unit and needs the handle stuck, while Tongue uses 0.2 and
        // moveToEnd.
        if (distToGoal < 1f && handleState == CordManager.CordState.stuck)
        {
          return true;
        }
      }
      else if (stepRef.stepType == SolutionStepType.Wheel)
      {
        float wheelVisualAlpha = stepObject.wheel.GetCurrentAlpha();
        // Exact float equality; the wheel's snap point is set to this same scale in DrawNextStep.
        if (wheelVisualAlpha == stepRef.scale)
        {
          return true;
        }
      }
      else if (stepRef.stepType == SolutionStepType.GumLetGo)
      {
        // GumLetGo completes at once. Its real condition is checked through the flag by the Gum
        // step that follows.
        return true;
      }
      else if (stepRef.stepType == SolutionStepType.ButtonPress)
      {
        return !stepRef.customEventNeeded;
      }
      else
      {
        // Tack, Spike, Star, Zapper, Button and Spider steps are done when the object is within
        // 0.05 units of the stored position in x and y.
        float epsilon = 0.05f;
        if (Vector2.Distance(stepRef.position, stepObject.transform.position) < epsilon)
        {
          return true;
        }
      }
      // Only the current step shows its markers. The GumLetGo and ButtonPress branches return
      // earlier and never get here.
      if (stepIndex == currentSolutionStep)
      {
        for (int i = 0; i < solutionObjectCount; i++)
        {
          activeLevelSolution.solutionSteps[stepIndex].solutionVisualObjects[i].Show();
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Hides the markers of the current step and then moves to nextStep, which may be later or, from
  /// ErrorCheck, earlier. Moving past the last step draws nothing; Update then stops because its
  /// range check fails.
  /// </summary>
  private void StepCompleted(int nextStep)
  {
    int objCount = activeLevelSolution.solutionSteps[currentSolutionStep].solutionVisualObjects.Count;
    for (int i = 0; i < objCount; i++)
    {
      activeLevelSolution.solutionSteps[currentSolutionStep].solutionVisualObjects[i].Hide();
    }
    currentSolutionStep = nextStep;
    if (currentSolutionStep < activeLevelSolution.solutionSteps.Count)
    {
      if (currentSolutionStep < maxStep)
      {
        DrawNextStep();
      }
      else
      {
        // The next step exists but is beyond the requested limit, so the guide stops and the UI is
        // told to refresh its solution button.
        reachedSolutionLimit = true;
        showingSolution = false;
        Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionButton);
      }
    }
  }

  private void DrawNextStep()
  {
    if (currentSolutionStep < activeLevelSolution.solutionSteps.Count)
    {
      SolutionStep stepRef = activeLevelSolution.solutionSteps[currentSolutionStep];
      // GumLetGo has no marker. Setting the flag makes the following Gum step wait for
      // CustomInput.
      if (stepRef.stepType == SolutionStepType.GumLetGo)
      {
        stepRef.customEventNeeded = true;
        return;
      }

      // Markers are built only on the first draw of a step. When ErrorCheck rewinds to a step, its
      // existing markers are reused as they are.
      if (stepRef.solutionVisualObjects.Count == 0)
      {
        if (stepRef.stepType == SolutionStepType.Tongue || stepRef.stepType == SolutionStepType.Gum)
        {
          //Draw tongue line from solutionSteps[i].direction to solutionSteps[i].position
          GameObject line = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Tongue", null, Vector3.zero);
          line.SetActive(true);
          stepRef.solutionVisualObjects.Add(line.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].objectID = stepRef.objectID;
          stepRef.solutionVisualObjects[0].line.ClearVertices();
          stepRef.solutionVisualObjects[0].line.SetVertices(stepRef.points);
          stepRef.solutionVisualObjects[0].line.Rebuild(true);
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
          // Only the first step's guide line appears after a one-second delay.
          if (currentSolutionStep == 0)
          {
            stepRef.solutionVisualObjects[0].showDelay = 1f;
          }
          else
            stepRef.solutionVisualObjects[0].showDelay = 0f;
          if (stepRef.stepType == SolutionStepType.Gum)
          {
            GameObject goal = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Gum", null, Vector3.zero);
            stepRef.solutionVisualObjects.Add(goal.GetComponent<SolutionObject>());
            stepRef.solutionVisualObjects[1].transform.position = stepRef.direction;
          }
        }
        else if (stepRef.stepType == SolutionStepType.Tack || stepRef.stepType == SolutionStepType.Spider)
        {
          GameObject markerTack;
          if (stepRef.stepType == SolutionStepType.Tack)
            markerTack = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Tack", null, Vector3.zero);
          else
            markerTack = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Spider", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(markerTack.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
        }

        else if (stepRef.stepType == SolutionStepType.Spike)
        {
          //Set the spike position from solutionSteps[i].position
          GameObject markerSpike = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Spike", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(markerSpike.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
        }

        else if (stepRef.stepType == SolutionStepType.Star)
        {
          //Set the star position from solutionSteps[i].position
          GameObject markerStar = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Star", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(markerStar.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
        }

        else if (stepRef.stepType == SolutionStepType.Zapper)
        {
          //Set the zapper position from solutionSteps[i].position
          GameObject markerZapper = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Zapper", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(markerZapper.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
        }

        else if (stepRef.stepType == SolutionStepType.Button)
        {
          //Set the position from solutionSteps[i].position
          GameObject markerButton = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "Button", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(markerButton.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
          stepRef.solutionVisualObjects[0].transform.up = stepRef.direction;
        }

        else if (stepRef.stepType == SolutionStepType.ButtonPress)
        {
          //Set the position from solutionSteps[i].position
          GameObject markerButton = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "ButtonPress", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(markerButton.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.up = stepRef.direction;
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
          // Set only when the marker is first created. CustomInput clears it when the matching
          // button is pressed.
          stepRef.customEventNeeded = true;
        }

        else if (stepRef.stepType == SolutionStepType.Balloon)
        {
          GameObject marker;
          float scaleTiny = 0.4f;
          float scaleSmall = 0.6f;
          float scaleMedium = 0.8f;
          // The marker prefab is chosen by exact scale: 0.4 uses tiny, 0.6 small, 0.8 medium, and
          // any other value large.
          if (stepRef.scale == scaleTiny)
            marker = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "BalloonTiny", null, Vector3.zero);
          else if (stepRef.scale == scaleSmall)
            marker = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "BalloonSmall", null, Vector3.zero);
          else if (stepRef.scale == scaleMedium)
            marker = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "BalloonMedium", null, Vector3.zero);
          else
            marker = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "BalloonLarge", null, Vector3.zero);
          stepRef.solutionVisualObjects.Add(marker.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
        }

        else if (stepRef.stepType == SolutionStepType.Wheel)
        {
          LevelInfo.UniqueObject wheelStep = GetStepObject(activeLevelSolution.solutionSteps[currentSolutionStep].objectID);
          GameObject marker = null;
          // The arrow direction comes from the wheel's alpha at the first draw: left if the target
          // is below the current alpha, otherwise right.
          if (stepRef.scale < wheelStep.wheel.GetCurrentAlpha())
          {
            marker = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "WheelLeft", null, Vector3.zero);
          }
          else
          {
            marker = poolManager.ActivateFromPool(PoolManager.ItemType.SolutionObject, "WheelRight", null, Vector3.zero);
          }
          stepRef.solutionVisualObjects.Add(marker.GetComponent<SolutionObject>());
          stepRef.solutionVisualObjects[0].transform.position = stepRef.position;
        }
      }

      for (int i = 0; i < stepRef.solutionVisualObjects.Count; i++)
      {
        stepRef.solutionVisualObjects[i].Show();
      }

      // Gives the step's live object a snap target. Slider handles and spiders snap to the
      // position and wheels to the scale, and only the first matching component is used, in that
      // order.
      for (int i = 0; i < uniqueObjects.Count; i++)
      {
        if (stepRef.objectID == uniqueObjects[i].id && uniqueObjects[i].sliderHandle != null)
        {
          uniqueObjects[i].sliderHandle.SetSnapPoint(stepRef.position);
        }
        else if (stepRef.objectID == uniqueObjects[i].id && uniqueObjects[i].spider != null)
        {
          uniqueObjects[i].spider.SetSnapPoint(stepRef.position);
        }
        else if (stepRef.objectID == uniqueObjects[i].id && uniqueObjects[i].wheel != null)
        {
          uniqueObjects[i].wheel.SetSnapPoint(stepRef.scale);
        }
      }
    }
  }

  /// <summary>
  /// Linear search of the current level's unique objects; returns null if no object has the id.
  /// </summary>
  private LevelInfo.UniqueObject GetStepObject(int id)
  {
    for (int i = 0; i < uniqueObjects.Count; i++)
    {
      if (uniqueObjects[i].id == id)
      {
        return uniqueObjects[i];
      }
    }
    return null;
  }

  /// <summary>
  /// File layout: a step count, then for each step its type, object id, position and timestamp.
  /// Balloon and Wheel steps add a scale. Button and ButtonPress add a direction. Tongue and Gum
  /// add a direction, a point count and that many points.
  /// </summary>
  private void LoadSolution(int worldIndex, int levelIndex, bool medal)
  {
    ES2Settings settings = new ES2Settings();
    settings.saveLocation = ES2Settings.SaveLocation.Resources;
    string fileName = "";
    if (medal)
    {
      fileName = "medalsolution_level" + worldIndex + "-" + levelIndex + ".bytes";
    }
    else
    {
      fileName = "solution_level" + worldIndex + "-" + levelIndex + ".bytes";
    }
    Debug.Log("Loading: " + fileName);

    activeLevelSolution.levelIndex = levelIndex;
    activeLevelSolution.worldIndex = worldIndex;

    // A missing file only logs a message, and the step list stays as it was.
    if (ES2.Exists(fileName, settings))
    {
      using (ES2Reader reader = ES2Reader.Create(fileName, settings))
      {
        int stepCount = reader.Read<int>();
        for (int i = 0; i < stepCount; i++)
        {
          SolutionStep step = new SolutionStep();
          step.stepType = (SolutionStepType)reader.Read<int>();
          step.objectID = reader.Read<int>();
          step.position = reader.Read<Vector3>();
          step.timeStamp = reader.Read<float>();
          if (step.stepType == SolutionStepType.Balloon || step.stepType == SolutionStepType.Wheel)
          {
            step.scale = reader.Read<float>();
          }
          else if (step.stepType == SolutionStepType.Button || step.stepType == SolutionStepType.ButtonPress)
          {
            step.direction = reader.Read<Vector3>();
          }
          else if (step.stepType == SolutionStepType.Tongue || step.stepType == SolutionStepType.Gum)
          {
            step.direction = reader.Read<Vector3>();
            int pointCount = reader.Read<int>();
            step.points = new List<Vector3>();
            for (int j = 0; j < pointCount; j++)
            {
              step.points.Add(reader.Read<Vector3>());
            }
          }
          step.solutionVisualObjects = new List<SolutionObject>();
          activeLevelSolution.solutionSteps.Add(step);
        }
      }
    }
    else
    {
      Debug.Log("Solution not found for levelIndex: " + fileName);
    }
    // Rebuilt from every step in the list, including any kept from before, so it stays parallel to
    // solutionSteps.
    activeLevelSolution.timeStamps = new List<float>();
    for (int i = 0; i < activeLevelSolution.solutionSteps.Count; i++)
    {
      activeLevelSolution.timeStamps.Add(activeLevelSolution.solutionSteps[i].timeStamp);
    }
  }

  /// <summary>
  /// Reads only the leading step count of the non-medal file, and returns 0 if the file does not
  /// exist.
  /// </summary>
  public int GetCurrentLevelsNumberOfSteps()
  {
    int world = GameManager.Instance.GetCurrentWorldIndex();
    int level = GameManager.Instance.GetCurrentLevelIndex();
    int numberOfSteps = 0;
    ES2Settings settings = new ES2Settings();
    settings.saveLocation = ES2Settings.SaveLocation.Resources;
    string fileName = "solution_level" + world + "-" + level + ".bytes";
    if (ES2.Exists(fileName, settings))
    {
      using (ES2Reader reader = ES2Reader.Create(fileName, settings))
      {
        numberOfSteps = reader.Read<int>();
      }
    }
    return numberOfSteps;
  }
}
