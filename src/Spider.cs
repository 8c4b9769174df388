/*
 * Runs a draggable spider that lives on a SpiderWeb. While it is not held, Update puts it at a
 * weighted sum of the three points of the triangle the web stored for it, so it rides along as the
 * web moves. While it is held, which SpiderHandle sets, FixedUpdate steps it toward the cursor,
 * tugs the web centre, and re-anchors it when the step would leave the web. SpiderSqueeze feeds
 * cord contact into squeeze animation weights, and SpiderHitbox kills it. A restart, died or menu
 * event restores the start state.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Spider : MonoBehaviour
{
    /// <summary>
    /// One entry per Animator float parameter named by squeezeID; active and hold are set through
    /// ChangeSqueezeColliderState.
    /// </summary>
    [System.Serializable]
    public class SqueezeObject
    {
        public string squeezeID;
        [HideInInspector]
        public float currentSqueeze;
        [HideInInspector]
        public bool active;
        [HideInInspector]
        public bool hold;
    }

    //components
    public SkinnedMeshRenderer spiderMeshRenderer;
    public Animator spiderAnimator;
    public List<SqueezeObject> squeezeObjects;

    //private components
    private Material spiderMaterial;
    private Rigidbody2D spiderRigidbody;
    private RemoveableCollider spiderCollider;
    private SpiderWeb spiderWeb;
    private GameplayManager gameplayManager;
    private CordManager cordManager;

    private bool snapToPoint = false;
    private Vector3 snapPoint;
    private Vector3 startPos;
    private bool holdsSpider = false;
    private bool usedOnce = false;
    /// <summary>
    /// Blocks dragging and keeps the death sound from repeating.
    /// </summary>
    private bool dead = false;

    //sound
    private string spiderOuch = "sfx_spider_ouch";

    void Start()
    {
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        GameObject cordManagerObj = GameObject.Find("_CordManager");

        if (cordManagerObj)
        {
            cordManager = cordManagerObj.GetComponent<CordManager>();
        }

        GameObject gameplayManagerObj = GameObject.Find("_GameplayManager");

        if (gameplayManagerObj)
        {
            gameplayManager = gameplayManagerObj.GetComponent<GameplayManager>();
        }

        spiderMaterial = spiderMeshRenderer.material;

        spiderWeb = transform.parent.GetComponent<SpiderWeb>();
        spiderCollider = GetComponent<RemoveableCollider>();
        spiderRigidbody = GetComponent<Rigidbody2D>();
        // Read before anything moves; Restart sends the spider back here through the web.
        startPos = spiderRigidbody.position;

        spiderRigidbody.isKinematic = true;

        // Registers with the web; without an entry, GetSpiderTriangle returns null and SetToWeb
        // leaves the spider where it is.
        spiderWeb.SaveSpiderPosition(transform);

        // A random start time on Animator layer 2 keeps several spiders' idle cycles out of step.
        spiderAnimator.Play("Idle", 2, Random.Range(0f, 1f));
    }

    void Update()
    {
        if (!holdsSpider)
        {
            SetToWeb();
        }

        if (Application.isPlaying)
        {
            UpdateSqueezes();
        }
    }

    void FixedUpdate()
    {
        //move spider if it can be moved
        if (holdsSpider && !dead && !cordManager.IsAnyCordActive())
        {
            MoveSpider();
        }
        else
        {
            spiderAnimator.SetFloat("Speed", 0f);
        }
    }

    public void SetSnapPoint(Vector3 point)
    {
        snapToPoint = true;
        snapPoint = point;
    }

    /// <summary>
    /// Called on both grab and release; the first call after a reset reports UsedSpider once. On
    /// release the body goes kinematic and the current triangle is stored, so SetToWeb keeps the
    /// spider where it was dropped.
    /// </summary>
    public void HoldingSpider(bool holding)
    {
        holdsSpider = holding;

        if (!usedOnce)
        {
            if (gameplayManager)
                gameplayManager.UsedSpider();
            usedOnce = true;
        }

        if (!holdsSpider)
        {
            spiderRigidbody.isKinematic = true;
            spiderWeb.SaveSpiderPosition(transform);
        }
        else
        {
            spiderRigidbody.isKinematic = false;
        }
    }

    public bool IsHoldingSpider()
    {
        return holdsSpider;
    }

    public bool IsDead()
    {
        return dead;
    }

    /// <summary>
    /// Updates every entry with a matching id; an unknown id changes nothing.
    /// </summary>
    public void ChangeSqueezeColliderState(bool active, bool hold, string squeezeID)
    {
        for (int i = 0; i < squeezeObjects.Count; i++)
        {
            if (squeezeID == squeezeObjects[i].squeezeID)
            {
                squeezeObjects[i].active = active;
                squeezeObjects[i].hold = hold;
            }
        }
    }

    public void ZappSpider()
    {
        // The sound plays only on the first death, but the collider, animator and burn are applied
        // on every call.
        if (!dead)
        {
            MasterAudio.PlaySound(spiderOuch);
        }

        spiderCollider.DisableCollider(true);
        dead = true;

        spiderAnimator.SetBool("Zapped", true);
        spiderMaterial.SetFloat("_BurnDegree", 1f);
    }

    public void SpikeSpider(Vector3 spikePos)
    {
        if (!dead)
        {
            MasterAudio.PlaySound(spiderOuch);
        }

        spiderCollider.DisableCollider(true);
        dead = true;

        spiderAnimator.SetBool("Spiked", true);
        // Spawns the pooled "Ouch" effect at the spike's position.
        PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Ouch", null, spikePos);
    }

    //squeeze animations
    void UpdateSqueezes()
    {
        // Active and not held raises the value by 3 * deltaTime, capped at 1; inactive and not
        // held lowers it the same way; held keeps it. The stored value moves up to 4 * deltaTime
        // toward it, which covers the 3 * deltaTime step. Example: dt 0.02 takes 0.5 to 0.56.
        float squueze = 0f;

        for (int i = 0; i < squeezeObjects.Count; i++)
        {
            float current = squeezeObjects[i].currentSqueeze;

            if (squeezeObjects[i].active && !squeezeObjects[i].hold)
            {
                current = Mathf.Clamp01(current + Time.deltaTime * 3f);
                squeezeObjects[i].currentSqueeze = Mathf.MoveTowards(squeezeObjects[i].currentSqueeze, current, Time.deltaTime * 4f);
            }
            else if(!squeezeObjects[i].hold)
            {
                current = Mathf.Clamp01(current - Time.deltaTime * 3f);
                squeezeObjects[i].currentSqueeze = Mathf.MoveTowards(squeezeObjects[i].currentSqueeze, current, Time.deltaTime * 4f);
            }

            spiderAnimator.SetFloat(squeezeObjects[i].squeezeID, current);
            squueze += current;
        }

        // Layer 3's weight is a quarter of the summed values; four fully squeezed entries give 1.
        spiderAnimator.SetLayerWeight(3, squueze * .25f);
    }

    void SetToWeb()
    {
        // The weights were stored when the triangle was saved and the points are live transforms;
        // e.g. weights 0.2, 0.3 and 0.5 keep the spider at that blend of the corners as they move.
        SpiderWeb.Triangle triangle = spiderWeb.GetSpiderTriangle(transform);

        if (triangle != null)
        {
            Vector2 newSpiderPos = Vector2.zero;
            newSpiderPos += (Vector2)triangle.points[0].position * triangle.weights[0];
            newSpiderPos += (Vector2)triangle.points[1].position * triangle.weights[1];
            newSpiderPos += (Vector2)triangle.points[2].position * triangle.weights[2];

            transform.position = newSpiderPos;
        }
    }

    void MoveSpider()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // With diff clamped to length 1, one step moves at most 5 * fixedDeltaTime; e.g. 0.02
        // gives 0.1 units.
        float speed = 5f * Time.fixedDeltaTime;

        Vector2 currentPos = transform.position;
        Vector2 diff = mousePos - currentPos;
        diff = Vector3.ClampMagnitude(diff, 1f);

        // The triangle is tested at the position the spider is about to step to, not at its
        // current one.
        SpiderWeb.Triangle closestTri = spiderWeb.GetClosestTriangle(currentPos + diff * speed);

        //if snappoint is set the spider will get pulled no matter if he is inside the web under normal circumstances or not
        if (snapToPoint && Vector2.Distance(transform.position, snapPoint) < .1f)
        {
            transform.position = snapPoint;
            return;
        }

        //check if the touch is still inside the web
        if (closestTri != null)
        {
            float weightSum = closestTri.weights[0] + closestTri.weights[1] + closestTri.weights[2];
            // Inside a triangle the area ratios add up to 1, and outside they add up to more.
            // Rounding to two decimals absorbs float error: 1.004 becomes 1.00 and passes, 1.006
            // becomes 1.01 and fails.
            weightSum = Mathf.Round(weightSum * 100f) / 100f;

            if (weightSum <= 1f)
            {
                spiderRigidbody.isKinematic = false;
                // The force passed on is diff * speed * 25; PullCenter scales it further by how
                // near the centre the spider is.
                spiderWeb.PullCenter(diff * speed * 25f, currentPos);

                transform.position = currentPos + diff * speed;

                spiderAnimator.SetFloat("VelocityX", diff.x * 2f);
                spiderAnimator.SetFloat("VelocityY", diff.y * 2f);

                spiderAnimator.SetFloat("Speed", diff.magnitude * 10f);
            }
            else
            {
                // The step would leave the web, so the spider stops and re-anchors to the triangle
                // nearest its current position.
                spiderRigidbody.isKinematic = true;
                spiderAnimator.SetFloat("Speed", 0f);
                spiderWeb.SaveSpiderPosition(transform);
                SetToWeb();
            }
        }
    }

    //reactivate if the game is restarted
    void OnGameEvent(GameplayState state)
    {
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.restart || state == GameplayState.died || state == GameplayState.menu)
        {
            Restart();
        }
    }

    void Restart()
    {
        spiderCollider.EnableCollider();

        dead = false;
        snapToPoint = false;
        holdsSpider = false;
        usedOnce = false;
        spiderRigidbody.isKinematic = true;
        spiderRigidbody.velocity = Vector2.zero;
        // Moves the transform to startPos and re-anchors it to the nearest triangle.
        spiderWeb.ResetSpider(startPos, transform);
        spiderAnimator.Play("Squeeze", 0, 0f);
        spiderAnimator.Play("Idle", 2, Random.Range(0f, 1f));
        spiderAnimator.SetBool("Zapped", false);
        spiderAnimator.SetBool("Spiked", false);
        spiderAnimator.SetFloat("Speed", 0f);
        spiderAnimator.SetFloat("VelocityX", 0f);
        spiderAnimator.SetFloat("VelocityY", 0f);
        spiderMaterial.SetFloat("_BurnDegree", 0f);
    }
}
