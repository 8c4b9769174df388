/*
 * Runs a menu's move-in and move-out transitions: it plays every MenuAnimation under the menu,
 * waits for the longest one, then reports to UIManager that the move is done. PushIn and PushOut
 * start the timers and Update counts them down; isInTransition reports that a move is running so
 * menu scripts can ignore the Escape key until it ends.
 */
using System.Collections.Generic;
using UnityEngine;
public class Menu : MonoBehaviour
{
    private float pushInTime;
    private float pushOutTime;
    public string menuID;
    private bool transitioning;
    /// <summary>
    /// Filled once in Awake from all child MenuAnimation components, inactive children excluded.
    /// </summary>
    private List<MenuAnimation> menuAnimations = new List<MenuAnimation>();
    private void Awake()
    {
        MenuAnimation[] childAnimations = base.GetComponentsInChildren<MenuAnimation>();
        for (int i = 0; i < childAnimations.Length; i++)
        {
            MenuAnimation menuAnimation = childAnimations[i];
            this.menuAnimations.Add(menuAnimation);
        }
    }
    /// <summary>
    /// Clears both timers each time the menu is enabled, so no countdown from a previous showing
    /// fires.
    /// </summary>
    private void OnEnable()
    {
        this.pushInTime = 0f;
        this.pushOutTime = 0f;
    }
    /// <summary>
    /// The move-in timer is checked first; once it passes zero, UIManager is told a single time and
    /// the timer is reset.
    /// </summary>
    private void Update()
    {
        if (this.pushInTime > 0f)
        {
            this.pushInTime -= Time.deltaTime;
            if (this.pushInTime <= 0f)
            {
                UIManager.Instance.MenuHasMovedIn(this);
                this.transitioning = false;
                this.pushInTime = 0f;
            }
        }
        else if (this.pushOutTime > 0f)
        {
            this.pushOutTime -= Time.deltaTime;
            if (this.pushOutTime <= 0f)
            {
                UIManager.Instance.MenuHasMovedOut(this);
                this.transitioning = false;
                this.pushOutTime = 0f;
            }
        }
    }
    /// <summary>
    /// The wait is the longest time any child animation returns; because the comparison uses the
    /// current timer, a running wait that is longer is kept.
    /// </summary>
    public void PushIn()
    {
        this.transitioning = true;
        for (int i = 0; i < this.menuAnimations.Count; i++)
        {
            float animationTime = this.menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveIn);
            if (animationTime > this.pushInTime)
            {
                this.pushInTime = animationTime;
            }
        }
        // With no animations, or only zero-length ones, a tiny positive wait still lets Update
        // send the finished callback on the next frame.
        if (this.pushInTime <= 0f)
        {
            this.pushInTime = Mathf.Epsilon;
        }
    }
    public void PushOut()
    {
        this.transitioning = true;
        for (int i = 0; i < this.menuAnimations.Count; i++)
        {
            float animationTime = this.menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveOut);
            if (animationTime > this.pushOutTime)
            {
                this.pushOutTime = animationTime;
            }
        }
        if (this.pushOutTime <= 0f)
        {
            this.pushOutTime = Mathf.Epsilon;
        }
    }
    public bool isInTransition()
    {
        return this.transitioning;
    }
}
