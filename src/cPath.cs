/*
 * Drives a map path's animator through Appear and Reveal triggers. The trigger names are hashed
 * once in Awake, so each call passes an integer instead of a string.
 */
using UnityEngine;
using UnityEngine.UI;

public class cPath : MonoBehaviour 
{
	Animator mAnimator;

	int mAppearHash;
	int mRevealHash;

	Image[] mMapDot;
	void Awake () 
	{
		mAnimator = GetComponent<Animator>();
		mAppearHash = Animator.StringToHash("Appear");
		mRevealHash = Animator.StringToHash("Reveal");
		mMapDot = GetComponentsInChildren<Image>();
	}
	
	void Start () {
	}
	
	void Update () {
	
	}

	public void Appear()
	{
		mAnimator.SetTrigger(mAppearHash);
	}

	public void Reveal()
	{
		Debug.Log("Revealing path");
		mAnimator.SetTrigger(mRevealHash);
	}
}
