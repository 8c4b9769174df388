/*
 * Forwards the Activate and Deactivate animation events, which Unity calls by method name, to the
 * SliderHandle on the parent object.
 */
using UnityEngine;

//handle animation events
public class SliderHandleEvents : MonoBehaviour
{
    private SliderHandle sliderHandle;

    void Start()
    {
        sliderHandle = transform.parent.GetComponent<SliderHandle>();
    }

    private void Activate()
    {
        sliderHandle.Activate();
    }

    private void Deactivate()
    {
        sliderHandle.Deactivate();
    }
}
