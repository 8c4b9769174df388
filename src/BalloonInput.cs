/*
 * Reads mouse input on this balloon's input collider while no cord is active. A press starts a
 * hold; a release before timeToHoldBeforeShrink calls Grow. A longer hold makes FixedUpdate call
 * Shrink every physics step until release. The first use is reported to GameplayManager once per
 * restart.
 */
using UnityEngine;

public class BalloonInput : MonoBehaviour
{
    public LayerMask inputLayerMask;
    CircleCollider2D inputCollider;
    public Animator balloonAnimator;
    public Balloon balloon;
    public float timeToHoldBeforeShrink = 0.3f;

    bool holding;
    float holdTimer;
    bool usedOnce;

    // Managers
    private CordManager cordManager;
    private GameplayManager gameplayManager;


    private void Start()
    {
        inputCollider = GetComponent<CircleCollider2D>();

        // The cord manager is required, but the gameplay manager is optional and checked before
        // each use.
        cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        GameObject gameplayManagerObj = GameObject.Find("_GameplayManager");
        if (gameplayManagerObj)
        {
            gameplayManager = gameplayManagerObj.GetComponent<GameplayManager>();
        }
    }

    private void Update()
    {
        // While a cord is active, presses and releases are both ignored, so a hold already started
        // carries on.
        if (!cordManager.IsAnyCordActive())
        {
            CheckInput();
        }

    }
    private void FixedUpdate()
    {
        if (holding)
        {
            holdTimer += Time.fixedDeltaTime;

            // Shrink picks a new level on every call after the threshold, so a long hold steps the
            // balloon down to minSize.
            if (holdTimer >= timeToHoldBeforeShrink)
            {
                balloon.Shrink();
            }
        }
        else
        {
            holdTimer = 0;
        }
    }
    void CheckInput()
    {
        if (!Camera.main)
            return;

        if (Input.GetMouseButtonDown(0) && !holding)
        {
            // Counts only when the collider found at the cursor on inputLayerMask is this one.
            if (inputCollider == Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), inputLayerMask))
            {
                balloonAnimator.SetBool("Holding", true);
                holding = true;

                if (!usedOnce)
                {
                    if (gameplayManager)
                        gameplayManager.UsedBalloon();
                    usedOnce = true;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0) && holding)
        {
            // A release before the threshold is a tap, which grows the balloon; a longer hold has
            // already been shrinking it.
            if (holdTimer < timeToHoldBeforeShrink)
            {
                // The Touched reaction on layer 1 plays only from the Waiting state.
                if (balloonAnimator.GetCurrentAnimatorStateInfo(0).IsName("Waiting"))
                {
                    balloonAnimator.Play("Touched", 1, 0);
                }
                balloon.Grow();

                if (!usedOnce)
                {
                    if (gameplayManager)
                        gameplayManager.UsedBalloon();
                    usedOnce = true;
                }
            }
            balloonAnimator.SetBool("Holding", false);
            holding = false;
        }
    }
    void OnGameEvent(GameplayState state)
    {
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.restart ||
            state == GameplayState.died ||
            state == GameplayState.reachedPopcorn)
        {
            Restart();
        }
    }
    private void Restart()
    {
        holding = false;

        usedOnce = false;
    }
}
