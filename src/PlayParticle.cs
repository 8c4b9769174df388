/*
 * Plays a particle system by index and, when a sound name exists at the same index, plays that
 * sound as well.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayParticle : MonoBehaviour {

	public List <ParticleSystem> particles = new List <ParticleSystem> ();
	public List <string> particleSounds;

	public void PlayParticleIndex(int particleIndex) {
		// A particle object that is inactive in the hierarchy is skipped, and so is its sound.
		if (particles[particleIndex] && particles[particleIndex].gameObject. activeInHierarchy) {
			particles [particleIndex].Play ();
			if (particleIndex < particleSounds.Count && particleSounds [particleIndex] != null) {
				MasterAudio.PlaySound (particleSounds [particleIndex]);
			}
		}
	}
}
