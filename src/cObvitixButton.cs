/*
 * A button that swooshes in and out through its animator, with mbActive tracked so each transition
 * plays only once. Every frame it hides while the message display blocks input and comes back when
 * the block lifts, unless mbBlocked is set.
 */
using UnityEngine;

public class cObvitixButton : MonoBehaviour {

	public static cObvitixButton Instance;

	Animator					mAnimator;
	int							mAppearHash;
	int							mDisappearHash;
	bool						mbActive;
	public bool					mbBlocked;

	void Awake()
	{
		Instance = this;

		mAnimator = GetComponent<Animator>();
		mAppearHash		= Animator.StringToHash("Appear");
		mDisappearHash	= Animator.StringToHash("Disappear");
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Without a message display, the button keeps whatever state it was in.
		if (cMessageDisplay.Instance != null)
		{
			if (mbActive && cMessageDisplay.Instance.mbBlockInput)
			{
				cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh, false);
				mbActive = false;
				mAnimator.SetTrigger(mDisappearHash);
			}
			else if (!mbActive && !cMessageDisplay.Instance.mbBlockInput && !mbBlocked)
			{
				cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh, false);
				mbActive = true;
				mAnimator.SetTrigger(mAppearHash);
			}
		}
	}

	public void Appear()
	{
		if (!mbActive && !cMessageDisplay.Instance.mbBlockInput && !mbBlocked)
		{
			cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh, false);
			mbActive = true;
			mAnimator.SetTrigger(mAppearHash);
		}
	}

	public void Disappear(bool zbBlocked = false)
	{
		// Once blocked, passing false does not unblock. Nothing in this class clears mbBlocked, so
		// Update and Appear keep the button hidden after that.
		if (!mbBlocked)
			mbBlocked = zbBlocked;

		if (mbActive)
		{
			cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh, false);
			mbActive = false;
			mAnimator.SetTrigger(mDisappearHash);
		}
	}
}
