/*
 * Fires the "Swap" animator trigger. UpdateElementIcons is meant to be called back during the
 * animation: it refreshes the icons and resets the trigger so it cannot fire again.
 */
using UnityEngine;

public class cCharSelectInfo : MonoBehaviour {
	public static cCharSelectInfo Instance;
	private Animator mAnimator;
	private int mSwapHash;

	private void Awake() {
		Instance = this;
	}

	void Start () {
		mAnimator = GetComponent<Animator> ();
		mSwapHash = Animator.StringToHash ("Swap");
	}

	void Update () {
		
	}

	public void SwapElements() {
		mAnimator.SetTrigger (mSwapHash);
	}

	public void UpdateElementIcons() {
		cCharSelect.Instance.UpdateElementIcons ();
		mAnimator.ResetTrigger (mSwapHash);
	}
}
