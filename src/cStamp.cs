using UnityEngine;

/// <summary>
/// A stamp on the results screen: the daily quest and alchemist stamps, the discovered materials
/// and the stamps on the loyalty card. Stamp shows it with its slam animation and sound.
/// </summary>
public class cStamp : MonoBehaviour
{
	public cAudio.eSound mSFX;

	private Animator mAnimator;
	private int mStampHash;

	void Awake()
	{
		mAnimator = GetComponent<Animator>();
		mStampHash = Animator.StringToHash("Stamp");
	}

	public void Stamp()
	{
		gameObject.SetActive(true);
		mAnimator.SetTrigger(mStampHash);
		cAudio.Instance.PlayClip(mSFX);
	}
}
