/*
 * Any collision sets velocityDamping to 1; it decays by 2 per second and is copied to Balloon
 * every frame, lowering its speed cap. Handle hits also set the HitX and HitY floats and, through
 * hitTimer, raise the weight of animator layer 4, which otherwise falls by 5 per second. A
 * restart, died or reachedPopcorn event resets everything.
 */
using UnityEngine;

public class BalloonHit : MonoBehaviour
{

    private float velocityDamping;

    public Animator balloonAnimator;
    public Balloon balloon;

    float weight = 0;
    float magnitude = 0;
    float hitTimer = 0;


    private string bounceSound = "sfx_balloon_bounce";

    private void Start()
    {

        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
        balloon = transform.parent.GetComponent<Balloon>();
    }

    private void Update()
    {
        if (hitTimer > 0)
        {
            hitTimer -= Time.deltaTime;
        }

        if (hitTimer < 0)
        {
            hitTimer = 0;
        }

        // Weight rises only while magnitude * hitTimer exceeds 5 and otherwise drains, clamped to
        // 0..1.
        weight -= (Time.deltaTime * 5) - (((magnitude * hitTimer) * Time.deltaTime));
        weight = Mathf.Clamp01(weight);
        balloonAnimator.SetLayerWeight(4, weight);

        if (velocityDamping > 0)
        {
            velocityDamping -= Time.deltaTime * 2;
        }
        else
        {
            velocityDamping = 0;
        }

        balloon.velocityDamping = velocityDamping;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // Set for every collision, not only handle hits.
        velocityDamping = 1;

        // hitTimer must reach zero before another handle hit counts.
        if (col.transform.tag == "Handle" && hitTimer == 0)
        {
            magnitude = col.relativeVelocity.magnitude;
            // Equals 0.016 * magnitude: a hit at 20 gives 0.32 s, and magnitude * hitTimer starts
            // at 6.4, above the drain of 5.
            hitTimer = (0.2f) * (magnitude * 0.08f);

            balloonAnimator.SetFloat("HitX", col.relativeVelocity.normalized.x);
            balloonAnimator.SetFloat("HitY", col.relativeVelocity.normalized.y);

            if (magnitude > 15)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(bounceSound);
            }
        }
    }

    void OnGameEvent(GameplayState state)
    {
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.restart ||
            state == GameplayState.died ||
            state == GameplayState.reachedPopcorn)
        {
            Restart();
        }
    }


    private void Restart()
    {
        velocityDamping = 0;
        balloon.velocityDamping = velocityDamping;
        balloonAnimator.SetFloat("HitX", 0);
        balloonAnimator.SetFloat("HitY", 0);
        hitTimer = 0;
        magnitude = 0;
        balloonAnimator.SetLayerWeight(4, 0);
    }
}
