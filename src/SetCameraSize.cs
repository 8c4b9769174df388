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
        // With defaultSize 5 and 1080x1920, defaultYSize is about 2.81. On a 1080x2160 screen the
        // size becomes 5.625, and at 1080x1920 it stays 5.
        float defaultYSize = (defaultSize / defaultResolution.y * defaultResolution.x);
        float size = defaultYSize / Screen.width * Screen.height;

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
