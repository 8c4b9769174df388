/*
 * Kills a cord that touches this spike, unless the cord is already dead or in game over, and tells
 * the parent SpikeSaw so it can show its hit effect.
 */
using UnityEngine;

public class SpikeCollider : MonoBehaviour {
	CordManager cordManager;
	SpikeSaw spikeSaw;

	void Start () {
		cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
		spikeSaw = transform.parent.GetComponent<SpikeSaw>();
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (col.CompareTag("Cord")) {
			CordManager.CordState state = cordManager.GetState(col.transform);
			if (state != CordManager.CordState.died && state != CordManager.CordState.gameOver) {
				cordManager.Die(col.transform, CordManager.DeathType.spiked);
				spikeSaw.Spiked();
			}
		}
	}
}
