using UnityEngine;

public class cObvitixSign : MonoBehaviour {

	Animator					mAnimator;
	int							mSwingHash;

	public int					mIndex;

	// Use this for initialization
	void Start ()
	{
		mAnimator = GetComponent<Animator>();
		mSwingHash = Animator.StringToHash("Swing");
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Swings the sign and reports its index to the obvitix.
	/// </summary>
	public void Hit()
	{
		mAnimator.SetTrigger(mSwingHash);
		cObvitix.Instance.HitSign(mIndex);
		cAudio.Instance.PlayClip(cAudio.eSound.shopIn, false);
	}
}
