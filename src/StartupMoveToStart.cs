/*
 * Forwards its two calls to the assigned Startup, so another object can trigger them.
 */
using UnityEngine;

public class StartupMoveToStart : MonoBehaviour
{
    public Startup startup;

    public void MoveToStart()
    {
        startup.MoveToStart();
    }

    public void StartLoading()
    {
        startup.StartLoading();
    }
}
