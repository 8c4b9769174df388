/*
 * Turns a slot's two cap transforms to match the ends of its spline. Each cap's up axis is set to
 * the spline tangent at 0 or 1 and then rotated -90° about its own Z. This runs at Start, and
 * every frame in the editor while not playing, so the caps follow spline edits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Slot : MonoBehaviour
{
    public Transform endCap;
    public Transform startCap;
    public Spline spline;

    void Start()
    {
        SetupSpline();
    }

    private void SetupSpline()
    {
        startCap.up = spline.GetTangentToSpline(0f);
        startCap.rotation *= Quaternion.Euler(0f, 0f, -90f);

        endCap.up = spline.GetTangentToSpline(1f);
        endCap.rotation *= Quaternion.Euler(0f, 0f, -90f);
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            SetupSpline();
        }
    }
}
