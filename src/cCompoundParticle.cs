using UnityEngine;

public class cCompoundParticle : MonoBehaviour {
	private ParticleSystem[] mParticle;
	public bool mbIsPlaying;
	
	// Use this for initialization
	void Awake () {
		// Systems are gathered once here. Systems added later are neither played nor stopped.
		mParticle = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Play()
	{
		foreach(ParticleSystem particle in mParticle)
		{
			particle.Play();
		}
		
		// Only records the last call, not whether particles are still emitting.
		mbIsPlaying = true;
	}
	
	public void Stop()
	{
		foreach(ParticleSystem particle in mParticle)
		{
			particle.Stop();
		}
		
		mbIsPlaying = false;
	}
}
