/*
 * Tracks "Cord" and "Interaction" colliders inside this trigger, leaving out the balloon's own
 * BumpCollider. Every frame it reports the count to Balloon under its ID: none sets inactive, one
 * sets active and held, which freezes the squeeze, and two or more set active and released, so the
 * squeeze rises.
 */
using System.Collections.Generic;
using UnityEngine;

public class BalloonSqueeze : MonoBehaviour
{
    public Balloon balloon;
    private List<Collider2D> interactionColliders = new List<Collider2D>();
    private CircleCollider2D balloonCollider;
    public string ID;
    /// <summary>
    /// Kept equal to interactionColliders.Count by every add and remove.
    /// </summary>
    private int activeColliders = 0;


    private void Start()
    {
        balloonCollider = balloon.balloonColliderTransform.Find("BumpCollider").GetComponent<CircleCollider2D>();
    }

    private void Update()
    {

        // A collider that becomes disabled is removed here; i-- revisits the index the next entry
        // shifted into.
        for (int i = 0; i < interactionColliders.Count; i++)
        {
            if (!interactionColliders[i].isActiveAndEnabled)
            {
                interactionColliders.RemoveAt(i);
                activeColliders--;
                i--;
            }
        }
        if (activeColliders == 1)
        {
            balloon.ChangeSqueezeColliderState(true, true, ID);
        }
        else if (activeColliders >= 2)
        {
            balloon.ChangeSqueezeColliderState(true, false, ID);
        }
        else
        {
            balloon.ChangeSqueezeColliderState(false, false, ID);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // The same filter as exit, so counted colliders can be removed again.
        if (col.CompareTag("Cord") || (col.CompareTag("Interaction") && col != balloonCollider))
        {
            interactionColliders.Add(col);
            activeColliders++;
        }
    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Cord") || (col.CompareTag("Interaction") && col != balloonCollider))
        {
            for (int i = 0; i < interactionColliders.Count; i++)
            {
                if (col == interactionColliders[i])
                {
                    interactionColliders.RemoveAt(i);
                    activeColliders--;
                }
            }
        }
    }
}
