/*
 * Finds the Balloon on the parent in Start and passes DisableRenderer calls on to it, so a call on
 * this child hides the parent's balloon mesh.
 */
using UnityEngine;

public class BalloonPopped : MonoBehaviour
{
    private Balloon balloon;

    // Use this for initialization
    void Start()
    {
        balloon = transform.parent.GetComponent<Balloon>();
    }

    public void DisableRenderer()
    {
        balloon.DisableRenderer();
    }
}
