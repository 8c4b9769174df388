/*
 * Lets the player drag a slider handle with the mouse and drives the parent Slider or CurvedSlider
 * while it is held. Update reads the lock state of a sibling "Locked" SliderLocked, checks input,
 * and tints the Animator. FixedUpdate then pushes the slider each physics step. Activate and
 * Deactivate come in as animation events through SliderHandleEvents and also lock or unlock the
 * SliderLocked display. A restart, died or menu "Gameplay Event" clears the grip and makes the
 * next lock change instant.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SliderHandle : MonoBehaviour
{
    /// <summary>
    /// Restricts the click raycast in CheckInput to these layers.
    /// </summary>
    public LayerMask layerMask;

    /// <summary>
    /// Set by a mouse-down hit on this handle and cleared on mouse-up, an active cord, Deactivate
    /// or Restart; FixedUpdate moves the slider only while it is set.
    /// </summary>
    private bool holdsHandle = false;
    private Animator blendAnimation;

    private bool snapToPoint = false;
    private Vector3 snapPoint;
    /// <summary>
    /// Makes gameplayManager.UsedSlider fire once per reset.
    /// </summary>
    private bool usedOnce = false;

    //components
    private bool canHoldHandle = true;
    private Slider slider;
    private CurvedSlider curvedSlider;
    private CordManager cordManager;
    private SliderLocked sliderLocked;
    private GameplayManager gameplayManager;

    //animation
    private bool justReset = true;
    private string activeID = "active";

    void Start()
    {
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        if (GameObject.Find("_CordManager"))
        {
            cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
        }

        GameObject gameplayManagerObj = GameObject.Find("_GameplayManager");

        if (gameplayManagerObj)
        {
            gameplayManager = gameplayManagerObj.GetComponent<GameplayManager>();
        }

        // A Slider on the parent wins; CurvedSlider is looked up only when there is none.
        slider = transform.parent.GetComponent<Slider>();

        if (!slider)
        {
            curvedSlider = transform.parent.GetComponent<CurvedSlider>();
        }

        blendAnimation = GetComponent<Animator>();

        // The lock display is optional; without it the handle is never treated as locked.
        Transform locked = transform.parent.Find("Locked");

        if (locked)
        {
            sliderLocked = locked.GetComponent<SliderLocked>();
        }
    }

    void Update()
    {
        bool locked = false;

        if (sliderLocked)
        {
            locked = sliderLocked.locked;
        }

        if (canHoldHandle && !locked)
        {
            CheckInput();
        }

        //update animation (blend to normal state or grey faded state)
        if (blendAnimation)
        {
            if (locked)
            {
                blendAnimation.SetBool(activeID, false);
            }
            else
            {
                blendAnimation.SetBool(activeID, true);
            }
        }
    }

    void FixedUpdate()
    {
        //move slider if handle is hold and can snap to point
        if (holdsHandle)
        {
            // Vector2.Distance ignores z; e.g. handle at (1,0) and snap point at (1.05,0) gives
            // 0.05 < 0.1, so the snap point is passed instead of null.
            if (snapToPoint && Vector2.Distance(transform.position, snapPoint) < .1f)
            {
                if(slider)
                    slider.UpdateSlider(snapPoint);
                else if(curvedSlider)
                    curvedSlider.UpdateSlider(snapPoint);

                // Returning here keeps the null update from also being sent in the same step.
                return;
            }

            if (slider)
                slider.UpdateSlider(null);
            else if (curvedSlider)
                curvedSlider.UpdateSlider(null);
        }
    }

    //check inputs
    void CheckInput()
    {
        if (cordManager)
        {
            // An active cord drops the grip and blocks new grabs.
            if (cordManager.IsAnyCordActive())
            {
                holdsHandle = false;
                return;
            }
        }
        else
        {
            // With no cord manager found, input is never handled, so the handle cannot be grabbed.
            return;
        }

        if (Input.GetMouseButtonDown(0) && !holdsHandle && Camera.main != null)
        {
            // A zero-direction raycast acts as a point test at the cursor's world position.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f, layerMask);

            // The hit must be this handle's own object, not another collider on the mask.
            if (hit && hit.collider.gameObject == gameObject)
            {
                if (!usedOnce)
                {
                    if (gameplayManager)
                        gameplayManager.UsedSlider();
                    usedOnce = true;
                }

                holdsHandle = true;
            }
        }
        else if (Input.GetMouseButtonUp(0) && holdsHandle)
        {
            // Releasing the button anywhere lets go, even off the handle.
            holdsHandle = false;
        }
    }

    //reactivate if the game is restarted
    void OnGameEvent(GameplayState state)
    {
        // Unity's overloaded == reports a destroyed component as null, and the listener is still
        // registered then.
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.restart || state == GameplayState.died || state == GameplayState.menu)
        {
            Restart();
        }
    }

    public void SetSnapPoint(Vector3 point)
    {
        snapToPoint = true;
        snapPoint = point;
    }

    /// <summary>
    /// Reached only through OnGameEvent; it does not touch SliderLocked, which follows on the next
    /// animation event.
    /// </summary>
    void Restart()
    {
        snapToPoint = false;
        holdsHandle = false;
        canHoldHandle = true;
        blendAnimation.SetBool(activeID, true);
        usedOnce = false;
        justReset = true;
    }

    //animation events
    public void Activate()
    {
        // Called by the animation event; with justReset still true the unlock runs without sound.
        canHoldHandle = true;
        blendAnimation.SetBool(activeID, true);

        if (sliderLocked)
        {
            sliderLocked.Unlock(justReset);
        }

        justReset = false;
    }

    public void Deactivate()
    {
        // Dropping the grip here stops FixedUpdate from moving the slider once it is disabled.
        holdsHandle = false;
        canHoldHandle = false;
        blendAnimation.SetBool(activeID, false);

        if (sliderLocked)
        {
            sliderLocked.Lock(justReset);
        }

        justReset = false;
    }
}
