/*
 * Sizes the camera so the visible width at defaultResolution stays the same on other screens,
 * scaling the size by the current height-to-width ratio.
 */
using UnityEngine;

public class SetCameraSize : MonoBehaviour
{
    public enum CameraType
    {
        Orthohraphic,
        Perspective
    }
    public CameraType cameraType;
    public Vector2 defaultResolution;
    public float defaultSize = 5f;
    // Use this for initialization
    void Awake()
    {
        // With defaultSize 5 and 1080x1920, defaultYSize is about 8.89. On a 1080x2160 screen the
        // size becomes about 17.8.
        float defaultYSize = (defaultSize / (float)defaultResolution.x * defaultResolution.y);
        float size = defaultYSize / (float)Screen.width * Screen.height;

        if (cameraType == CameraType.Orthohraphic)
        {
            GetComponent<Camera>().orthographicSize = size;
        }
        else if (cameraType == CameraType.Perspective)
        {
            GetComponent<Camera>().fieldOfView = size;
        }
    }

}
