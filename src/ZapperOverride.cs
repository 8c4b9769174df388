/*
 * Switches a zapper by enabling or disabling both the ZapperLine on the child named Line and this
 * object's Animation; disabling the line switches it off, and enabling it restarts its warning.
 */
using UnityEngine;

public class ZapperOverride : MonoBehaviour {
    private ZapperLine zapper;
    private Animation zapperAnimation;

    void Awake() {
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        this.zapper = transform.Find("Line").GetComponent<ZapperLine>();
        this.zapperAnimation = GetComponent<Animation>();
    }

    /// <summary>
    /// Activate turns the zapper off and Deactivate turns it on; Toggle flips both by the line's
    /// enabled flag.
    /// </summary>
    void Activate() {
        this.zapper.enabled = false;
        this.zapperAnimation.enabled = false;
    }

    void Deactivate() {
        this.zapper.enabled = true;
        this.zapperAnimation.enabled = true;
    }

    void Toggle() {
        if (this.zapper.enabled) {
            this.zapper.enabled = false;
            this.zapperAnimation.enabled = false;
        }
        else {
            this.zapper.enabled = true;
            this.zapperAnimation.enabled = true;
        }
    }

    void OnGameEvent(GameplayState state) {
        // Destroyed?
        if (this == null)
            return;

        // Only the animation comes back here; ZapperLine disables itself on these events.
        if (state == GameplayState.restart || state == GameplayState.died) {
            this.zapperAnimation.enabled = true;
        }
    }
}
