/*
 * Turns mouse input into grab and release on the parent Spider. A button press whose point raycast
 * on layerMask hits this object starts a grab, and releasing the button anywhere ends it. There is
 * no cord check here; Spider.FixedUpdate refuses to move while a cord is active.
 */
using UnityEngine;

public class SpiderHandle : MonoBehaviour
{
    public LayerMask layerMask;
    private Spider spider;

    void Start()
    {
        spider = transform.parent.GetComponent<Spider>();
    }

    void Update()
    {
        CheckInput();
    }

    void CheckInput()
    {
        if (Input.GetMouseButtonDown(0) && !spider.IsHoldingSpider() && Camera.main != null)
        {
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f, layerMask);

            if (hit && hit.collider.gameObject == gameObject)
            {
                spider.HoldingSpider(true);
            }
        }
        else if (Input.GetMouseButtonUp(0) && spider.IsHoldingSpider())
        {
            spider.HoldingSpider(false);
        }
    }
}
