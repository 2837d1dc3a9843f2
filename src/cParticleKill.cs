using UnityEngine;

public class cParticleKill : MonoBehaviour {
	ParticleSystem[] mParticle;

	// Use this for initialization
	void Start () {
		mParticle = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		// Returns on the first system still alive. The object is destroyed only once all have
		// finished.
		foreach(ParticleSystem particle in mParticle)
		{
			if(particle.IsAlive())
				return;
		}

		Destroy(gameObject);
	}
}
