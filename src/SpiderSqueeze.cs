/*
 * Counts the "Cord"-tagged triggers overlapping this object, leaving out spiderCollider, and
 * reports the count to the Spider each frame for squeezeId. One contact sends active and hold,
 * which freezes the squeeze value; two or more send active, which raises it; none sends inactive,
 * which lowers it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiderSqueeze : MonoBehaviour
{
    public Spider spider;
    public string squeezeId;
    public CircleCollider2D spiderCollider;

    /// <summary>
    /// Moves up and down together with interactionColliders, so it matches the list's length.
    /// </summary>
    private int activeColliders;
    private List<Collider2D> interactionColliders = new List<Collider2D>();

    private void Update()
    {
        for (int i = 0; i < interactionColliders.Count; i++)
        {
            if (!interactionColliders[i].isActiveAndEnabled)
            {
                // Colliders that are no longer active and enabled are dropped and uncounted; i--
                // keeps the next element from being skipped after RemoveAt.
                interactionColliders.RemoveAt(i);
                activeColliders--;
                i--;
            }
        }

        if (activeColliders == 1)
        {
            spider.ChangeSqueezeColliderState(true, true, squeezeId);
        }
        else if (activeColliders >= 2)
        {
            spider.ChangeSqueezeColliderState(true, false, squeezeId);
        }
        else
        {
            spider.ChangeSqueezeColliderState(false, false, squeezeId);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Each entry adds one, so the same collider entering twice is counted twice.
        if (col.CompareTag("Cord") && col != spiderCollider)
        {
            interactionColliders.Add(col);
            activeColliders++;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Cord") && col != spiderCollider)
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
