/*
 * Drives a solution hint. On enable it hides itself by fading its mesh to transparent or, without
 * a mesh, by scaling to zero. Its Animator shows it after an optional delay through Show and hides
 * it through Hide. When a CurveLineRenderer is present, from the second enable on it finds the
 * cord manager and moves the line's start each frame to the cord start for objectID.
 */
using UnityEngine;

public class SolutionObject : MonoBehaviour
{
    [HideInInspector]
    public CurveLineRenderer line;
    [HideInInspector]
    public int objectID;

    public float showDelay;
    bool countDownToShow;

    Animator animator;
    MeshRenderer meshRenderer;
    CordManager cordManager;

    bool firstStart = true;

    string active = "Active";
    string arrows = "Arrows";

    private void Awake()
    {
        animator = GetComponent<Animator>();
        line = GetComponent<CurveLineRenderer>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    private void OnEnable()
    {
        // The first OnEnable only clears firstStart; the manager lookup begins with the second.
        if (!firstStart && line)
        {
            cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
        }
        else
        {
            firstStart = false;
        }

        if (meshRenderer)
        {
            Color fade = meshRenderer.material.color;
            fade.a = 0f;
            meshRenderer.material.color = fade;
        }
        else
        {
            transform.localScale = Vector3.zero;
        }
    }

    private void Update()
    {
        if (line && cordManager)
        {
            line.UpdateStartSegment(cordManager.GetTongueStartPosition(objectID));
        }

        if (countDownToShow)
        {
            showDelay -= Time.deltaTime;
            if (showDelay <= 0)
            {
                showDelay = 0;
                Show();
            }
        }
    }

    public void Show()
    {
        // A nonzero delay only starts the countdown; Update counts it down and calls Show again at
        // zero.
        if (showDelay != 0)
        {
            countDownToShow = true;
            return;
        }

        countDownToShow = false;

        // Plays from Waiting only when the animator is not yet active, so repeated Show calls
        // don't restart the animation.
        if (animator.isInitialized && animator.GetBool(active) == false)
        {
            animator.Play("Waiting");
            animator.SetBool(active, true);
        }
    }

    public void Hide()
    {
        if (animator.isInitialized && animator.isActiveAndEnabled)
        {
            animator.SetBool(active, false);
        }
    }

    public void ArrowsScaleDown()
    {
        animator.SetFloat(arrows, 0f);
    }

    public void ArrowsScaleUp()
    {
        animator.SetFloat(arrows, 1f);
    }
}
