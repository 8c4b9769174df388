/*
 * Stretches the object vertically by the screen's height-to-width ratio: minSize at the reference
 * ratio, rising linearly to maxSize at 1.8, and clamped outside that range.
 */
using UnityEngine;

public class ScaleYWithAspect : MonoBehaviour
{
    public Vector2 defaultResolution;
    public float maxSize = 1.5f;
    public float minSize = 1f;

    void Awake()
    {
        float targetaspect = ((float)Screen.height / Screen.width);
        float defaultAspect = defaultResolution.y / defaultResolution.x;
        float normalizedAspect = Mathf.InverseLerp(defaultAspect, 1.8f, targetaspect);

        float size = Mathf.Lerp(minSize, maxSize, normalizedAspect);
        transform.localScale = new Vector3(1, size, 1);
    }
}
