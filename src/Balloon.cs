/*
 * Drives one balloon. Start caches components, gives the balloon a random depth and idle animation
 * phase, and records the resting string geometry. Update pushes squeeze values into the Animator
 * and rebuilds a three-point string curve. FixedUpdate steers the body rigidbody toward an idle
 * offset and a hover point above the string end, turns it to face the end, and eases its scale
 * toward targetScale. Grow and Shrink only pick a new targetScale and set animator flags and
 * sounds, leaving the resize itself to FixedUpdate. PopBalloon runs at most once until a restart
 * or died "Gameplay Event" calls Restart, which puts back the state Start recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DarkTonic.MasterAudio;


/// <summary>
/// Awake still runs outside play mode, so it and Update check Application.isPlaying before touching
/// scene objects.
/// </summary>
[ExecuteInEditMode]
public class Balloon : MonoBehaviour
{

    /// <summary>
    /// Scale used at start and on Restart; Restart writes it straight to localScale, but
    /// FixedUpdate clamps targetScale to minSize..maxSize.
    /// </summary>
    public float startScale;
    /// <summary>
    /// One named Animator float. While active and not held its value rises toward 1; while neither
    /// active nor held it falls toward 0; while held it stays frozen.
    /// </summary>
    [Serializable]
    public class SqueezeObject
    {
        public string squeezeID;
        [HideInInspector]
        public float currentSqueeze = 0;
        [HideInInspector]
        public bool active;
        [HideInInspector]
        public bool hold;
    }
    public List<SqueezeObject> squeezeObjects;
    public ParticleSystem blowParticle;
    public ParticleSystem airParticle;
    public Rigidbody2D moveRigidbody;
    public Transform scaleTransform;
    public Transform idleAnimationOffset;
    public Transform balloonColliderTransform;
    public Transform inputCollider;
    public Transform balloonEnd;
    public Transform balloonEndPoint;

    public Animator balloonAnimator;
    public Animator poppedBalloonAnimator;


    public Transform startPoint;
    public Transform StartPointFollow;
    public Transform middlePoint;
    public Transform endPoint;
    private Vector2 startPos;
    private Vector2 stringEndStartPos;
    public RoundedCurveRenderer stringRenderer;
    /// <summary>
    /// Start, middle and end string points, stored relative to this transform with z flattened to
    /// 0.
    /// </summary>
    private List<Vector3> stringPoints = new List<Vector3>(3);

    /// <summary>
    /// Length from the string end to its start at Start time; Restart rebuilds startPoint this far
    /// above the end.
    /// </summary>
    private float stringStartLength;
    /// <summary>
    /// Rest distance from the string end to the balloon; FixedUpdate pulls the body back toward
    /// this distance.
    /// </summary>
    private float startEndToBalloonLength;

    public ParticleSystem poppedParticle;
    public ParticleSystem instantPoppedParticle;
    public ParticleSystem suckParticle;
    public SkinnedMeshRenderer balloonRenderer;

    /// <summary>
    /// Written by BalloonHit in the range 0..1; FixedUpdate maps it to a speed cap between 4 and
    /// 0.1.
    /// </summary>
    [HideInInspector]
    public float velocityDamping = 0;

    private Rigidbody2D stringStartRigidbody;
    private Transform poppedBalloonRoot;


    private CircleCollider2D balloonHitCollider;
    private Rigidbody2D middlePointRigidbody;

    /// <summary>
    /// Scale that FixedUpdate eases toward; Grow and Shrink move it between four levels.
    /// </summary>
    private float targetScale = 0;

    private ParticleSystem.EmissionModule blowEmission;
    private ParticleSystem.EmissionModule airEmission;

    //Constraints
    private float maxSize = 1;
    /// <summary>
    /// With 1 and 0.4 the gap is 0.6, and Grow and Shrink cut it into three steps of 0.2, giving
    /// levels 0.4, 0.6, 0.8 and 1.
    /// </summary>
    private float minSize = 0.4f;

    /// <summary>
    /// Only z is used, as a depth offset added to the animated body so overlapping balloons get
    /// distinct depths.
    /// </summary>
    private Vector3 randomZOrder;

    //string IDs
    private string growID = "Grow";
    /// <summary>
    /// These names must match parameters or states in the balloon Animator.
    /// </summary>
    private string shrinkID = "Shrink";
    private string holdingID = "Holding";
    private string limitReachedID = "Limit Reached";
    private string reflectionXID = "ReflectionX";
    private string reflectionYID = "ReflectionY";
    private string startingID = "Start";

    //Sounds 
    private string shrinkSound = "sfx_balloon_shrink";
    /// <summary>
    /// MasterAudio sound group names.
    /// </summary>
    private string growSound = "sfx_balloon_grow";
    private string popSound = "sfx_balloon_pop";
    private string popSoundInstant = "sfx_balloon_pop_instant";


    /// <summary>
    /// Blocks repeat pops and stops UpdateString from snapping the string start to
    /// StartPointFollow.
    /// </summary>
    private bool balloonPopped;
    private CircleCollider2D[] colliders;

    private RemoveableCollider removeableCollider;

    private CordManager cordManager;
    private TweenPosition randomTween;
    void Awake()
    {
        if(Application.isPlaying)
        {
            GameObject editorSprite = transform.Find("EditorSprite").gameObject;
            Destroy(editorSprite);
        }
    }
    private void Start()
    {
        // Collected once; PopBalloon disables exactly this set and Restart enables it again.
        colliders = gameObject.GetComponentsInChildren<CircleCollider2D>();     

        // OnGameEvent checks this == null because a destroyed Unity object compares equal to null
        // while its listener can still be called.
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        removeableCollider = balloonColliderTransform.Find("HitCollider").GetComponent<RemoveableCollider>();
        stringStartRigidbody = startPoint.GetComponent<Rigidbody2D>();
        randomTween = idleAnimationOffset.GetComponent<TweenPosition>();

        balloonHitCollider = balloonColliderTransform.GetComponent<CircleCollider2D>();
        middlePointRigidbody = middlePoint.GetComponent<Rigidbody2D>();
        poppedBalloonRoot = poppedBalloonAnimator.transform.parent;
        blowEmission = blowParticle.emission;
        airEmission = airParticle.emission;

        airEmission.enabled = false;
        blowEmission.enabled = false;

        randomZOrder = Vector3.zero;

        // Maps world y from -12..12 to 0..1, clamped outside that range.
        float heightAlpha = Mathf.InverseLerp(-12, 12, balloonColliderTransform.position.y);
        // Equals heightAlpha * 0.9 - 0.001; at y = 0, alpha 0.5 gives z = 0.449, so higher
        // balloons sit deeper.
        randomZOrder.z = Mathf.Lerp(heightAlpha, -0.01f, 0.1f);

        // Tiny jitter so balloons at the same height still get different depths.
        float randomValue = UnityEngine.Random.Range(-0.0005f, 0.0005f);
        randomZOrder.z += randomValue;

        targetScale = startScale;

        Vector3 posValue = startPoint.parent.transform.position;
        // Places the string root 0.01 behind the balloon body.
        startPoint.parent.transform.position = new Vector3(posValue.x, posValue.y, randomZOrder.z + 0.01f);

        // One random phase is shared by the idle layer and the position tween so both stay in step
        // with each other.
        float randomAnimationPlayback = UnityEngine.Random.Range(0f, 1f);

        balloonAnimator.Play("Idle", 2, randomAnimationPlayback);
        randomTween.tweenFactor = randomAnimationPlayback;

        // Record the resting string and body layout; Restart and FixedUpdate rely on these values.
        stringEndStartPos = endPoint.position;
        stringStartLength = Vector2.Distance(endPoint.position, startPoint.position);
        middlePoint.position = Vector3.Lerp(endPoint.position, startPoint.position, 0.5f);
        startEndToBalloonLength = Vector2.Distance(endPoint.position, balloonColliderTransform.position);

        startPos = moveRigidbody.position;
    }
    private void Update()
    {
        if (Application.isPlaying)
        {
            UpdateSqueezes();
            UpdateString();
        }
    }
    private void FixedUpdate()
    {
        // While layer 0 is in the Start state, the middle string point is pinned to the midpoint
        // and the body is held at its start position.
        if (balloonAnimator.GetCurrentAnimatorStateInfo(0).IsName(startingID))
        {
            middlePointRigidbody.velocity = Vector2.zero;
            middlePointRigidbody.MovePosition(Vector3.Lerp(endPoint.position, startPoint.position, 0.5f));
            balloonAnimator.transform.position = startPos;
        }

        // Pull toward the animated idle offset, doubled.
        Vector2 positionDesired = ((Vector2)idleAnimationOffset.position - moveRigidbody.position) * 2;
        // Hover target directly above the string end at the rest distance.
        Vector2 heightPosition = endPoint.position + new Vector3(0, startEndToBalloonLength, 0);
        float stringDistance = Vector2.Distance(moveRigidbody.position, endPoint.position);
        // Along the line to the string end, scaled by 4 times the stretch: a stretched string
        // pulls the body toward the end, and a slack one pushes it away.
        Vector2 addedDistance = (((Vector2)endPoint.position - moveRigidbody.position).normalized) * (stringDistance - startEndToBalloonLength) * 4;

        // With a fixed step of 0.02 the factor is 0.7, so a 1-unit gap adds 0.7 to the desired
        // velocity.
        positionDesired += ((heightPosition - moveRigidbody.position + addedDistance) * Time.fixedDeltaTime * 35);

        // Damping 0 allows speed 4, 1 allows 0.1, and 0.5 allows 2.05.
        float clampValue = Mathf.Lerp(4, 0.1f, velocityDamping);
        moveRigidbody.velocity = Vector3.ClampMagnitude(positionDesired, clampValue);


        balloonAnimator.transform.position = moveRigidbody.position;
        balloonAnimator.transform.position += randomZOrder;
        // Keeps the input collider on the scaled balloon, one unit nearer the camera in z.
        inputCollider.position = scaleTransform.position + new Vector3(0, 0, -1);
        balloonEnd.position = balloonEndPoint.position;

        Vector3 direction = endPoint.position - balloonAnimator.transform.position;
        // Adding 90 makes a string end straight below (-90 degrees) give 0, so the balloon stands
        // upright.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;
        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Eases toward that angle by fixedDeltaTime * 6 each step instead of snapping to it.
        balloonAnimator.transform.rotation = Quaternion.Slerp(balloonAnimator.transform.rotation, rotation, Time.fixedDeltaTime * 6);

        targetScale = Mathf.Clamp(targetScale, minSize, maxSize);

        // Exact comparison works because MoveTowards lands exactly on the target; at 2 units per
        // second a 0.2 step takes about 0.1 s.
        if (scaleTransform.localScale.x != targetScale)
        {
            Vector3 targetScaleVec = new Vector3(targetScale, targetScale, 1);
            Vector3 deltaScale = Vector3.MoveTowards(scaleTransform.localScale, targetScaleVec, Time.fixedDeltaTime * 2);
            scaleTransform.localScale = deltaScale;
            balloonColliderTransform.localScale = deltaScale;
        }
        else
        {
            // Once a shrink has reached its target, fade the shrink sound and clear Holding, then
            // reset both direction flags.
            if (balloonAnimator.GetBool(shrinkID))
            {
                MasterAudio.FadeOutAllOfSound(shrinkSound, 0.1f);
                balloonAnimator.SetBool(holdingID, false);
            }

            balloonAnimator.SetBool(shrinkID, false);

            balloonAnimator.SetBool(growID, false);
        }
     

        if(Application.isPlaying)
        {
            // Air particles emit only while the Shrink flag is set.
            if (balloonAnimator.GetBool(shrinkID))
            {
                blowEmission.enabled = true;
                airEmission.enabled = true;
            }
            else
            {
                blowEmission.enabled = false;
                airEmission.enabled = false;
            }
        }
    }
    /// <summary>
    /// Updates every entry whose squeezeID matches; an unknown ID changes nothing.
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
    void OnGameEvent(GameplayState state)
    {
        // A destroyed component compares equal to null, so a late event does nothing.
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.restart ||
            state == GameplayState.died)
        {
            Restart();
        }
    }

    public void Grow()
    {
        // Targets the next level above the current scale: 0.5 gives 0.6, and 0.6 gives 0.8,
        // because an exact level counts as reached.
        float currentScale = scaleTransform.localScale.x;
        float toMin = ((maxSize - minSize) / 3);

        if (currentScale < (minSize + toMin))
        {
            targetScale = minSize + toMin;
        }
        else if (currentScale < (minSize + toMin * 2))
        {
            targetScale = minSize + toMin * 2;
        }
        else
        {
            targetScale = maxSize;
        }

        // Sound and suck particles start only on the first call of a grow and not at full size.
        if (!balloonAnimator.GetBool(growID) && currentScale != maxSize)
        {
            MasterAudio.PlaySound(growSound);
            suckParticle.Play();
        }

        balloonAnimator.SetBool(growID, true);

        // At full size the animator is told the limit is reached and Holding is cleared.
        balloonAnimator.SetBool(limitReachedID, currentScale == maxSize);

        if (balloonAnimator.GetBool(holdingID))
        {
            balloonAnimator.SetBool(holdingID, !(currentScale == maxSize));
        }
    }
    public void Shrink()
    {
        // BalloonInput calls this every physics step while held, so each call re-picks the next
        // lower level from the current scale.
        float currentScale = scaleTransform.localScale.x;

        // Subtracting 0.05 makes a scale resting on a level drop to the one below: 0.8 gives 0.75,
        // which selects 0.6.
        float tmpScale = currentScale - 0.05f;
        float toMax = ((maxSize - minSize) / 3);

        if (tmpScale > maxSize - toMax)
        {
            targetScale = maxSize - toMax;
        }
        else if (tmpScale <= maxSize - toMax && tmpScale > maxSize - toMax * 2)
        {
            targetScale = maxSize - toMax * 2;
        }
        else if (tmpScale <= maxSize - toMax * 2 && tmpScale > minSize)
        {
            targetScale = minSize;
        }

        if (!balloonAnimator.GetBool(shrinkID) && currentScale != minSize)
        {
            MasterAudio.PlaySound(shrinkSound);
        }

        balloonAnimator.SetBool(shrinkID, true);

        balloonAnimator.SetBool(limitReachedID, currentScale == minSize);

        // No change left to make, so the shrink sound fades out.
        if (currentScale == targetScale)
        {
            DarkTonic.MasterAudio.MasterAudio.FadeOutAllOfSound(shrinkSound, 0.1f);
        }

        if (scaleTransform.localScale.x == minSize)
        {
            balloonAnimator.SetBool(holdingID, false);
        }
    }

    public void DisableRenderer()
    {
        balloonRenderer.enabled = false;
    }

    public void PopBalloon(Vector3 hitPosition)
    {

        // Runs once until Restart clears balloonPopped.
        if (!balloonPopped)
        {
            // Normal update mode runs the pop animation on frame time instead of physics steps;
            // Restart sets AnimatePhysics back.
            balloonAnimator.updateMode = AnimatorUpdateMode.Normal;
            removeableCollider.DisableCollider(false);

            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            // Zeroing layers 1 to 3 leaves the pop on layer 0 in control.
            balloonAnimator.SetLayerWeight(1, 0);
            balloonAnimator.SetLayerWeight(2, 0);
            balloonAnimator.SetLayerWeight(3, 0);

            // A non-kinematic string start falls freely, and UpdateString stops moving it.
            stringStartRigidbody.isKinematic = false;


            balloonPopped = true;
            balloonHitCollider.enabled = false;
            // Integer Range excludes 3, so the type is 0, 1 or 2; type 0 hides the balloon end and
            // uses the instant sound and particles.
            int poppedType = UnityEngine.Random.Range(0, 3);
            balloonAnimator.SetFloat("PoppedType", poppedType);

            if (poppedType == 0) // Instant pop type
            {
                balloonEnd.localScale = Vector3.zero;
            }

            if (poppedType == 0)
            {
                MasterAudio.PlaySound(popSoundInstant);
                instantPoppedParticle.Play();
            }
            else
            {
                MasterAudio.PlaySound(popSound);
                poppedParticle.Play();
            }

            // Points from the balloon toward the hit; the scale of 20 carries into the PopDir
            // floats.
            Vector3 direction = (hitPosition - balloonColliderTransform.position).normalized * 20;

            // Subtracting 90 turns the popped root so its up axis points toward the hit.
            poppedBalloonRoot.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90);

            poppedBalloonAnimator.SetBool("Popped", true);
            // Negated, so the pop direction points away from the hit.
            balloonAnimator.SetFloat("PopDirX", -direction.x);
            balloonAnimator.SetFloat("PopDirY", -direction.y);
            balloonAnimator.SetBool("Popped", true);
        }
    }
    private void UpdateSqueezes()
    {
        for (int i = 0; i < squeezeObjects.Count; i++)
        {
            float squeeze = squeezeObjects[i].currentSqueeze;

            if (squeezeObjects[i].active && !squeezeObjects[i].hold)
            {

                // The animator receives this clamped value; because it differs by only 3 *
                // deltaTime, the 4 * deltaTime MoveTowards always reaches it, so squeeze moves 3
                // per second and goes from 0 to 1 in about 0.33 s.
                squeeze = Mathf.Clamp01(squeeze + Time.deltaTime * 3);
                squeezeObjects[i].currentSqueeze = Mathf.MoveTowards(squeezeObjects[i].currentSqueeze, squeeze, Time.deltaTime * 4);
            }
            else if (!squeezeObjects[i].hold)
            {

                squeeze = Mathf.Clamp01(squeeze - Time.deltaTime * 3);
                squeezeObjects[i].currentSqueeze = Mathf.MoveTowards(squeezeObjects[i].currentSqueeze, squeeze, Time.deltaTime * 4);
            }

            // A held entry is sent its stored value unchanged.
            balloonAnimator.SetFloat(squeezeObjects[i].squeezeID, squeeze);
        }
    }
    private void UpdateString()
    {
        // Before a pop the string start follows StartPointFollow; after it the loose rigidbody
        // moves it, and only z is flattened.
        if (!balloonPopped)
        {
            startPoint.position = new Vector3(StartPointFollow.position.x, StartPointFollow.position.y, 0);
        }
        else
        {
            startPoint.position = new Vector3(startPoint.position.x, startPoint.position.y, 0);
        }

        Vector3 startPos = startPoint.position - transform.position;
        Vector3 middlePos = middlePoint.position - transform.position;
        Vector3 endPos = endPoint.position - transform.position;
        startPos.z = 0;
        middlePos.z = 0;
        endPos.z = 0;

        // The renderer gets fresh vertices and a rebuild every frame.
        stringPoints.Clear();
        stringPoints.Add(startPos);
        stringPoints.Add(middlePos);
        stringPoints.Add(endPos);

        stringRenderer.ClearVertices();
        stringRenderer.SetVertices(stringPoints);
        stringRenderer.Rebuild();
    }

    private void Restart()
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }

        // Restores flags, colliders, animator state, string geometry and body pose to the values
        // Start recorded.
        Vector3 startScaleVec = new Vector3(startScale, startScale, 1);
        targetScale = startScale;
        balloonHitCollider.enabled = true;

        balloonPopped = false;
        stringStartRigidbody.isKinematic = true;
        removeableCollider.EnableCollider();
        balloonRenderer.enabled = true;
        balloonAnimator.updateMode = AnimatorUpdateMode.AnimatePhysics;

        float randomAnimationPlayback = UnityEngine.Random.Range(0f, 1f);

        balloonAnimator.Play("Idle", 2, randomAnimationPlayback);
        randomTween.tweenFactor = randomAnimationPlayback;

        // Squeeze entries are zeroed here, and the UpdateSqueezes call at the end pushes those
        // zeros to the animator at once.
        for (int i = 0; i < squeezeObjects.Count; i++)
        {
            squeezeObjects[i].active = false;
            squeezeObjects[i].hold = false;
            squeezeObjects[i].currentSqueeze = 0;
        }
        poppedBalloonAnimator.SetBool("Popped", false);
        balloonAnimator.SetBool("Popped", false);
        balloonAnimator.SetBool(holdingID, false);
        balloonAnimator.SetBool(shrinkID, false);
        balloonAnimator.SetBool(growID, false);
        balloonAnimator.SetBool(limitReachedID, false);

        balloonAnimator.SetFloat(reflectionXID, 0);
        balloonAnimator.SetFloat(reflectionYID, 0);
        balloonAnimator.SetFloat("PopDirX", 0);
        balloonAnimator.SetFloat("PopDirY", 0);

        balloonAnimator.Play("Waiting", 1);
        // Playing Start on layer 0 makes FixedUpdate pin the body and middle point while that
        // state runs.
        balloonAnimator.Play("Start", 0);
        balloonAnimator.SetLayerWeight(1, 1);
        balloonAnimator.SetLayerWeight(2, 1);
        balloonAnimator.SetLayerWeight(3, 1);

        blowEmission.enabled = false;
        airEmission.enabled = false;

        endPoint.position = stringEndStartPos;
        // Rebuilds the string vertically above its recorded end position.
        startPoint.position = stringEndStartPos + new Vector2(0, stringStartLength);
        middlePoint.position = Vector3.Lerp(endPoint.position, startPoint.position, 0.5f);

        balloonEnd.localScale = Vector3.one;

        balloonAnimator.transform.localPosition = Vector3.zero;
        balloonAnimator.transform.localRotation = Quaternion.identity;

        scaleTransform.localScale = startScaleVec;
        balloonColliderTransform.localScale = startScaleVec;

        moveRigidbody.velocity = Vector2.zero;
        moveRigidbody.angularVelocity = 0;
        // startPos is a Vector2, so the body is placed at z = 0.
        moveRigidbody.transform.position = startPos;

        UpdateSqueezes();
    }
}
