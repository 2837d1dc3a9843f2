using UnityEngine;

public class cRandomiseAnim : MonoBehaviour {
	Animator mAnimator;
	public string mAnimationName;

	// Use this for initialization
	void Start () 
	{
		mAnimator = GetComponent<Animator>();
		// Begins at a random normalised time on layer 0, so copies of the same clip don't play in
		// step.
		mAnimator.Play(mAnimationName, 0, Random.Range(0.0f, 1.0f));	
	}
	
	// Update is called once per frame
	void Update () 
	{
}
}
