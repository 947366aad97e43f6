using UnityEngine;

public class SelfDestructParticleSystem : MonoBehaviour {

	void Start() {

		// Grab a reference to the ParticleSystem
		ParticleSystem particles = GetComponent<ParticleSystem>();

		// Destroy the GameObject after duration
		Destroy(gameObject, particles.duration);
	}

}
