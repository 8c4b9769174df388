/*
 * Drives a spike or saw's animator between two states when sent Activate, Deactivate or Toggle,
 * and plays the matching sound only when a bool really changes. It resets on a restart or death
 * event and spawns a pooled hit effect when spiked. The removeable flag picks which animator bool
 * is driven: 'removed' for removeable pieces and 'active' otherwise.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SpikeSaw : MonoBehaviour {
	public bool removeable;

	Animator animator;
	string spikeOut = "sfx_spike_out";
	string spikeIn = "sfx_spike_in";
	bool spiked;

	void Start () {
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

		animator = GetComponent<Animator>();
		spiked = false;
	}

	float delay = 0.5f;
	/// <summary>
	/// This is a cooldown for the hit effect. Once spiked is set, delay counts down 0.5 seconds,
	/// then spiked clears so Spiked can fire again; for example, two hits 0.2 seconds apart spawn
	/// one effect.
	/// </summary>
	void Update () {
		if(delay <= 0f && spiked) {
			spiked = false;
			delay = 0.5f;
		}
		else if(delay > 0f && spiked) {
			delay -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Sets the chosen bool to false, and plays spikeOut only if the bool was true before.
	/// </summary>
	void Activate () {
		if (!removeable) {
			if (animator.GetBool("active"))
				MasterAudio.PlaySound(spikeOut);
			animator.SetBool("active", false);
		}
		else {
			if (animator.GetBool("removed"))
				MasterAudio.PlaySound(spikeOut);
			animator.SetBool("removed", false);
		}
	}

	void Deactivate () {
		if (!removeable) {
			if (!animator.GetBool("active"))
				MasterAudio.PlaySound(spikeIn);
			animator.SetBool("active", true);
		}
		else {
			if (!animator.GetBool("removed"))
				MasterAudio.PlaySound(spikeIn);
			animator.SetBool("removed", true);
		}
	}

	void Toggle () {
		if (removeable) {
			if (!animator.GetBool("removed")) {
				MasterAudio.PlaySound(spikeIn);
				animator.SetBool("removed", true);
			}
			else {
				if (animator.GetBool("removed"))
					MasterAudio.PlaySound(spikeOut);
				animator.SetBool("removed", false);
			}
		}
		else {
			if (!animator.GetBool("active")) {
				MasterAudio.PlaySound(spikeIn);
				animator.SetBool("active", true);
			}
			else {
				if (animator.GetBool("active"))
					MasterAudio.PlaySound(spikeOut);
				animator.SetBool("active", false);
			}
		}
	}

	void OnGameEvent (GameplayState state) {
		// Unity reports a destroyed component as null, so a listener left on a destroyed object
		// returns here.
		if (this == null)
			return;
		if (state == GameplayState.restart || state == GameplayState.died) {
			animator.Play("Start");
			animator.SetBool("active", true);
			animator.SetBool("removed", false);
			spiked = false;
		}
	}

	public void Spiked () {
		if (!spiked) {
			PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Ouch", transform, transform.position);
			spiked = true;
		}
	}
}
