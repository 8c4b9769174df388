/*
 * Kills the parent Spider when a trigger enters: a "Zapper" tag calls ZappSpider, and a "SpikeSaw"
 * tag calls SpikeSpider with the saw's position for the effect. Contacts are ignored once the
 * spider is dead.
 */
using UnityEngine;

public class SpiderHitbox : MonoBehaviour
{
    private Spider spider;

    void Start()
    {
        spider = transform.parent.GetComponent<Spider>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!spider.IsDead())
        {
            if (col.CompareTag("Zapper"))
            {
                spider.ZappSpider();
            }
            else if (col.CompareTag("SpikeSaw"))
            {
                spider.SpikeSpider(col.transform.position);
            }
        }
    }
}
