/*
 * While a "Handle"-tagged trigger stays inside, finds the point on a padded ring around the
 * balloon in the handle's direction and sends the offset from the handle to that point, scaled,
 * into the ReflectionX and ReflectionY floats; on exit both are reset to zero. Fast, deep contacts
 * sometimes play a squeak, limited by a short timer.
 */
using UnityEngine;

public class BalloonBump : MonoBehaviour
{

    public Animator balloonAnimator;
    public CircleCollider2D balloonCollider;

    private string reflectionXID = "ReflectionX";
    private string reflectionYID = "ReflectionY";
    private string handleID = "Handle";

    /// <summary>
    /// Counts down to 0 in Update; a squeak plays only at exactly 0 and sets 0.2, so squeaks are at
    /// least 0.2 s apart.
    /// </summary>
    float squeekTimer = 0;
    private void Update()
    {
        if(squeekTimer > 0)
        {
            squeekTimer -= Time.deltaTime;
        }

        if(squeekTimer < 0)
        {
            squeekTimer = 0;
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (col.CompareTag(handleID))
        {
            Vector3 posFromBalloon = col.transform.position - transform.position;
            // Padding shrinks as the balloon grows: scale 1 gives 0.08, and scale 0.4 gives 0.182.
            float colPadding = Mathf.Lerp(0.25f, 0.08f, balloonCollider.transform.lossyScale.x);
            float radius = (balloonCollider.radius + colPadding) * balloonCollider.transform.lossyScale.x;

            posFromBalloon = posFromBalloon.normalized;

            // Signed angle, negative when the handle lies clockwise from the balloon's up.
            float offsetAngle = Vector2.Angle(transform.up, posFromBalloon);
            if (Vector3.Cross(transform.up, posFromBalloon).z < 0)
            {
                offsetAngle = -offsetAngle;
            }


            // Rotates up by that angle to get the ring point facing the handle, then moves it into
            // world space.
            Vector3 forwardPos = transform.up * radius;
            forwardPos = Quaternion.AngleAxis(offsetAngle, Vector3.forward) * forwardPos;

            forwardPos += transform.position;

            Vector3 dir = forwardPos - col.transform.position;

            // Small balloons react more strongly: scale 1 gives 3, and scale 0.4 gives 7.2.
            float reflectForce = Mathf.Lerp(10, 3, balloonCollider.transform.lossyScale.x);

            balloonAnimator.SetFloat(reflectionXID, dir.x * reflectForce);
            balloonAnimator.SetFloat(reflectionYID, dir.y * reflectForce);


            if (dir.x < -0.7f || dir.x > 0.7f || dir.y < -0.7f || dir.y > 0.7f)
            {
                if (col.attachedRigidbody.velocity.magnitude > 4)
                {

                    // Integer Range gives 0..499, so 49 of 500 values, about 10%, pass.
                    if (Random.Range(0, 500) > 450)
                    {
                        if(squeekTimer == 0)
                        {
                            DarkTonic.MasterAudio.MasterAudio.PlaySound("sfx_balloon_squeek");
                            squeekTimer = 0.2f;
                        }
                    }
                }
            }

        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag(handleID))
        {
            balloonAnimator.SetFloat(reflectionXID, 0);
            balloonAnimator.SetFloat(reflectionYID, 0);
        }
    }
}
