/*
 * Drives a beam between two endpoints that kills any Cord-tagged collider it touches. Enabling the
 * component starts a warning countdown of 1 s, or 0.1 s with skipWarning, that FixedUpdate runs
 * down; the light beams are raised in its last 0.2 s, and the collider, line, sparks and dots turn
 * on when it ends. LateUpdate keeps line, collider width and texture tiling matched to the
 * endpoints. A restart or death event resets the beam and disables the component, so the next
 * enable runs the countdown again.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Also runs in the editor, so the line follows the endpoints there.
/// </summary>
[ExecuteInEditMode]
public class ZapperLine : MonoBehaviour {
    [Serializable]
    public class Point {
        public Transform point;
        public Animator lightBeam;
        public GameObject onDots;
        public GameObject offDots;

        public Animation warningAnimation;
        public ParticleSystem sparkParticle;
        /// <summary>
        /// Copied from sparkParticle by SetupLine; toggling this module switches emission on that
        /// particle system.
        /// </summary>
        [HideInInspector]
        public ParticleSystem.EmissionModule spartParticleEmission;
    }

    public bool skipWarning;
    public Point point1;
    public Point point2;
    public bool turnOffAudio;

    private BoxCollider2D lineCollider;
    private LineRenderer lineRenderer;
    private Material lineMaterial;
    /// <summary>
    /// Seconds left before firing; at 0 nothing happens until OnEnable or Restart sets it again.
    /// </summary>
    private float warningDelay;
    private CordManager cordManager;
    /// <summary>
    /// Lets OnEnable, which runs before Start, and OnDisable know the components are fetched.
    /// </summary>
    private bool setup;

    public string audioName = "sfx_laser_loop";

    private string mainUvScale = "_MainUVScale";

    void OnEnable() {
        if (!this.setup) {
            SetupLine();
        }

        // Start warning animation
        if (this.skipWarning) {
            this.warningDelay = 0.1f;
        }
        else {
            this.warningDelay = 1f;
            this.point1.warningAnimation.Play();
            this.point2.warningAnimation.Play();
        }
    }

    void Start() {
        SetupLine();
    }

    /// <summary>
    /// Keeps the object centred between the endpoints, right axis from point1 toward point2, so the
    /// box collider sized in LateUpdate lies along the beam.
    /// </summary>
    void FixedUpdate() {
        // Point yourself towards point1
        transform.position = (this.point1.point.transform.position + this.point2.point.transform.position) * 0.5f;
        transform.right = -(this.point1.point.position - transform.position).normalized;

        // Count down to turn on
        if (this.warningDelay > 0) {
            // In FixedUpdate deltaTime is the fixed step, so 1 s at 0.02 s fires after about 50
            // steps; the zapper turns on only on the step that takes the delay below 0.
            this.warningDelay -= Time.deltaTime;
        }
        else if (this.warningDelay < 0) {
            this.warningDelay = 0;

            // Start zapping
            TurnOnZapper();
        }

        // Turn on dots before warning ends
        if (this.warningDelay < 0.2f && this.warningDelay > 0 && !this.point1.lightBeam.GetBool("active")) {
            // The animator flag check sets the beams once rather than on every step of the last
            // 0.2 s.
            this.point1.lightBeam.SetBool("active", true);
            this.point2.lightBeam.SetBool("active", true);
        }
    }

    /// <summary>
    /// Line ends sit 0.1 lower on z than the points.
    /// </summary>
    void LateUpdate() {
        // Adjust LineRenderer
        this.lineRenderer.SetPosition(0, this.point1.point.position + new Vector3(0, 0, -0.1f));
        this.lineRenderer.SetPosition(1, this.point2.point.position + new Vector3(0, 0, -0.1f));

        // Adjust Tilable Tex
        float length = Vector3.Distance(this.point1.point.position, this.point2.point.position);
        // Texture scale is a tenth of the length, e.g. 5 units give 0.5; sharedMaterial is the
        // material asset, so every renderer using it gets this value.
        this.lineCollider.size = new Vector2(length, this.lineCollider.size.y);
        this.lineMaterial.SetFloat(this.mainUvScale, length * 0.1f);
    }

    void OnDisable() {
        if (this.setup) {
            TurnOffZapper();
        }
    }

    /// <summary>
    /// Looked up here because SetupLine finds the manager only if _CordManager exists.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Cord")) {
            if (!this.cordManager)
                this.cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();

            cordManager.Die(col.transform, CordManager.DeathType.zapped);
        }
    }

    void TurnOffZapper() {
        this.lineCollider.enabled = false;
        this.point1.spartParticleEmission.enabled = false;
        this.point2.spartParticleEmission.enabled = false;
        this.lineRenderer.enabled = false;
        this.point1.onDots.SetActive(false);
        this.point2.onDots.SetActive(false);
        this.point1.offDots.SetActive(false);
        this.point2.offDots.SetActive(false);
        // Only point1's animator state is checked before both are set.
        if (this.point1.lightBeam.isActiveAndEnabled) {
            this.point1.lightBeam.SetBool("active", false);
            this.point2.lightBeam.SetBool("active", false);
        }
        this.point1.warningAnimation.Stop();
        this.point2.warningAnimation.Stop();

        // Stop Audio
        if (this.turnOffAudio) {
            // Here audio stops only with turnOffAudio; Restart and the reachedPopcorn event stop
            // it regardless.
            MasterAudio.StopAllOfSound(this.audioName);
        }
    }

    void TurnOnZapper() {
        this.lineCollider.enabled = true;
        this.point1.sparkParticle.Play();
        this.point2.sparkParticle.Play();
        this.point1.spartParticleEmission.enabled = true;
        this.point2.spartParticleEmission.enabled = true;
        this.lineRenderer.enabled = true;
        this.point1.onDots.SetActive(true);
        this.point2.onDots.SetActive(true);
        this.point1.offDots.SetActive(false);
        this.point2.offDots.SetActive(false);
        this.point1.warningAnimation.Stop();
        this.point2.warningAnimation.Stop();
    }

    private void SetupLine() {
        if (GameObject.Find("_CordManager"))
            this.cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        // Init components
        this.lineRenderer = GetComponent<LineRenderer>();
        this.lineCollider = GetComponent<BoxCollider2D>();
        this.lineMaterial = this.lineRenderer.sharedMaterial;
        this.setup = true;

        // Init particles
        this.point1.spartParticleEmission = this.point1.sparkParticle.emission;
        this.point2.spartParticleEmission = this.point2.sparkParticle.emission;
    }

    void OnGameEvent(GameplayState state) {
        // Destroyed?
        if (this == null)
            return;

        // Reaching the popcorn only silences the loop and leaves the beam on.
        if (state == GameplayState.restart || state == GameplayState.died) {
            Restart();
        }
        else if (state == GameplayState.reachedPopcorn) {
            MasterAudio.StopAllOfSound(this.audioName);
        }
    }

    /// <summary>
    /// Adds returning the animators to Waiting and reloading the delay, then disables the
    /// component, which runs TurnOffZapper again through OnDisable.
    /// </summary>
    void Restart() {
        // Turn off audio instantly
        MasterAudio.StopAllOfSound(this.audioName);

        // Turn off components
        this.lineCollider.enabled = false;
        this.point1.spartParticleEmission.enabled = false;
        this.point2.spartParticleEmission.enabled = false;
        this.lineRenderer.enabled = false;
        this.point1.onDots.SetActive(false);
        this.point2.onDots.SetActive(false);
        this.point1.offDots.SetActive(false);
        this.point2.offDots.SetActive(false);
        this.point1.lightBeam.SetBool("active", false);
        this.point2.lightBeam.SetBool("active", false);
        this.point1.lightBeam.Play("Waiting");
        this.point2.lightBeam.Play("Waiting");

        // Reset start warning
        if (this.skipWarning) {
            this.warningDelay = 0.1f;
        }
        else {
            this.warningDelay = 1f;
        }

        this.enabled = false;
    }
}
