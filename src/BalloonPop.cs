/*
 * Pops the linked Balloon when a "SpikeSaw"-tagged collider enters this trigger, passing the
 * position of that collider's parent as the hit point.
 */
using UnityEngine;

public class BalloonPop : MonoBehaviour
{

    public Balloon balloon;

    private string spikeSawTag = "SpikeSaw";
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag(spikeSawTag))
        {
            balloon.PopBalloon(col.transform.parent.position);
        }
    }
}
