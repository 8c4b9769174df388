/*
 * Points an NGUI UIStretch at a camera found by object name, and moves this object to that
 * camera's x and y while keeping its own z.
 */
using UnityEngine;

public class SetAnchor : MonoBehaviour
{
    public string anchorName; 

    private UIStretch uiStretch;

    private void Start()
    {
        uiStretch = GetComponent<UIStretch>();

        FindCamera();

    }

    private void OnEnable()
    {
        // On the first enable uiStretch is still null, so the lookup happens in Start. Later
        // enables retry it only while no camera is assigned.
        if (uiStretch && !uiStretch.uiCamera)
        {
            FindCamera();
        }
    }

    private void FindCamera()
    {
        GameObject go = GameObject.Find(anchorName);
        if (go)
        {
            Camera cam = go.GetComponent<Camera>();
            transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, transform.position.z);
            uiStretch.uiCamera = cam;
        }
    }
}
