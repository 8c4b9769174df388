/*
 * Turns a draggable wheel into a rope-length control: each listed target body is tied to the wheel
 * by a cloned rope, and the rope's spring joints get shorter as totalRotation rises. Start clones
 * the rope template for every target and sets the first turn from startLength. The mouse handlers
 * rotate the wheel and add its signed turn to totalRotation, and BuildRope redraws each rope every
 * frame and applies that turn to the joint distances. Dragging is ignored while CordManager
 * reports an active cord, and a gameplay restart event returns the wheel, targets and ropes to
 * their start state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Wheel : MonoBehaviour {
    /// <summary>
    /// Only targetRigidbody is set in the inspector; Start fills in the start position, the cloned
    /// rope renderer, its three control transforms and its spring joints.
    /// </summary>
    [Serializable]
    public class RopeTarget {
        public Rigidbody2D targetRigidbody;
        [HideInInspector]
        public Vector3 targetStartPos;
        [HideInInspector]
        public Transform ropeStart;
        [HideInInspector]
        public Transform ropeMiddle;
        [HideInInspector]
        public Transform ropeEnd;
        [HideInInspector]
        public RoundedCurveRenderer ropeRenderer;
        [HideInInspector]
        public SpringJoint2D[] springJoints;
    }

    public RoundedCurveRenderer ropeTemplate;
    public LayerMask inputLayerMask;
    public Transform wheelRotation;
    public List<RopeTarget> ropeTargets;
    /// <summary>
    /// Running signed turn in degrees, not wrapped to 0–360; it can pass ±360 during a drag until
    /// OnMouseUp clamps it.
    /// </summary>
    public float totalRotation;

    [Range(0, 4)]
    public float maxLength = 1f;

    [Range(0, 1)]
    public float startLength = 1f;

    private float angleOffset;
    /// <summary>
    /// Alpha 0 at -360 gives the longest rope (maxLength) and alpha 1 at 360 the shortest (0.4).
    /// </summary>
    private Vector2 clampRotation = new Vector2(-360, 360);
    private bool usedOnce;
    /// <summary>
    /// Wheel's right axis at the last counted step; CalclulateRotationLength measures each drag
    /// step against it.
    /// </summary>
    private Vector3 lastForward;
    /// <summary>
    /// Scratch list, cleared and refilled with three vertices for each rope every frame.
    /// </summary>
    private List<Vector3> ropePoints = new List<Vector3>();
    private bool snapToPoint;
    /// <summary>
    /// Alpha in 0–1 set by SetSnapPoint; this class never clears snapToPoint, so snapping stays on
    /// once set.
    /// </summary>
    private float snapPoint;

    private CordManager cordManager;
    private GameplayManager gameplayManager;

    private void Start() {
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        // Set CordManager
        this.cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
        GameObject gmObj = GameObject.Find("_GameplayManager");
        if (gmObj)
            this.gameplayManager = gmObj.GetComponent<GameplayManager>();

        // Instatiate ropes
        for (int i = 0; i < this.ropeTargets.Count; i++) {
            RoundedCurveRenderer rope = Instantiate(this.ropeTemplate);
            rope.transform.parent = transform;
            this.ropeTargets[i].ropeRenderer = rope;
            // The template must hold SpringJoint2D children and children named StartCap,
            // MiddlePoint and EndCap, which the Find calls below look up.
            this.ropeTargets[i].springJoints = this.ropeTargets[i].ropeRenderer.transform.GetComponentsInChildren<SpringJoint2D>();
            // Connect only the end of the rope
            for (int j = 0; j < this.ropeTargets[i].springJoints.Length; j++) {
                // Joint 0 keeps whatever connectedBody the template gave it; every later joint is
                // tied to the target.
                if (j > 0)
                    this.ropeTargets[i].springJoints[j].connectedBody = this.ropeTargets[i].targetRigidbody;
            }
            this.ropeTargets[i].ropeStart = rope.transform.Find("StartCap");
            this.ropeTargets[i].ropeMiddle = rope.transform.Find("MiddlePoint");
            this.ropeTargets[i].ropeEnd = rope.transform.Find("EndCap");
            // The target's load position is kept for Restart, and the rope starts straight, its
            // middle halfway between wheel and target.
            this.ropeTargets[i].targetStartPos = this.ropeTargets[i].targetRigidbody.position;
            this.ropeTargets[i].ropeStart.position = transform.position;
            this.ropeTargets[i].ropeMiddle.position = (transform.position + this.ropeTargets[i].targetStartPos) * 0.5f;
            this.ropeTargets[i].ropeEnd.position = this.ropeTargets[i].targetStartPos;
        }

        // Apply max rotation
        float clampedLength = Mathf.Lerp(this.maxLength, 0.4f, this.startLength);
        // With maxLength 1 and startLength 0.25 the Lerp gives 0.85, this maps it to 0.75, and
        // totalRotation becomes 180; startLength 1 gives -360 and 0 gives 360. If maxLength is
        // 0.4, InverseLerp returns 0.
        clampedLength = Mathf.InverseLerp(0.4f, this.maxLength, clampedLength);
        this.totalRotation = Mathf.Lerp(this.clampRotation.x, this.clampRotation.y, clampedLength);
        this.wheelRotation.eulerAngles = new Vector3(0, 0, this.totalRotation);

        // Init values
        this.lastForward = this.wheelRotation.right;

        // Destroy origional rope renderer
        Destroy(this.ropeTemplate.gameObject);
    }

    private void Update() {
        BuildRope();
    }

    public void SetSnapPoint(float point) {
        this.snapToPoint = true;
        this.snapPoint = point;
    }

    /// <summary>
    /// Maps -360 to 0, 0 to 0.5 and 360 to 1, clamped to that range.
    /// </summary>
    public float GetCurrentAlpha() {
        return Mathf.InverseLerp(clampRotation.x, clampRotation.y, this.totalRotation);
    }

    /// <summary>
    /// The rope end follows the target body, and the three points become offsets from the
    /// renderer's position, flattened to z 0. Start and middle keep whatever position their
    /// transforms have.
    /// </summary>
    void BuildRope() {
        for (int i = 0; i < this.ropeTargets.Count; i++) {
            this.ropeTargets[i].ropeEnd.position = this.ropeTargets[i].targetRigidbody.position;

            Vector3 start = this.ropeTargets[i].ropeStart.position - this.ropeTargets[i].ropeRenderer.transform.position;
            Vector3 middle = this.ropeTargets[i].ropeMiddle.position - this.ropeTargets[i].ropeRenderer.transform.position;
            Vector3 end = this.ropeTargets[i].ropeEnd.position - this.ropeTargets[i].ropeRenderer.transform.position;
            start.z = 0;
            middle.z = 0;
            end.z = 0;
            this.ropePoints.Clear();
            this.ropePoints.Add(start);
            this.ropePoints.Add(middle);
            this.ropePoints.Add(end);
            this.ropeTargets[i].ropeRenderer.ClearVertices();
            this.ropeTargets[i].ropeRenderer.SetVertices(ropePoints);
            this.ropeTargets[i].ropeRenderer.Rebuild();

            // Adjust length of joint
            float lengthAlpha = Mathf.InverseLerp(this.clampRotation.x, this.clampRotation.y, this.totalRotation);
            // Every joint on every rope gets the same length: totalRotation 180 gives alpha 0.75
            // and, with maxLength 1, a distance of 0.55. InverseLerp clamps, so turns beyond ±360
            // stop changing it.
            lengthAlpha = Mathf.Lerp(this.maxLength, 0.4f, lengthAlpha);
            for (int j = 0; j < this.ropeTargets[i].springJoints.Length; j++) {
                this.ropeTargets[i].springJoints[j].distance = lengthAlpha;
            }
        }
    }

    private void OnMouseDown() {
        if (!this.cordManager.IsAnyCordActive()) {
            // Stores the gap in degrees between the wheel's right axis and the pointer, seen from
            // the wheel's screen position, so a drag keeps that gap; axis at 90° and pointer at
            // 30° give 60.
            Vector3 direction = Input.mousePosition - Camera.main.WorldToScreenPoint(this.wheelRotation.position);
            this.angleOffset = Mathf.Atan2(this.wheelRotation.right.y, this.wheelRotation.right.x) - Mathf.Atan2(direction.y, direction.x);
            this.angleOffset *= Mathf.Rad2Deg;
        }
    }

    private void OnMouseDrag() {
        if (!this.cordManager.IsAnyCordActive()) {
            // Remember if sfx is muffled
            float lastAlpha = Mathf.InverseLerp(this.clampRotation.x, this.clampRotation.y, this.totalRotation);

            Vector3 direction = Input.mousePosition - Camera.main.WorldToScreenPoint(this.wheelRotation.position);
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            Vector3 prevRotation = this.wheelRotation.eulerAngles;
            // Unity wraps this angle, so the running total comes from CalclulateRotationLength
            // rather than from the euler angle.
            this.wheelRotation.eulerAngles = new Vector3(0, 0, angle + this.angleOffset);
            CalclulateRotationLength();

            // Clamp rotation
            float currentAlpha = Mathf.InverseLerp(this.clampRotation.x, this.clampRotation.y, this.totalRotation);
            // ±0.1 alpha is ±72° of totalRotation; inside that window the total is pinned to the
            // snap value and the visual turn undone, e.g. snapPoint 0.5 sets totalRotation to 0.
            // Otherwise a squeak plays when alpha crosses 0.5, i.e. when totalRotation crosses 0.
            if (this.snapToPoint && currentAlpha <= this.snapPoint + 0.1f && currentAlpha >= this.snapPoint - 0.1f) {
                this.totalRotation = Mathf.Lerp(this.clampRotation.x, this.clampRotation.y, this.snapPoint);
                this.wheelRotation.eulerAngles = prevRotation;
            }
            else {
                // Play sound
                if (lastAlpha < 0.5f && currentAlpha > 0.5f)
                    MasterAudio.PlaySound("sfx_wheel_squeak");
                else if (lastAlpha > 0.5f && currentAlpha < 0.5f)
                    MasterAudio.PlaySound("sfx_wheel_squeak");

                // Clamp rotation
                bool clampLeft = this.totalRotation < this.clampRotation.x && this.totalRotation < 0;
                // Past ±360 only the visual turn is undone; totalRotation keeps the overshoot
                // until OnMouseUp.
                bool clampRight = this.totalRotation > this.clampRotation.y && this.totalRotation > 0;
                if (clampLeft || clampRight) {
                    this.wheelRotation.eulerAngles = prevRotation;
                }

                // Let gameplay manager know that the wheel was used
                if (!usedOnce) {
                    // Fires on the first unsnapped drag frame after Start or Restart;
                    // GameplayManager is found only if _GameplayManager exists.
                    usedOnce = true;
                    if (this.gameplayManager)
                        this.gameplayManager.UsedWheel();
                }
            }
        }
    }

    private void OnMouseUp() {
        // On release, overshoot from the drag is pulled back into -360..360.
        if (!this.cordManager.IsAnyCordActive()) {
            // Clamp rotation
            if (this.totalRotation < this.clampRotation.x) {
                this.totalRotation = this.clampRotation.x;
            }
            else if (this.totalRotation > this.clampRotation.y) {
                this.totalRotation = this.clampRotation.y;
            }

            // Reset for next time
            this.lastForward = this.wheelRotation.right;
        }
    }

    /// <summary>
    /// Vector3.Angle gives 0–180°, and the cross product's z sets the sign: right turning from
    /// (1,0) to (0,1) adds -90. Steps of 0.01° or less leave lastForward unchanged, so slow drags
    /// add up over frames. One step over 180° counts the short way.
    /// </summary>
    void CalclulateRotationLength() {
        Vector3 currentForward = this.wheelRotation.right;
        float degrees = Vector3.Angle(currentForward, this.lastForward);
        if (degrees > 0.01f) {
            if (Vector3.Cross(currentForward, this.lastForward).z < 0)
                degrees = -degrees;
            this.totalRotation += degrees;
            this.lastForward = currentForward;
        }
    }

    /// <summary>
    /// Unity's overloaded equality reports a destroyed component as null, so events reaching a
    /// destroyed wheel are ignored.
    /// </summary>
    void OnGameEvent(GameplayState state) {
        // Destroyed?
        if (this == null)
            return;

        if (state == GameplayState.restart) {
            Restart();
        }
    }

    /// <summary>
    /// Repeats Start's rotation setup and also clears the grab offset and used flag. It moves each
    /// target body back, straightens each rope, then builds the ropes at once.
    /// </summary>
    void Restart() {
        // Apply max rotation
        float clampedLength = Mathf.Lerp(this.maxLength, 0.4f, this.startLength);
        clampedLength = Mathf.InverseLerp(0.4f, this.maxLength, clampedLength);
        this.totalRotation = Mathf.Lerp(this.clampRotation.x, this.clampRotation.y, clampedLength);
        this.wheelRotation.eulerAngles = new Vector3(0, 0, this.totalRotation);

        // Init values
        this.lastForward = this.wheelRotation.right;
        this.angleOffset = 0;
        this.usedOnce = false;

        // Adjust ropes
        for (int i = 0; i < this.ropeTargets.Count; i++) {
            // Reset targets
            this.ropeTargets[i].targetRigidbody.position = this.ropeTargets[i].targetStartPos;

            // Init rope transforms
            this.ropeTargets[i].ropeStart.position = transform.position;
            this.ropeTargets[i].ropeMiddle.position = (transform.position + this.ropeTargets[i].targetStartPos) * 0.5f;
            this.ropeTargets[i].ropeEnd.position = this.ropeTargets[i].targetStartPos;
        }
        BuildRope();
    }
}
