/*
 * Shows a wrap visual at a goal while a cord handle is within 0.2 units of it and the parent
 * GoalObject reports collected. The visual turns toward that cord's pull point and grows to full
 * scale; otherwise it shrinks to zero. Scale moves at 50 units per second, so it is fully shown or
 * hidden in about 0.02 seconds. A restart gameplay event clears the remembered handle and hides
 * the visual at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class TongueWrap : MonoBehaviour
{
    private List<CordManager.Cords> tongues;
    private Transform grabbedTongue;
    private GoalObject goalObject;
    private CordManager cordManager;

    void Start()
    {
        goalObject = transform.parent.GetComponent<GoalObject>();

        //Restart
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
        cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
        tongues = cordManager.GetTongues();

        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        // The loop stops at the first close handle. Otherwise distance ends at the last handle's
        // value, at least 0.2, and with no cords it stays 1.
        float distance = 1f;
        for (int i = 0; i < tongues.Count; i++)
        {
            distance = Vector2.Distance(transform.position, tongues[i].handleTransform.position);
            if (distance < 0.2f)
            {
                grabbedTongue = tongues[i].handleTransform;
                break;
            }
        }

        if (grabbedTongue && goalObject.IsCollected() && distance < 0.2f)
        {
            Vector3 gumPull = cordManager.ReturnGumPullPoint(grabbedTongue);
            float angleRad = Mathf.Atan2(gumPull.y - transform.position.y, gumPull.x - transform.position.x);

            // Atan2 gives the direction to the pull point in radians. It is converted to degrees
            // and offset by 90 so the object's up axis faces the point.
            float angle = Mathf.Rad2Deg * angleRad;
            transform.rotation = Quaternion.Euler(0, 0, angle + 90);

            transform.localScale = Vector3.MoveTowards(transform.localScale,
                                                            Vector3.one,
                                                            Time.deltaTime * 50f);
        }
        else
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale,
                                                            Vector3.zero,
                                                            Time.deltaTime * 50f);
        }
    }

    private void Restart()
    {
        grabbedTongue = null;
        transform.localScale = Vector3.zero;
    }

    private void OnGameEvent(GameplayState state)
    {
        // Unity's overloaded null check catches a destroyed component whose Messenger listener is
        // still registered.
        if (this == null)
        {
            return;
        }


        if (state == GameplayState.restart)
        {
            Restart();
        }
    }
}
