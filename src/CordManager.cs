/*
 * Runs every tongue cord in a level: Start builds one Cords record per level handle, FixedUpdate
 * advances each cord by its state (dragged toward a touch, pulled back along its bends, or
 * following a gum point), and Update handles the per-frame states moveToEnd and died. A cord's
 * path runs from the tongue start through an ordered list of Hit bend points, placed where
 * linecasts met obstacles, to the handle. CheckRemoveables, CheckAngles and FullRayCast add, slide
 * and drop hits each physics step. DrawLine then rebuilds cordPoints from that path, and length
 * math, the line renderer and the edge collider all read it. Other objects reach a cord through
 * the public methods, which look it up by its handle transform.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class CordManager : MonoBehaviour
{
    /// <summary>
    /// Built once in Start with each level outlet and its world position at that moment.
    /// </summary>
    private List<Outlets> outlets = new List<Outlets>();
    /// <summary>
    /// Pairs an outlet GoalObject with the position captured when the level started.
    /// </summary>
    public class Outlets
    {
        public Vector3 position;
        public GoalObject outlet;
    }

    [System.Serializable]
    public class Cords
    {
        /// <summary>
        /// Bend points ordered from the tongue start (index 0) to the handle (last index), so the
        /// last hit is always the anchor the handle swings around.
        /// </summary>
        public List<Hit> hits = new List<Hit>();
        /// <summary>
        /// Rebuilt from scratch by every DrawLine call as positions relative to the line transform:
        /// the tongue start, then each hit, then the handle.
        /// </summary>
        public List<Vector3> cordPoints = new List<Vector3>();
        /// <summary>
        /// Selects which FixedUpdate or Update routine advances this cord, and whether the geometry
        /// passes run for it.
        /// </summary>
        public CordState cordState;
        public Character character;
        public Transform tongueStart;
        public Vector3 tongueStartDefault;
        public Transform handleTransform;
        public Vector3 handleStartPosition;
        public CircleCollider2D handleCollider;
        public Rigidbody2D handleRigidBody;
        public EdgeCollider2D collider;
        public SpringJoint2D handleJoint;
        public List<ConnectedColliders> connectedColliders = new List<ConnectedColliders>();
        public List<CheckingColliders> checkingColliders = new List<CheckingColliders>();

        public Rigidbody2D followPoint;

        /// <summary>
        /// A touch fingerId; GetTouchID only reports it while a touch with that id is still present
        /// in Input.touches.
        /// </summary>
        public int activeTouchID;
        public DeathType deathType;
        public Transform endSprite;
        public Vector3 lastHandlePos;
        public Vector2 lastHandleVelocity;
        /// <summary>
        /// Copied from the Handle component in Start; it is the budget that cordLength and
        /// cordLimitLength are measured against.
        /// </summary>
        public float maxCordLength;
        public float cordLength;
        /// <summary>
        /// The length left for the final segment to the handle: maxCordLength minus every segment
        /// except that last one.
        /// </summary>
        public float cordLimitLength;
        /// <summary>
        /// Snapshot of cordLength taken when the cord enters pullBack or moveToEnd; PullBack checks
        /// it against 1 to pick the reset animation.
        /// </summary>
        public float cordLengthOnRelease;
        public Transform goalTarget;
        public CircleCollider2D goalTargetCollider;
        public CurveLineRenderer line;
    }
    /// <summary>
    /// One bend of the cord. A static bend stores raycastPosition. A bend on a moving object
    /// instead owns a pooled transform, so the bend follows that object.
    /// </summary>
    public class Hit
    {
        public GameObject movingRaycastGameobject;
        public Transform movingRaycast;
        public CircleCollider2D movingCollider;
        public Vector3 raycastPosition;
        /// <summary>
        /// Either -1 or +1, from GetDotAngle, recording which way the cord turns at this bend.
        /// CheckAngles drops the bend once the live turn has the opposite sign.
        /// </summary>
        public float dotAngle;

        /// <summary>
        /// Set by RemoveMovingPoints. While true, CheckRemoveables slides the moving point toward a
        /// spot between its two anchors until it can be dropped.
        /// </summary>
        public bool remove;
        /// <summary>
        /// Fraction from removeFirst toward removeLast that marks the target spot, taken from the
        /// removeMovingPos curve.
        /// </summary>
        public float removeLerp;
        public float removeSpeed;
        public Vector3 removeFirstPoint;
        public Vector3 removeLastPoint;
        public Transform removeFirstTransform;
        public Transform removeLastTransform;

    }

    /// <summary>
    /// A run of consecutive hits that sit on one collider being removed, plus the anchor just
    /// before the run and the anchor just after it. An anchor is either a live transform or a fixed
    /// point.
    /// </summary>
    public class MovingChain
    {
        public int firstIndex;
        /// <summary>
        /// Exclusive end of the run: the first hit past it, or hits.Count when the run reaches the
        /// handle.
        /// </summary>
        public int lastIndex;
        public Vector3 firstPoint;
        public Vector3 lastPoint;
        public Transform firstPointTransform;
        public Transform lastPointTransform;
        public bool foundFirstPoint;
        public bool foundLastPoint;
        public int cordIndex;
    }
    public class ConnectedColliders
    {
        public GameObject collider;
        public int amount;
    }
    public class CheckingColliders
    {
        public GameObject collider;
        public int amount;
    }

    /// <summary>
    /// update, pullBack, gameOver and stuck are stepped in FixedUpdate, while moveToEnd and died
    /// are stepped in Update. Only waiting skips the per-step hit passes.
    /// </summary>
    public enum CordState { waiting = 0, update = 1, pullBack = 2, moveToEnd = 3, disabled = 4, died = 5, gameOver = 6, stuck = 7 }

    /// <summary>
    /// Linecasts and point-overlap tests only see colliders on these layers.
    /// </summary>
    public LayerMask layerMask;
    public Material lineMaterial;



    private GameplayManager gameplayManager;
    private LevelInfo levelInfo;

    private List<Cords> cords = new List<Cords>();

    public float minHitDistance = 0.075f;
    /// <summary>
    /// Upper bound on handle speed in MoveCord and Stuck. With the default moveSpeed and a 0.02
    /// fixed step, an offset above about 1.07 units already hits this cap.
    /// </summary>
    public float maxVelocity = 6;
    /// <summary>
    /// Gain for drag and stuck velocities (moveSpeed * 20 * fixedDeltaTime, which is 5.6 at 0.02)
    /// and the pull-back step (moveSpeed * fixedDeltaTime * 0.9, which is 0.252 units).
    /// </summary>
    public float moveSpeed = 14;
    public float rayCastOffset = 0.025f;
    /// <summary>
    /// Largest distance MoveCord pulls the touch point back toward the last anchor; it is also
    /// subtracted from the restrict distance.
    /// </summary>
    public float touchOffset;

    /// <summary>
    /// Both curves are sampled by a hit's position within its chain (0 to 1) to set removeSpeed and
    /// removeLerp.
    /// </summary>
    public AnimationCurve removeMovingSpeed;
    public AnimationCurve removeMovingPos;

    /// <summary>
    /// Shared buffer for LinecastNonAlloc, so one cast can record at most three obstacles.
    /// </summary>
    private RaycastHit2D[] results = new RaycastHit2D[3];

    /// <summary>
    /// Fixed-size buffer reused for every cord's edge collider. The collider always gets 300
    /// points, and cordPoints past the 300th are not copied.
    /// </summary>
    private Vector2[] points = new Vector2[300];

    private string movingObject = "Moving Object";
    private string spiderObject = "Spider";

    string tonguePullBuss = "FADEBUS";

    string pullSound = "sfx_character_tongue_pull_loop";
    string spikedSound = "sfx_character_spiked";
    string zappedSound = "sfx_character_zapped";
    // Start is called before the first frame update
    private void Start()
    {
        // Looks up objects named "_Info" and "_GameplayManager", so both must exist in the scene
        // before Start runs.
        levelInfo = GameObject.Find("_Info").GetComponent<LevelInfo>();

        gameplayManager = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
        // Game-wide state changes (restart, died, waiting) reach OnGameEvent through this
        // listener.
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
        //structure:
        //get number of outlets in the level
        //get all cords in the level
        //start drawing lines for each cord
        //for loop in fixed for placing cords
        //for loop in update for pulling back

        List<GoalObject> levelOutlets = new List<GoalObject>();
        List<Handle> levelCords = new List<Handle>();

        levelOutlets.AddRange(levelInfo.GetLevelOutlets());
        for(int i = 0; i < levelOutlets.Count; i++)
        {
            Outlets outlet = new Outlets();
            outlet.outlet = levelOutlets[i];
            outlet.position = levelOutlets[i].transform.position;
            outlets.Add(outlet);
        }
        //get all cords in the level
        levelCords.AddRange(levelInfo.GetLevelCords());
        
        for(int i = 0; i < levelCords.Count; i++)
        {
            Cords cord = new Cords();
            // Each handle object must carry a CircleCollider2D, a Rigidbody2D and a SpringJoint2D,
            // and the rest of the class uses them without null checks.
            cord.handleCollider = levelCords[i].transform.GetComponent<CircleCollider2D>();
            cord.handleRigidBody = levelCords[i].transform.GetComponent<Rigidbody2D>();
            cord.handleJoint = levelCords[i].transform.GetComponent<SpringJoint2D>();

            // Kept kinematic until SetState puts the cord into an active state.
            cord.handleRigidBody.isKinematic = true;

            cord.handleTransform = cord.handleCollider.transform;

            cord.handleStartPosition = cord.handleTransform.position;
            cord.cordLength = 0;
            cord.maxCordLength = cord.handleTransform.GetComponent<Handle>().cordLength;
            cord.cordState = CordState.waiting;
            cord.deathType = DeathType.none;
            // Relies on a fixed hierarchy: the line renderer sits under the handle's grandparent,
            // and "TongueStart" and "EndCap" are children of the line.
            cord.line = cord.handleTransform.parent.parent.GetComponentInChildren<CurveLineRenderer>();
            cord.tongueStart = cord.line.transform.Find("TongueStart").transform;
            cord.endSprite = cord.line.transform.Find("EndCap").transform;

            // Saved so Restart can put the tongue start back where it was, even if other code
            // moves it.
            cord.tongueStartDefault = cord.tongueStart.position;

            // The edge collider is a "Collider" child one level above that, and its parent carries
            // the Character component.
            cord.collider = cord.handleTransform.parent.parent.parent.Find("Collider").GetComponent<EdgeCollider2D>();
            cord.collider.transform.position = cord.line.transform.position;
            // Placed on the line and counter-rotated against the handle's parent. This makes
            // cordPoints, which are offsets from the line position, line up with the collider's
            // local space.
            cord.collider.transform.localRotation = Quaternion.Inverse(cord.handleTransform.parent.transform.localRotation);
            cord.character = cord.collider.transform.parent.GetComponent<Character>();
            cords.Add(cord);
        }
        // Tells the gameplay manager how many cords the level holds.
        gameplayManager.SetCordsOnLevel(cords.Count);
    }
    void FixedUpdate()
    {
        // Each cord is handled in a fixed order: its state movement first, then hit upkeep, then
        // saving the handle position, and finally redrawing.
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].cordState == CordState.update)
            {
                MoveCord(i);
            }
            else if (cords[i].cordState == CordState.pullBack || cords[i].cordState == CordState.gameOver)
            {
                PullBack(i);
            }
            else if (cords[i].cordState == CordState.stuck)
            {
                Stuck(i);
            }

            // The three passes must run in this order. Sliding points move first, then bends that
            // no longer hold are dropped, then new obstacles are cast against the cleaned path.
            if (cords[i].cordState != CordState.waiting)
            {
                CheckRemoveables(i);
                CheckAngles(i);
                FullRayCast(i);
            }
            
            // Saved after FullRayCast so the next step's sweep starts where this step's physics
            // began.
            SaveLastHandlePos(i);
            // DrawLine must precede UpdateCollider, which copies the cordPoints DrawLine just
            // rebuilt. Length math in the movement routines reads the previous step's points.
            DrawLine(i);
            UpdateCollider(i);
        }
    }
    private void Update()
    {
        // moveToEnd and died advance once per rendered frame rather than per physics step.
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].cordState == CordState.moveToEnd)
            {
                MoveToEnd(i);
            }
            else if (cords[i].cordState == CordState.died)
            {
                Died(i);
            }
        }
    }
    private void Stuck(int index)
    {
        Cords cord = cords[index];
        // Steers the handle toward the gum follow point with the same proportional gain as
        // dragging. For example, an offset of 0.5 gives 2.8 units/s at a 0.02 step, while 1.2 or
        // more is capped at maxVelocity.
        Vector3 velocity = (cord.followPoint.position - cord.handleRigidBody.position) * moveSpeed * 20 * Time.fixedDeltaTime;

        velocity = Vector3.ClampMagnitude(velocity, maxVelocity);
        cord.handleRigidBody.velocity = velocity;
        CalculateCordLength(index);
    }
    private void PullBack(int index)
    {
        Cords cord = cords[index];

        // The handle retracts toward the nearest anchor, which is the last hit or the tongue start
        // when no hits remain.
        Vector3 lastPoint = ReturnLastPoint(index);
        float distance = moveSpeed * Time.fixedDeltaTime * 0.9f;

        Vector3 lastPos = cord.handleTransform.position;

        cord.handleTransform.position = Vector2.MoveTowards(cord.handleTransform.position, lastPoint, distance);

        CalculateCordLength(index);
        //Pitch stuff
        float lengthLeft = cord.maxCordLength - cord.cordLength;
        float dist = Mathf.InverseLerp(0, cord.maxCordLength, lengthLeft);
        float pitch = Mathf.Lerp(3, 0, dist);

        MasterAudio.SetBusVolumeByName(tonguePullBuss, 1);
        MasterAudio.ChangeBusPitch(tonguePullBuss, pitch);

        cord.handleRigidBody.velocity = Vector2.zero;

        float minimumTreshold = 0.05f;
        // Bends are consumed once the handle is within 0.05 of them. The final snap to the tongue
        // start happens from up to 0.6 away, which ends the retraction sooner.
        if (cord.hits.Count == 0) minimumTreshold = 0.6f;

        float totalDistance = Vector2.Distance(lastPos, cord.handleTransform.position);
        CalculateCordLength(index);
        // Runs at most six times and spends only this step's distance budget. Each pass drops the
        // bend the handle reached and moves on toward the next anchor, returning as soon as the
        // budget is used.
        for (int i = 5; Vector2.Distance(cord.handleTransform.position, lastPoint) < minimumTreshold && totalDistance < distance && i >= 0; i--)
        {
            if (cord.hits.Count != 0)
            {
                RemoveHit(index, cord.hits.Count - 1);
                lastPoint = ReturnLastPoint(index);
                lastPos = cord.handleTransform.position;

                cord.handleTransform.position = Vector2.MoveTowards(cord.handleTransform.position, lastPoint, distance);
                totalDistance += Vector2.Distance(lastPos, cord.handleTransform.position);

                if (totalDistance > distance) return;
            }
            else
            {
                // Handle has reached the tongue start with no bends left, so the retraction ends
                // here.
                cord.hits.Clear();
                if (cord.cordState == CordState.pullBack)
                {
                    if (cord.deathType == DeathType.zapped)
                    {
                        // A zapped cord stays out of play after retracting; any other cord becomes
                        // grabbable again.
                        SetState(CordState.disabled, cord.handleTransform);
                    }
                    else
                    {
                        SetState(CordState.waiting, cord.handleTransform);
                    }

                    // Tongues released at more than one unit long play the reset animation.
                    // Shorter ones just re-enable the handle collider.
                    if (cord.cordLengthOnRelease > 1)
                    {
                        cord.character.AnimationEvent("RESETTONGUE");
                    }
                    else
                    {
                        cord.handleCollider.enabled = true;
                    }

                    lastPoint = ReturnLastPoint(index);
                    cord.handleTransform.position = Vector2.MoveTowards(cord.handleTransform.position, lastPoint, distance);
                    
                    return;
                }
                else if (cord.cordState == CordState.gameOver && gameplayManager.GetState() != GameplayState.gameOver)
                {
                    cord.goalTarget.localScale = Vector3.zero;
                    gameplayManager.CordReachedExit();
                    UIManager.Instance.UnblockAll();
                    SetState(CordState.waiting, cord.handleTransform);

                    cord.character.AnimationEvent("CHEWPOPCORN");
                    
                    return; 
                }
            }
            
        }
    }
    private void Died(int index)
    {
        Cords cord = cords[index];
        // Leaving died right away means Update calls this only once, so the gameplay manager gets
        // a single died notice.
        SetState(CordState.disabled, cord.handleTransform);
        gameplayManager.SetState(GameplayState.died);
    }
    private void MoveToEnd(int index)
    {
        Cords cord = cords[index];
        Vector3 target = cords[index].goalTarget.position;

        float dist = Vector2.Distance(cord.handleTransform.position, target);
        // Pulls the handle with a velocity of eight times its offset until it is within 0.02. For
        // example, 0.5 away gives 4 units/s.
        if(dist > 0.02f)
        {
            cord.handleRigidBody.velocity = (Vector2)(target - cord.handleTransform.position) * 8;
        }
        else
        {
            cord.handleRigidBody.MovePosition(target);
            // Parented to the end sprite so the goal object rides back with the tongue tip. The
            // state then becomes gameOver, which FixedUpdate retracts like a pull-back.
            cord.goalTarget.parent = cord.endSprite;
            cord.goalTargetCollider.enabled = false;
            SetState(CordState.gameOver, cord.handleTransform);

            MasterAudio.PlaySound("sfx_character_happy");
            gameplayManager.CordReachedPopcorn();
        }
    }
    
    //Moving the cord
    private void MoveCord(int index)
    {
        Cords cord = cords[index];

        int? touchId = GetTouchID(cords[index].handleTransform);
        // With no live finger the cord stays in update but gets no new velocity this step.
        if (touchId == null) return;

        Vector3 touch = Vector3.zero;
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == touchId && touchId != null)
            {
                touch = Input.touches[i].position;
            }
        }

        Vector3 touchPosition = gameplayManager.GetActiveCamera().ScreenToWorldPoint(touch);
        touchPosition = new Vector3(touchPosition.x, touchPosition.y, 0);


        Vector3 lastPoint = ReturnLastPoint(index);

        float handleRadius = cord.handleCollider.radius;

        // Pushes the anchor toward the touch by up to four handle radii, scaled by distance plus
        // radius clamped to 1. With the 0.1 radius set in update, a touch 0.3 away gives 0.4, so
        // the push is 0.16.
        float touchLerp = Mathf.Clamp(Vector2.Distance(lastPoint, touchPosition) + handleRadius, 0, 1);
        lastPoint += (touchPosition - lastPoint).normalized * ((handleRadius * 4) * touchLerp);

        // GetTongueLength returns cordLength and Lerp clamps it, so the offset reaches full
        // touchOffset once the cord is one unit long.
        float offset = Mathf.Lerp(0, touchOffset, GetTongueLength(cords[index].handleTransform));

        touchPosition = Vector3.MoveTowards(touchPosition, lastPoint, offset);

        CalculateCordLength(index);
        // Despite its name this is the length still unused (max minus current), and it goes
        // negative when the cord is overstretched.
        float tongueLength = cords[index].maxCordLength - cords[index].cordLength;
        float cordLimitLength = cords[index].cordLimitLength;

        lastPoint = ReturnLastPoint(index);
        // Point on the ray from the last anchor toward the touch at the length the final segment
        // may still use, shortened by touchOffset.
        Vector3 restrictPos = lastPoint + ((touchPosition - lastPoint).normalized * (cordLimitLength - touchOffset));

        float dist = Vector2.Distance(cord.handleRigidBody.position, touchPosition);
        // Keeps the target within a radius of the handle, where the radius is the unused length
        // clamped to 0.5–1.5. For example, with 3 left the radius is 1.5, so a touch 2 away is
        // pulled in to 1.5.
        float radius = Mathf.Clamp(tongueLength, 0.5f, 1.5f);
        if (dist > radius)
            touchPosition += ((Vector3)cord.handleRigidBody.position - touchPosition).normalized * (Vector2.Distance(cord.handleRigidBody.position, touchPosition) - radius );
        // Lerp clamps t, so the target is the touch while 0.5 or more length is left, halfway at
        // 0, and the restrict point once 0.5 or more over length.
        Vector3 target = Vector3.Lerp(restrictPos, touchPosition, (tongueLength + 0.5f));
        
        Vector3 velocity = (target - cord.handleTransform.position) * moveSpeed * 20 * Time.fixedDeltaTime;
        velocity = Vector3.ClampMagnitude(velocity, maxVelocity);

        cord.handleRigidBody.velocity = (Vector2)velocity;

        // Pitch runs from 2.3 with no length left down to 0.7 with the full length unused.
        float touchDistance = Mathf.InverseLerp(0, cord.maxCordLength, tongueLength);
        float pitch = Mathf.Lerp(2.3f, 0.7f, touchDistance);

        // Volume follows how far the handle moved in the last physics step, times three and
        // clamped to 1. For example, 0.1 units gives 0.3.
        Vector2 velocityDifference = ((Vector2)cord.lastHandlePos - cord.handleRigidBody.position) * 3;
        float magnitudeLerp = Mathf.Lerp(0, 1, velocityDifference.magnitude);
        MasterAudio.SetBusVolumeByName(tonguePullBuss, magnitudeLerp);
        MasterAudio.ChangeBusPitch(tonguePullBuss, pitch);
    }
    //--Colliders
    /// <summary>
    /// Updates a cord collider based off the path of its hits.
    /// </summary>
    private void UpdateCollider(int cordIndex)
    {
        Cords cord = cords[cordIndex];
        // An edge collider needs at least two points, so shorter paths leave it as it was.
        if (cord.cordPoints.Count < 2)return;
        for (int i = 0; i < points.Length; i++)
        {
            if (i < cord.cordPoints.Count)
            {
                points[i] = cord.cordPoints[i];
            }
            else
            {
                // Unused buffer slots repeat the last point, which adds zero-length edges instead
                // of stray segments.
                points[i] = cord.cordPoints[cord.cordPoints.Count  - 1];
            }
        }

        cord.collider.points = points;
    }
    /// <summary>
    /// Returns the live transform of the neighbour at hitIndex + offset. That is the tongue start
    /// before the first hit, the handle past the last, or a moving hit's transform. It returns null
    /// for static neighbours and for neighbours that are themselves sliding off.
    /// </summary>
    private Transform CheckForUpdatedTransform(int cordIndex, int hitIndex, int offset)
    {
        Transform updated = IsMovingObject(cordIndex, hitIndex + offset);
        bool isRemoving = false;
        if (hitIndex + offset >= 0 && hitIndex + offset < cords[cordIndex].hits.Count)
        {
            isRemoving = cords[cordIndex].hits[hitIndex + offset].remove;
        }
        return (!isRemoving) ? updated : null;
    }
    private void CheckRemoveables(int cordIndex)
    {
        Cords cord = cords[cordIndex];
        // Only hits flagged by RemoveMovingPoints that still own a moving transform are advanced
        // here; CheckAngles drops them later.
        for (int i = 0; i < cord.hits.Count; i++)
        {
            Hit hit = cord.hits[i];

            CordState cState = GetState(cord.handleTransform);

            if (hit.remove && hit.movingRaycast)
            {
                // A sliding point means an obstacle was pulled out from under the cord, so the
                // cord is spiked unless it is already dying or retracting.
                if (cState != CordState.died && cState != CordState.pullBack)
                {
                    Die(cord.handleTransform, DeathType.spiked);
                }
                Vector3 point = hit.movingRaycast.position;
                Vector3 toA, toB;

                // Anchors are refreshed every step so the point chases neighbours that move; the
                // stored points are used only when no live transform exists.
                Transform potentialTransform = CheckForUpdatedTransform(cordIndex, i, -1);
                
                if (potentialTransform)
                    hit.removeFirstTransform = potentialTransform;
                
                

                if (hit.removeFirstTransform)
                {
                    toA = hit.removeFirstTransform.position;
                }
                else
                {
                    toA = hit.removeFirstPoint;
                }

                potentialTransform = CheckForUpdatedTransform(cordIndex, i, 1);
                if (potentialTransform)
                    hit.removeLastTransform = potentialTransform;

                if (hit.removeLastTransform)
                {
                    toB = hit.removeLastTransform.position;
                }
                else
                {
                    toB = hit.removeLastPoint;
                }

                // Moves a fixed step toward the spot removeLerp of the way from A to B. For
                // example, anchors (0,0) and (2,0) with lerp 0.5 target (1,0), and a speed of 1
                // moves 0.4 units per 0.02 step.
                Vector3 moveVector = (Vector3.Lerp(toA, toB, hit.removeLerp) - point).normalized;
                
                point += moveVector * Time.fixedDeltaTime * hit.removeSpeed * 20;

                cord.hits[i].movingRaycast.position = point;
            }
        }
    }
    private void CheckAngles(int cordIndex)
    {
        Cords cord = cords[cordIndex];

        // Walks from the handle end backward. After a removal the later hit shifts into slot i,
        // and the i++ plus the loop's i-- rechecks that hit with its new neighbours.
        for (int i = cord.hits.Count - 1; i >= 0; i--)
        {
            Vector3 lastPoint = ReturnLastPoint(cordIndex, i, false);
            Vector3 curPosition = ReturnCurrentPoint(cordIndex, i);
            Vector3 nextPoint = ReturnLastPoint(cordIndex, i, true);

            float dist1 = Vector2.Distance(lastPoint, curPosition);
            float dist2 = Vector2.Distance(curPosition, nextPoint);

            // A sliding point that has entered an obstacle collider is dropped straight away.
            if (cord.hits[i].remove && IsInsideCollider(cord.hits[i].movingRaycast.position))
            {
                RemoveHit(cordIndex, i);
                continue;
            }
            else if (dist1 < 0.05f || dist2 < 0.05f && cord.cordState == CordState.update)
            {
                RemoveHit(cordIndex, i);
                continue;
            }
            else if(dist1 < 0.1f && dist2 < 0.1f && nextPoint != cord.handleTransform.position)
            {
                continue;
            }

            Vector3 curToLast = curPosition - lastPoint;
            Vector3 nextToCur = nextPoint - curPosition;

            // The sign of z is the live turn direction. When it opposes the recorded dotAngle, the
            // cord has swung back past the corner and no longer wraps it.
            Vector3 cross = Vector3.Cross(curToLast.normalized, nextToCur.normalized);
            float check = Vector3.Dot(cross, Vector3.forward);
            if (cord.hits[i].dotAngle < 0)
            {
                
                if (check > 0)
                {
                    RemoveHit(cordIndex, i);
                    if (i < cord.hits.Count - 1) i++;
                }
            }
            else if (cord.hits[i].dotAngle > 0)
            {
                if (check < 0)
                {

                    RemoveHit(cordIndex, i);
                    if (i < cord.hits.Count - 1) i++;
                }
            }
        }
    }
    private void SaveLastHandlePos(int cordIndex)
    {
        cords[cordIndex].lastHandlePos = cords[cordIndex].handleRigidBody.position;
        cords[cordIndex].lastHandleVelocity = cords[cordIndex].handleRigidBody.velocity;
    }
    /// <summary>
    /// Removes a point inside a cord.
    /// </summary>
    private void RemoveHit(int cordIndex, int hitIndex)
    {
        Cords cord = cords[cordIndex];
        if (cord.hits[hitIndex].movingRaycastGameobject != null)
        {
            // Moving hits hand their pooled transform back before the entry is dropped; every
            // later hit index shifts down by one.
            PoolManager.Instance.DeactivateFromPool(cord.hits[hitIndex].movingRaycastGameobject, true);
        }

        cord.hits.RemoveAt(hitIndex);
    }
    /// <summary>
    /// Returns the position of the last point.
    /// </summary>
    private Vector3 ReturnLastPoint(int cordIndex)
    {
        Cords cord = cords[cordIndex];
        if (cord.hits.Count != 0)
        {
            if (cord.hits[cord.hits.Count - 1].movingRaycast != null)
            {
                return cord.hits[cord.hits.Count - 1].movingRaycast.position;
            }
            else
            {
                return cord.hits[cord.hits.Count - 1].raycastPosition;
            }
        }
        else
        {
            return cord.tongueStart.position;
        }
    }
    /// <summary>
    /// Returns one of two points relative to the hitIndex, aka one behind, or one ahead. 
    /// </summary>
    private Vector3 ReturnLastPoint(int cordIndex, int hitIndex, bool returnNextPoint)
    {

        // Picks the neighbour one before or one after hitIndex. Out of range, it falls back to the
        // handle's rigidbody position (next) or the tongue start (previous).
        Cords cord = cords[cordIndex];
        int value = 1;
        if (!returnNextPoint) value = -1;

        value += hitIndex;


        if (value >= 0 && value < cord.hits.Count) //Check if it's inside bounds
        {
            return ReturnCurrentPoint(cordIndex, value);
        }
        else
        {
            if (returnNextPoint) return cord.handleRigidBody.position;
            else
            {
                return cord.tongueStart.position;
            }
        }

    }
    /// <summary>
    /// Indexes hits with no bounds check, so callers must pass 0 &lt;= hitIndex &lt; hits.Count.
    /// </summary>
    private Vector3 ReturnCurrentPoint(int cordIndex, int hitIndex)
    {
        Cords cord = cords[cordIndex];

        if (cord.hits[hitIndex].movingRaycast != null)
        {
            return cord.hits[hitIndex].movingRaycast.position;
        }
        else
        {
            return cord.hits[hitIndex].raycastPosition;
        }
    }
    /// <summary>
    /// Prevents cord from deleting itself backwards.
    /// </summary>
    private void ErrorCheck(int cordIndex)
    {
        // Drops any bend whose outgoing direction turns more than 125 degrees from the previous
        // one. i-- rechecks the hit that shifts into the removed slot.
        Cords cord = cords[cordIndex];
        Vector3 lastDirection = Vector3.zero;

        for (int i = 0; i < cord.hits.Count; i++)
        {
            Vector3 curPosition = ReturnCurrentPoint(cordIndex, i);
            Vector3 nextPoint = ReturnLastPoint(cordIndex, i, true);


            Vector3 curDirection = nextPoint - curPosition;


            if (i > 0)
            {
                float angle = Vector3.Angle(lastDirection, curDirection);
                if (Mathf.Abs(angle) > 125)
                {

                    RemoveHit(cordIndex, i);
                    i--;
                }
            }
            lastDirection = curDirection;
        }
    }
    /// <summary>
    /// Returns whether either raycastPosition is inside a collider
    /// </summary>
    private bool IsInsideCollider(Vector2 sourcePoint, Vector2 targetPoint)
    {
        // A circle of 0.0001 radius works as a point test; the result is true if either endpoint
        // lies inside a collider on layerMask.
        Collider2D collider = Physics2D.OverlapCircle(sourcePoint, 0.0001f, layerMask);
        int found = 0;
        if (collider != null) found += 1;
        collider = Physics2D.OverlapCircle(targetPoint, 0.0001f, layerMask);
        if (collider != null) found += 1;

        if (found > 0) return true;
        return false;
    }
    private bool IsInsideCollider(Vector2 point)
    {
        Collider2D collider = Physics2D.OverlapCircle(point, 0.0001f, layerMask);

        if (collider != null) return true;
        return false;
    }
    /// <summary>
    /// Clamping maps index -1 to 0, so for the first hit it checks that hit twice. At least one hit
    /// must exist, or the clamped index still falls outside the list.
    /// </summary>
    private bool IsRemovingPoint(int cordIndex, int source, int target)
    {
        source = Mathf.Clamp(source, 0, cords[cordIndex].hits.Count - 1);
        target = Mathf.Clamp(target, 0, cords[cordIndex].hits.Count - 1);

        if (cords[cordIndex].hits[source].remove) return true;
        if (cords[cordIndex].hits[target].remove) return true;

        return false;
    }

    /// <summary>
    /// Does a raycast from the last position to current position every frame. This does not move hits.
    /// </summary>
    private void FullRayCast(int cordIndex)
    {
        Cords cord = cords[cordIndex];

        // Segments shorter than dist are not cast. For example, 0.2 while dragging means an anchor
        // and handle 0.15 apart are left alone.
        float dist = 0.2f;
        float totalDistance = Vector3.Distance(cord.lastHandlePos, cord.handleRigidBody.position);

        // Splits the handle's movement since the last step into 0.1-unit slices, clamped to 1–3.
        // For example, a 0.25 move gives ceil(2.5) = 3 casts and a 0.05 move gives 1.
        int iterations = Mathf.CeilToInt(totalDistance / 0.1f);
        iterations = Mathf.Clamp(iterations, 1, 3);
        
        Vector3 checkPos = cord.lastHandlePos;
        
        CordState cState = GetState(cord.handleTransform);
        // While retracting, a single cast from the current handle position with a 0.4 threshold is
        // used, so fewer new bends are created on the way back.
        if (cState == CordState.pullBack || cState == CordState.gameOver)
        {
            dist = 0.4f;
            iterations = 1;
            checkPos = cord.handleTransform.position;
        }

        // Re-casts each segment leading into a bend, so obstacles that moved across an existing
        // segment get their own bend. Segments ending at sliding points or touching colliders are
        // skipped.
        for (int i = 0; i < cord.hits.Count; i++) //For rectifying unfinished cords
        {
            Vector3 lastPoint = ReturnLastPoint(cordIndex, i, false);
            Vector3 curPosition = ReturnCurrentPoint(cordIndex, i);

            if (!IsRemovingPoint(cordIndex, i - 1, i) && 
                !IsInsideCollider(lastPoint, curPosition) && 
                Vector2.Distance(lastPoint, curPosition) > dist)
            {
                int collisions = RayCastTowards(cordIndex, lastPoint, curPosition, i);
                // Steps i back by the number of inserted bends so the new, shorter segments are
                // cast again after the loop's increment.
                i = Mathf.Clamp(i - collisions, 0, cord.hits.Count);
            }
        }
        for (int i = 1; i <= iterations; i++) //For checking current position 
        {

            Vector3 lastPoint = ReturnLastPoint(cordIndex);
            Vector3 curPosition = cord.handleRigidBody.position;

            if (IsInsideCollider(lastPoint, curPosition) == false && Vector2.Distance(lastPoint, curPosition) > dist)
            {
                // Casts from the last anchor to points along the sweep, so a fast swing that
                // passes around an obstacle between steps still wraps it.
                Vector3 pos = Vector3.Lerp(checkPos, curPosition, (float)i / iterations);


                int collisions = RayCastTowards(cordIndex, lastPoint, pos, cord.hits.Count);
                // Setting i to 100 ends the sweep after the first hit. Up to two follow-up casts
                // then run from the new anchor to the handle to catch obstacles behind it.
                if (collisions > 0) i = 100;
                for(int j = 0;  collisions > 0 && j < 2; j++)
                {
                    lastPoint = ReturnLastPoint(cordIndex);
                    collisions = RayCastTowards(cordIndex, lastPoint, curPosition, cord.hits.Count);
                }
            }
        }
    }

    private int RayCastTowards(int cordIndex, Vector3 source, Vector3 target, int addToIndex)
    {
        source.z = 0;
        target.z = 0;
        float distance = Vector2.Distance(source, target);
        // Casts of 0.05 or less are ignored and report no collisions.
        if (distance <= 0.05f)
        {
            Debug.Log("Too Small Distance");
            return 0;
        }

        int collisions = 0;
        Vector3 direction = target - source;

        collisions = Physics2D.LinecastNonAlloc(source, target, results, layerMask);

        Debug.DrawLine(source, target);

        for (int i = 0; i < collisions; i++)
        {
            RaycastHit2D hit = results[i];

            Hit h = new Hit();

            // A point one unit out from the surface along the normal, used to find which side the
            // cord bends around.
            Vector3 hitPoint = hit.point + hit.normal; 

            h.dotAngle = GetDotAngle(source, target, hitPoint, hit.collider, addToIndex, cordIndex);

            // For a circle of radius r, the point one unit out lies r + 1 from the centre, so this
            // gives r + rayCastOffset. With r = 0.5 that is 0.525.
            float avoidDistance = Vector2.Distance(hit.transform.position, hit.point + hit.normal) - 1 + rayCastOffset;

            // The bend sits perpendicular to the cast direction at that distance from the
            // obstacle's centre, flipped onto the side the cord wraps.
            Vector3 avoidPosition = Vector3.Cross(direction.normalized, Vector3.forward).normalized * avoidDistance;

            if (h.dotAngle < 0) avoidPosition = -avoidPosition;

            bool check = PastMiddlePoint(source, target, hit.collider, cordIndex);
            // A second flip applies when the handle's sweep crossed the obstacle's centre, so the
            // bend lands on the far side.
            if (check == true) avoidPosition = -avoidPosition;
            Vector3 curPos = hit.transform.position + avoidPosition;
            curPos.z = 0;

            // Objects tagged as moving or spider get a pooled transform placed at the bend, and
            // their collider is cast to CircleCollider2D, so it must be one.
            if (hit.collider.tag == movingObject || hit.collider.tag == spiderObject) //Moving objects
            {
                h.movingRaycastGameobject = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.MovingTransform, "MovingHit", hit.collider.transform, hit.point);
                h.movingRaycast = h.movingRaycastGameobject.transform;
                h.movingRaycast.position = curPos;

                h.movingCollider = (CircleCollider2D)hit.collider;
            }
            else
            {
                h.raycastPosition = curPos;
            }
            // New bends go in consecutively from addToIndex, or are appended when that index is at
            // or past the end.
            if (addToIndex + i >= cords[cordIndex].hits.Count)
            {
                cords[cordIndex].hits.Add(h);
            }
            else
            {
                cords[cordIndex].hits.Insert(addToIndex + i, h);

            }
        }
        return collisions;
    }
    private float GetDotAngle(Vector3 source, Vector3 target, Vector3 hitPoint, Collider2D hitCollider, int hitIndex, int cordIndex)
    {

        // Pushes the probe point one more unit away from the obstacle's centre before measuring
        // the turn.
        hitPoint -= (hitCollider.transform.position - hitPoint).normalized;

        Debug.DrawLine(hitCollider.transform.position, hitPoint);

        Vector3 toA = hitPoint - source;
        Vector3 toB = target - hitPoint;

        Vector3 cross = Vector3.Cross(toA.normalized, toB.normalized);
        float check = Vector3.Dot(cross, Vector3.forward);

        // The turn source → probe → target gives -1 for clockwise and +1 otherwise, with a
        // straight line counted as +1.
        if (check < 0) check = -1; else check = 1;


        Debug.DrawLine(hitCollider.transform.position, hitPoint);

        return check;


    }
    private bool PastMiddlePoint(Vector3 source, Vector3 target, Collider2D hitCollider, int cordIndex)
    {
        Vector3 p = Vector3.zero;

        // When the cast ends at the handle, it compares the obstacle's nearest point on the
        // previous sweep with its nearest point on the current segment.
        if ((Vector2)target == cords[cordIndex].handleRigidBody.position)
        {
            p = ClosestPointOnLine(source, cords[cordIndex].lastHandlePos, hitCollider.transform.position);
        }
        else
        {
            p = ClosestPointOnLine(source, target, hitCollider.transform.position);
        }

        Vector3 m = ClosestPointOnLine(source, target, hitCollider.transform.position);

        float dist1 = Vector2.Distance(p, hitCollider.transform.position);
        float dist2 = Vector2.Distance(p, m);

        // Returns true when those two nearest points lie farther apart than the first lies from
        // the centre. Off the handle case p and m match, giving false.
        if (dist2 > dist1) return true;
        return false;
    }
    Vector3 ClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 wPoint)
    {
        var vVector1 = wPoint - vA;
        var vVector2 = (vB - vA).normalized;

        var d = Vector3.Distance(vA, vB);
        var t = Vector3.Dot(vVector2, vVector1);

        if (t <= 0)

            return vA;



        if (t >= d)

            return vB;



        var vVector3 = vVector2 * t;



        var vClosestPoint = vA + vVector3;



        return vClosestPoint;
    }

    void DrawLine(int index)
    {
        Cords cord = cords[index];

        cord.cordPoints.Clear();

        // The first point uses the tongue start's local position, while the others are world
        // positions minus the line position.
        cord.cordPoints.Add(cord.tongueStart.localPosition);
        for (int i = 0; i < cord.hits.Count; i++)
        {
            cord.cordPoints.Add(ReturnCurrentPoint(index, i) - cord.line.transform.position);
        }
        cord.cordPoints.Add(cord.handleTransform.position - cord.line.transform.position);
        
        // The renderer's vertices are replaced each step and rebuilt from the fresh point list.
        cord.line.ClearVertices();
        cord.line.SetVertices(cord.cordPoints);
        cord.line.Rebuild(true);
    }
    void CalculateCordLength(int index)
    {
        Cords cord = cords[index];

        cord.cordLimitLength = 0;
        cord.cordLength = 0;

        for (int i = 0; i < cord.cordPoints.Count - 1; i++)
        {
            Vector3 thisPoint = cord.cordPoints[i];
            Vector3 nextPoint = cord.cordPoints[i + 1];

            if (i == 0)
            {
                // The first segment is measured from the line's local position rather than from
                // cordPoints[0].
                thisPoint = cord.line.transform.localPosition;
            }

            float distance = Vector2.Distance(thisPoint, nextPoint);


            // Every segment but the one to the handle counts toward the limit. For example,
            // segments 1, 0.5 and 0.8 with max 4 give cordLength 2.3 and cordLimitLength 4 - 1.5 =
            // 2.5.
            if (i < cord.cordPoints.Count - 2)
            {
                cord.cordLimitLength += distance;
            }
            cord.cordLength += distance;

        }

        cord.cordLimitLength = cord.maxCordLength - cord.cordLimitLength;
    }

    /// <summary>
    /// Returns the live transform at a path index: the tongue start below 0, the handle at
    /// hits.Count or beyond, a moving hit's transform, or null for a static bend.
    /// </summary>
    private Transform IsMovingObject(int cordIndex, int hitIndex)
    {
        Cords cord = cords[cordIndex];
        if (hitIndex < 0)
        {
            return cord.tongueStart;
        }
        else if (hitIndex >= cord.hits.Count)
        {
            return cord.handleTransform;
        }

        if (cord.hits[hitIndex].movingRaycast)
        {
            return cord.hits[hitIndex].movingRaycast;
        }
        else
        {
            return null;
        }
    }
    #region Handle Communication
    /// <summary>
    /// Matches either the handle or the cord's edge collider transform, and returns null when
    /// neither is found.
    /// </summary>
    public Cords GetTongue(Transform handleTransform)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handleTransform || cords[i].collider.transform == handleTransform)
            {
                return cords[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the live list itself, so changes by the caller affect this manager.
    /// </summary>
    public List<Cords> GetTongues()
    {
        return cords;
    }
    public void SetTouchID(Transform handle, int ID)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handle)
            {
                cords[i].activeTouchID = ID;
            }
        }
    }
    /// <summary>
    /// Returns the stored id only while that finger is still touching; otherwise it returns null,
    /// which MoveCord uses to skip steering.
    /// </summary>
    public int? GetTouchID(Transform handle)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handle)
            {
                for (int j = 0; j < Input.touchCount; j++)
                {
                    if (cords[i].activeTouchID == Input.touches[j].fingerId)
                    {
                        return cords[i].activeTouchID;
                    }
                }
            }
        }
        return null;
    }
    public void ResetCordLength(Transform handle)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handle)
            {
                cords[i].cordLength = 0;
            }
        }
    }
    /// <summary>
    /// Builds every chain of hits on the removed collider in all cords, then marks each member to
    /// slide off. The slide runs in CheckRemoveables, and CheckAngles drops the hits later.
    /// </summary>
    public void RemoveMovingPoints(CircleCollider2D removedCollider, bool forcePullBackTongue)
    {
        List<MovingChain> chains = new List<MovingChain>();

        for (int i = 0; i < cords.Count; i++)
        {
            MovingChain chain = new MovingChain();
            chain.cordIndex = i;

            for (int j = 0; j < cords[i].hits.Count; j++)
            {
                
                // A chain starts at the first hit on the removed collider not already sliding off.
                // Its first anchor is whatever precedes that hit.
                if (cords[i].hits[j].movingCollider == removedCollider && cords[i].hits[j].remove == false && chain.foundFirstPoint == false)
                {
                    chain.foundFirstPoint = true;
                    chain.firstIndex = j;
                    chain.firstPointTransform = IsMovingObject(i, j - 1);
                    if (!chain.firstPointTransform) chain.firstPoint = ReturnLastPoint(i, j, false);
                }

                // The first later hit on another collider ends the chain, and that hit becomes the
                // last anchor.
                if (!chain.foundLastPoint && cords[i].hits[j].movingCollider != removedCollider)
                {
                    if (chain.foundFirstPoint)
                    {
                        chain.foundLastPoint = true;
                        chain.lastIndex = j;
                        chain.lastPointTransform = IsMovingObject(i, j);
                        if (!chain.lastPointTransform) chain.lastPoint = ReturnCurrentPoint(i, j);

                        chains.Add(chain);
                        chain = new MovingChain();
                        chain.cordIndex = i;
                    }
                }
                else if (j == cords[i].hits.Count - 1 && chain.foundFirstPoint)
                {
                    chain.foundLastPoint = true;
                    chain.lastIndex = j + 1;
                    chain.lastPointTransform = IsMovingObject(i, j + 1);

                    if (!chain.lastPointTransform) chain.lastPoint = ReturnLastPoint(i, j, true);

                    chains.Add(chain);
                    chain = new MovingChain();
                    chain.cordIndex = i;
                }
                // With forcePullBackTongue, any chain on this cord scares it into retracting. Die
                // ignores the repeat calls for later j because deathType is no longer none.
                if (chains.Count != 0 && chains[chains.Count - 1].cordIndex == i && forcePullBackTongue)
                {
                    Die(cords[i].handleTransform, DeathType.scared);
                }

            }
        }
        for (int i = 0; i < chains.Count; i++)
        {
            int firstIndex = chains[i].firstIndex;
            int lastIndex = chains[i].lastIndex;
            int cordIndex = chains[i].cordIndex;
            Transform fpt = chains[i].firstPointTransform;
            Transform lpt = chains[i].lastPointTransform;
            Vector3 fp = chains[i].firstPoint;
            Vector3 lp = chains[i].lastPoint;
            
            for (int j = firstIndex; j < lastIndex; j++)
            {
                if(j < cords[cordIndex].hits.Count) {
                    
                    // Spreads members from 0 to 1 across the chain. For example, firstIndex 2 and
                    // lastIndex 5 give 0, 0.5 and 1, and a single member gets 0.
                    float perc = (j - firstIndex) / Mathf.Max(lastIndex - firstIndex - 1f, 1f);
                    cords[cordIndex].hits[j].remove = true;
                    cords[cordIndex].hits[j].removeLerp = removeMovingPos.Evaluate(perc);
                    cords[cordIndex].hits[j].removeSpeed = removeMovingSpeed.Evaluate(perc);
                    if (fpt) cords[cordIndex].hits[j].removeFirstTransform = fpt;
                    else cords[cordIndex].hits[j].removeFirstPoint = fp;

                    if (lpt) cords[cordIndex].hits[j].removeLastTransform = lpt;
                    else cords[cordIndex].hits[j].removeLastPoint = lp;
                }
            }

        }
    }
    public void SetState(CordState state, Transform cordTransform)
    {
        int index = 0;

        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == cordTransform)
            {
                index = i;
            }
        }
        // All cord states are configured here. The collider size, trigger flag, kinematic flag and
        // gravity differ per state.
        Cords cord = cords[index];
        if (state == CordState.update)
        {
            cord.handleCollider.enabled = true;
            cord.handleCollider.radius = 0.1f;
            cord.handleCollider.isTrigger = false;
            cord.handleRigidBody.isKinematic = false;
            cord.handleRigidBody.gravityScale = 0;

            MasterAudio.PlaySound(pullSound);

            cord.character.AnimationEvent("RESETINTERACTIONS");
            cord.character.AnimationEvent("PULLSTARTED");
        }
        else if (state == CordState.pullBack || state == CordState.moveToEnd)
        {
            cord.handleCollider.radius = 0.03f;
            cord.handleCollider.enabled = true;
            cord.handleRigidBody.isKinematic = true;
            cord.handleCollider.isTrigger = true;
            // Records the length at release, which PullBack later reads.
            cord.cordLengthOnRelease = cord.cordLength;

            if (state == CordState.pullBack)
            {
                cord.character.AnimationEvent("PULLBACKTONGUE");
            }
        }
        else if (state == CordState.gameOver)
        {
            cord.character.AnimationEvent("PULLBACKTONGUE");

            cord.handleCollider.enabled = true;
            cord.handleCollider.radius = 0.03f;
            cord.handleCollider.isTrigger = true;
            cord.handleRigidBody.isKinematic = true;

            MasterAudio.PlaySound(pullSound);

            
            // The UI stays blocked until PullBack finishes the win retraction and unblocks it.
            UIManager.Instance.BlockAll();
        }
        else if (state == CordState.waiting)
        {
            // Clearing deathType lets Die affect this cord again.
            cord.deathType = DeathType.none;

            cord.handleJoint.enabled = true;
            cord.handleJoint.dampingRatio = 1;
            cord.handleJoint.frequency = 1f;
            cord.handleJoint.distance = 0.3f;
            cord.handleTransform.gameObject.layer = 15;
            cord.handleCollider.enabled = true;
            // The large radius in waiting and stuck sets the area the handle collider covers;
            // states with a moving handle use 0.1 or 0.03 instead.
            cord.handleCollider.radius = 1.2f;
            cord.handleRigidBody.isKinematic = false;
            cord.handleRigidBody.velocity = Vector2.zero;
            cord.handleRigidBody.gravityScale = 1.4f;

        }
        else if (state == CordState.stuck)
        {
            cord.handleJoint.enabled = false;
            cord.handleTransform.gameObject.layer = 15;
            cord.handleCollider.enabled = true;
            cord.handleCollider.radius = 1.2f;
            cord.handleRigidBody.isKinematic = true;

            cord.character.AnimationEvent("TONGUERESET");
        }
        else if (state == CordState.disabled)
        {
            cord.handleCollider.enabled = false;
            cord.handleRigidBody.isKinematic = true;
        }
        else if(state == CordState.died)
        {
            cord.handleCollider.enabled = false;
            cord.handleRigidBody.isKinematic = false;
        }

        // The tongue pull bus keeps playing only in states where PullBack or MoveCord keeps
        // updating its volume and pitch.
        if (state != CordState.update && state != CordState.pullBack && state != CordState.gameOver)
        {
            MasterAudio.StopBus(tonguePullBuss);
        }

        // The spring joint and layer 15 are kept only for waiting and stuck; every other state
        // disables the joint and moves the handle to layer 8.
        if (state != CordState.waiting && state != CordState.stuck)
        {
            cord.handleJoint.enabled = false;
            cord.handleTransform.gameObject.layer = 8;
        }
        cord.cordState = state;
    }
    /// <summary>
    /// Returns the first bend, which is nearest the tongue start, or the handle when no bends
    /// exist; unknown handles give Vector3.zero.
    /// </summary>
    public Vector3 ReturnTongueEnd(Transform handle)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (handle == cords[i].handleTransform)
            {
                if (cords[i].hits.Count != 0)
                {
                    if (cords[i].hits[0].movingRaycast)
                    {
                        return cords[i].hits[0].movingRaycast.position;
                    }
                    else
                    {
                        return cords[i].hits[0].raycastPosition;
                    }
                }
                else
                {
                    return cords[i].handleTransform.position;
                }
            }
        }
        Debug.Log("CordManager: Something went wrong in ReturnTongueEnd");
        return Vector3.zero;
    }
    /// <summary>
    /// Move cord to target X collider
    /// </summary>
    public void MoveToEnd(Transform goalObject, CircleCollider2D goalCollider, Transform cordTransform)
    {
        int index = 0;

        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == cordTransform)
            {
                index = i;
            }
        }
        Cords cord = cords[index];
        // The goal fields are set right after the state; Update first reads them on the next
        // frame.
        SetState(CordState.moveToEnd, cord.handleTransform);
        

        cord.goalTarget = goalObject;
        cord.goalTargetCollider = goalCollider;
    }
    /// <summary>
    /// Force the cord to follow a transform
    /// </summary>
    public void StickToGum(Rigidbody2D followPoint, Transform cordTransform, Vector3 position)
    {
        int index = 0;
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == cordTransform)
            {
                index = i;
            }
        }
        Cords cord = cords[index];
        // Stuck reads this rigidbody every physics step, so it must be set before the cord enters
        // the stuck state.
        cord.followPoint = followPoint;
        SetState(CordState.stuck, cordTransform);

    }
    public Vector3 ReturnGumPullPoint(Transform handleTransform)
    {
        int index = 0;
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handleTransform)
            {
                index = i;
            }
        }
        // Same result as ReturnLastPoint: the anchor nearest the handle, or the tongue start.
        Cords cord = cords[index]; 

        int hitCount = cord.hits.Count;
        if (hitCount > 0)
        {
            if (cord.hits[hitCount - 1].movingRaycast != null)
            {
                return cord.hits[hitCount - 1].movingRaycast.position;
            }
            else
            {
                return cord.hits[hitCount - 1].raycastPosition;
            }
        }
        else
        {
            return cord.tongueStart.position;
        }
    }
    /// <summary>
    /// Gets the state
    /// </summary>
    public CordState GetState(Transform handleTransform)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handleTransform || cords[i].collider.transform == handleTransform)
            {
                return cords[i].cordState;
            }
        }
        // An unknown transform is treated as disabled.
        Debug.Log("SetState failed with chord: " + handleTransform.name);
        return CordState.disabled;
    }
    /// <summary>
    /// Returns whether any cord is active in the manager.
    /// </summary>
    public bool IsAnyCordActive()
    {
        // True only when a cord is being dragged; retracting or moving cords don't count.
        for (int i = 0; i < cords.Count; i++)
        {
            if (cords[i].cordState == CordState.update)
            {
                return true;
            }
        }
        
        return false;
    }
    #endregion
    public void Enable()
    {
        for (int i = 0; i < cords.Count; i++)
        {
            SetState(CordState.waiting, cords[i].handleTransform);
        }
    }
    #region Game Events
    void OnGameEvent(GameplayState state)
    {
        // A destroyed MonoBehaviour compares equal to null, so events that arrive after
        // destruction are ignored.
        if (this == null)
        {
            return;
        }
        if (state == GameplayState.restart || state == GameplayState.died)
        {
            Restart();

        }
        else if (state == GameplayState.waiting)
        {
            Enable();
        }
    }
    #endregion
    public enum DeathType { spiked = 0, zapped = 1, scared = 2, none = 3}
     /// <summary>
     /// Applies to each cord whose edge collider or handle matches, but only the first death
     /// counts, because deathType must still be none. Disabled and won cords are skipped.
     /// </summary>
     public void Die(Transform colliderTransform, DeathType deathType)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            Cords cord = cords[i];

            CordState state = GetState(cord.handleTransform);
            if (state == CordState.disabled || state == CordState.gameOver)
            {
                continue;
            }

            if (cord.deathType == DeathType.none)
            {
                if (colliderTransform == cord.collider.transform || colliderTransform == cord.handleCollider.transform)
                {
                    if (deathType == DeathType.spiked)
                    {
                        MasterAudio.PlaySound(spikedSound);
                        cord.deathType = DeathType.spiked;
                        SetState(CordState.pullBack, cord.handleTransform);

                        cord.character.AnimationEvent("SPIKED");
                        // Only spiked deaths add to the level restart count.
                        GameManager.Instance.currentLevelRestarts++;
                    }
                    else if (deathType == DeathType.zapped)
                    {
                        cord.deathType = DeathType.zapped;
                        MasterAudio.PlaySound(zappedSound);
                        SetState(CordState.disabled, cord.handleTransform);

                        cord.character.AnimationEvent("ZAPPED");
                    }
                    else if(deathType == DeathType.scared)
                    {
                        cord.deathType = DeathType.scared;
                        MasterAudio.PlaySound(spikedSound);
                        SetState(CordState.pullBack, cord.handleTransform);

                        cord.character.AnimationEvent("SPIKED");
                    }
                }
            }
        
        }
    }

    public float GetTongueLength(Transform handleTransform)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (handleTransform == cords[i].handleTransform)
            {
                return cords[i].cordLength;
            }
        }
        // Unknown handles give 0, which the callers cannot tell apart from an empty cord.
        Debug.Log("GetTongueLength: Something went wrong, correct transform sent?");
        return 0;
    }
    public float GetTongueLengthleft(Transform handleTransform)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (handleTransform == cords[i].handleTransform)
            {
                return (cords[i].maxCordLength - cords[i].cordLength);
            }
        }
        Debug.Log("GetTongueLengthleft: Something went wrong, correct transform sent?");
        return 0;
    }
    public float GetTongueMaxLength(Transform handleTransform)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (handleTransform == cords[i].handleTransform)
            {
                return cords[i].maxCordLength;
            }
        }
        Debug.Log("GetTongueMaxLength: Something went wrong, correct transform sent?");
        return 0;
    }
    public void ResetHandlePosition(Character character)
    {
        // The timer starts on every call, even when no cord belongs to the character.
        gameplayManager.StartTimer();

        for(int i = 0; i < cords.Count; i++)
        {
            if(character == cords[i].character)
            {
                // Drops the handle 0.3 below the tongue start with a small downward speed, so it
                // hangs under the mouth.
                cords[i].handleTransform.position = cords[i].tongueStart.position + new Vector3(0, -0.3f, 0);
                cords[i].handleRigidBody.velocity = new Vector2(0, -0.5f);
                cords[i].handleRigidBody.angularVelocity = 0;
            }
        }

    }
    public Vector3 GetTongueStartPosition(int cordIndex)
    {
        if (cordIndex < cords.Count)
        {
            // Returned as an offset from the line position, matching the coordinates used in
            // cordPoints.
            return cords[cordIndex].tongueStart.position - cords[cordIndex].line.transform.position;
        }
        Debug.Log("GetTongueStartPosition: CordIndex not found");
        return Vector3.zero;
    }
    /// <summary>
    /// Gets the current position of the handle through the collider
    /// </summary>
    /// <param name="colliderTransform"></param>
    /// <returns></returns>
    public Vector3 GetHandlePosition(Transform colliderTransform)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (colliderTransform == cords[i].collider.transform || colliderTransform == cords[i].handleTransform)
            {
                return cords[i].handleTransform.position;
            }
        }
        Debug.Log("GetHandlePosition: CordIndex not found");

        return Vector3.zero;
    }
    public Transform GetHandleTransform(int index)
    {
        if (index < cords.Count)
        {
            return cords[index].handleTransform;
        }
        Debug.Log("GetHandleTransform: CordIndex not found");
        return null;
    }
    public int GetHandleId(Transform handle)
    {
        for(int i = 0; i < cords.Count; i++)
        {
            if (cords[i].handleTransform == handle || cords[i].collider.transform == handle)
            {
                return i;
            }
        }
        // A miss returns 0, which is also the first cord's index.
        Debug.Log("GetHandleId: Handle not found");
        return 0;
    }
    
    public Vector2 GetHandleVelocity(Transform handle)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (handle == cords[i].handleTransform)
            {
                return cords[i].handleRigidBody.velocity;
            }
        }
        return Vector2.zero;
    }
    public DeathType GetHandleDeathState(Transform handle)
    {
        for (int i = 0; i < cords.Count; i++)
        {
            if (handle == cords[i].handleTransform)
            {
                return cords[i].deathType;
            }
        }
        return DeathType.none;
    }
    
    /// <summary>
    /// Restarts all the chords.
    /// </summary>
    public void Restart()
    {
        for (int i = 0; i < cords.Count; i++)
        {
            // Disabling first stops the handle. The clears and the resets of hits and positions
            // then remove all bends.
            SetState(CordState.disabled, cords[i].handleTransform);
            cords[i].handleCollider.enabled = false;
            cords[i].handleCollider.isTrigger = false;
            cords[i].cordLength = 0;
            cords[i].handleTransform.position = cords[i].handleStartPosition;
            cords[i].cordPoints.Clear();
            cords[i].tongueStart.position = cords[i].tongueStartDefault;
            cords[i].hits.Clear();
            // With cordPoints just cleared this returns early. DrawLine then rebuilds a two-point
            // path, and the next FixedUpdate copies it into the collider.
            UpdateCollider(i);
            DrawLine(i);
        }

    }
}
