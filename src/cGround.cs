/*
 * A spot that holds one dude. Each frame it slides and scales toward mTargetPos and mTargetScale
 * unless immobile, and it plays appear and disappear animations unless static. AddDude marks it in
 * use and moves the dude's sprites onto this ground's sorting layer. Clear frees it either
 * instantly or with an animation.
 */
using UnityEngine;

public class cGround : MonoBehaviour
{
	public bool					mbInUse;			// Whether this ground is already occupied

	Animator					mAnimator;
	int							mAppearHash;
	int							mDisappearHash;

	SpriteRenderer[]			mSprites;
	Color						mFadeColour;

	public cDude				mDude;
	public bool					mbStatic;			// Doesn't animate, remains where it is constantly
	public bool					mbImmobile;
	public Vector3				mTargetPos;
	public Vector3				mTargetScale;

	void Awake()
	{
		mSprites			= GetComponentsInChildren<SpriteRenderer>();
		mAnimator			= GetComponent<Animator>();
		mAppearHash			= Animator.StringToHash("Appear");
		mDisappearHash		= Animator.StringToHash("Disappear");
		// Targets start at the placed transform, so an untouched ground stays where it is.
		mTargetPos			= transform.position;
		mTargetScale		= transform.localScale;
	}

	void Start()
	{

	}

	void Update()
	{
		if (!mbImmobile)
		{
			transform.position	= Vector3.Lerp(transform.position, mTargetPos, 0.2f);
			transform.localScale = Vector3.Lerp(transform.localScale, mTargetScale, 0.2f);
		}

		// Rotation is reset every frame, even while immobile.
		transform.rotation		= Quaternion.identity;
	}

	public void AddDude(cDude zDude)
	{
		if (!mbStatic)
		{
			mAnimator.SetTrigger(mAppearHash);
		}
		mbInUse = true;

		// Uses the first child sprite's layer, so mSprites must not be empty.
		cMonsterManual.Instance.SetSpriteLayers(zDude.gameObject, mSprites[0].sortingLayerName);

		mDude = zDude;
	}

	public void Clear(bool zbInstant = false)
	{
		mbInUse = false;

		if (zbInstant)
		{
			// An instant clear collapses the scale to zero; on a mobile ground, Update then eases
			// it back toward mTargetScale.
			transform.localScale = Vector3.zero;
		}
		else if (!mbStatic)
		{
			mAnimator.SetTrigger(mDisappearHash);
		}
	}

	public string GetSpriteLayerName()
	{
		return mSprites[0].sortingLayerName;	// Assume all sprite layers are the same for this ground object
	}

	public void Appear()
	{
		mAnimator.SetTrigger(mAppearHash);
	}

	public void Disappear()
	{
		mAnimator.SetTrigger(mDisappearHash);
	}
}
