/*
 * A board tile that shows one element and is animated by a state machine in Update. It grows in on
 * appear and eases toward a target scale and its own origin while idle or selected, with shake
 * while selected. It shrinks while invalid, narrows to zero width and back to swap its sprite
 * during a flip, and falls on die. SetState applies the one-off effects of entering a state.
 * Select, Invalidate, Validate and the status methods set the shared fields that the per-frame
 * code reads, and mTimer delays the appear and flip-out animations.
 */
using UnityEngine;
using System.Collections.Generic;

public class cGlyph : MonoBehaviour
{
	public eType				mType;				// Which element this glyph represents
	public eState				mState;				// Whether the glyph can be selected to be part of a combo

	SpriteRenderer				mRenderer;
	SphereCollider				mCollider;
	public List<cGlyph>			mLinks;				// Glyph its linked to (the player has partially selected a combo)
	public cCompoundParticle	mPowerUpEffect;
	public cCompoundParticle	mPowerUpUseEffect;
	public GameObject[]			mSelectEffect;		// List of effects that spawn when the sprite is selected

	public eType				mTargetType;		// The desired type to transform into

	Vector3						mScale;
	/// <summary>
	/// Counts down every frame while positive; the appear and flipping-out states wait until it
	/// reaches zero.
	/// </summary>
	public float				mTimer;
	cGlyph						mNeighbour;

	// Power ups
	public int					mPowerUp; // Have status effect passed to them at end of combo

	// Target params for smooth movement
	Vector3						mTargetPos;
	Vector3						mTargetScale;

	// State effects

	// Passive effects
	public int					mInvalid;			// This glyph cannot be selected (used if its stunned or a blind spot)		

	// Active effects
	public bool					mbBlind;
	public bool					mbInfected;
	public bool					mbBurn;
	public bool					mbPetrified;
	public bool					mbCursed;
	public bool					mbFrozen;

	// Effect particles
	public cCompoundParticle	mBurnEffect;
	public cCompoundParticle	mFreezeEffect;
	public cCompoundParticle	mBlindEffect;
	public cCompoundParticle	mInfectEffect;
	public cCompoundParticle	mCurseEffect;
	public cCompoundParticle	mPetrifyEffect;

	// other visual effects
	public bool					mbSelected;
	public float				mShake;
	public Vector3				mVel;

	public ParticleSystem		mHighlightEffect;

	void Awake()
	{
		mRenderer			= GetComponentInChildren<SpriteRenderer>();
		mCollider			= GetComponent<SphereCollider>();
		mLinks				= new List<cGlyph>();
	}

	void Start()
	{
		// Starts at zero scale so the appear state can grow it to mScale, which is half size.
		mRenderer.transform.localScale	= Vector3.zero;
		mScale							= Vector3.one * 0.5f;

		foreach (GameObject effect in mSelectEffect)
		{
			effect.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 LocalScale = mRenderer.transform.localScale;

		switch (mState)
		{
		case eState.appear :

			// Growth is clamped to mScale, and the tile then goes idle.
			if (mTimer <= 0)
			{
				LocalScale += Vector3.one * Time.deltaTime * cConstants.GlyphSpinSpeed;
				if (LocalScale.x > mScale.x)
				{
					LocalScale = mScale;
					SetState(eState.idle);
				}

				mRenderer.transform.localScale = LocalScale;
			}
				
			break;

		case eState.idle :
			{
				mRenderer.transform.localScale	= Vector3.Lerp(mRenderer.transform.localScale, mTargetScale, 0.2f);
				// Eases the sprite back onto the glyph's own origin, undoing Pull offsets.
				mRenderer.transform.position	= Vector3.Lerp(mRenderer.transform.position, transform.TransformPoint(Vector3.zero), 0.2f);
			}
			break;

		case eState.selected :
			{
				mRenderer.transform.localScale	= Vector3.Lerp(mRenderer.transform.localScale, mTargetScale, 0.2f);

				// Adds a random XY offset of up to mShake before easing back at the slower 0.1
				// rate, so a larger mShake gives a visible jitter.
				Vector3 shake					= Random.rotation * Vector3.forward * mShake;
				shake.z							= 0;
				mRenderer.transform.position	+= shake;
				mRenderer.transform.position	= Vector3.Lerp(mRenderer.transform.position, transform.TransformPoint(Vector3.zero), 0.1f);
			}
			break;

		case eState.invalid :

			mRenderer.transform.localScale	= Vector3.Lerp(mRenderer.transform.localScale, mTargetScale, 0.2f);
			break;

		case eState.flippingOut :
			{
				if (mTimer <= 0)
				{
					// Only X narrows. At zero width the new type is applied unless the tile is
					// blind; a blind tile keeps its current mType and gets the blind sprite on
					// entering flippingIn.
					LocalScale.x -= Time.deltaTime * cConstants.GlyphSpinSpeed;
					if (LocalScale.x <= 0)
					{
						LocalScale.x = 0;

						if (!mbBlind)
						{
							mType = mTargetType;
							SetSprite(cGlyphManager.Instance.GetSprite(mType));
						}

						if (mNeighbour != null)
						{
							cGlyphManager.Instance.SpawnNeighbourEffect(this, mNeighbour);
						}

						// A power-up already showing (2) is cleared here, while a pending one (1)
						// survives and starts its effect when the flip-in finishes.
						if (mPowerUp == 2)
						{
							mPowerUp = 0;
							mPowerUpEffect.Stop();
						}

						SetState(eState.flippingIn);
					}

					mRenderer.transform.localScale = LocalScale;
				}
			}
			break;

		case eState.flippingIn :

			LocalScale.x += Time.deltaTime * cConstants.GlyphSpinSpeed;
			if (LocalScale.x >= mScale.x)
			{
				LocalScale.x = mScale.x;

				// Start the PowerUp particle effect here
				if (mPowerUp > 0)
				{				
					mPowerUpEffect.Play();
					mPowerUp = 2;
				}

				// A finished flip leaves the tile lit and its collider on, so it can be selected.
				Fade(false);
				SetState(eState.idle);
			}

			mRenderer.transform.localScale = LocalScale;
			break;

		case eState.die:
			// Falls under a gravity of 10 units per second squared, starting from the random
			// sideways velocity set on entering die.
			mVel.y -= Time.deltaTime * 10.0f;
			transform.Translate(mVel * Time.deltaTime);
			break;
		}
			
		if (mTimer > 0)
		{
			mTimer -= Time.deltaTime;
		}
	}

	public void SetType(eType zType, bool zbInstant = false, cGlyph zNeighbour = null)
	{
		// mTargetType is always recorded. For non-blind types mType is parked at numElementTypes
		// until the flip or the instant swap lands, so Select shows no select effect in the
		// meantime and Validate would reroll the tile.
		mTargetType = zType;

		// Special case for blind spot effect
		if (zType == eType.blind)
		{
			Blind();
		}
		else
		{
			mType = eType.numElementTypes;
		}

		// Set the type
		if (zbInstant)
		{
			mType = mTargetType;
			SetSprite(cGlyphManager.Instance.GetSprite(mType));
		}
		else
		{
			Vector3 targetScale = mRenderer.transform.localScale;
			targetScale.x -= Time.deltaTime;
			mRenderer.transform.localScale = targetScale;

			mNeighbour = zNeighbour;
			SetState(eState.flippingOut);
		}
	}

	public void SwapType()
	{
		mType = mTargetType;
		SetSprite(cGlyphManager.Instance.GetSprite(mType));
	}

	public void SetState(eState zState)
	{
		mState = zState;

		switch (mState)
		{
		case eState.appear:
			break;

		case eState.idle:
			transform.rotation = Quaternion.identity;
			// Each return to idle gets a fresh random tilt of up to 20 degrees either way.
			transform.Rotate(Vector3.forward * Random.Range(-20.0f, 20.0f));
			Select(false);
			break;

		case eState.selected:
			Select(true);
			break;

		case eState.invalid:
			Select(false);
			mTargetScale = Vector3.one * 0.2f;
			break;

		case eState.flippingOut:
			Select(false);
			break;

		case eState.flippingIn:
			if (mbBlind)
				SetSprite(cGlyphManager.Instance.GetSprite(eType.blind));
			else
				SetSprite(cGlyphManager.Instance.GetSprite(mType));
			break;
		
		case eState.die:
			
			mVel = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, 0);
			break;
		}
	}

	public void SetSprite(Sprite zSprite)
	{
		mRenderer.sprite = zSprite;
	}

	public void LinkTo(cGlyph zGlyph)
	{
		// Adding both directions keeps links symmetric, and a repeat call adds nothing.
		if (!mLinks.Contains(zGlyph))
		{
			mLinks.Add(zGlyph);

			if (!zGlyph.mLinks.Contains(this))
			{
				zGlyph.mLinks.Add(this);
			}
		}
	}

	public void PowerUp(bool zbPowerUp = false, bool zbInstant = false)
	{
		// An instant power-up shows its effect now and is marked 2; otherwise it is marked 1 and
		// its effect starts when the next flip-in completes.
		if (zbPowerUp)
		{
			if (zbInstant)
			{
				mPowerUpEffect.Play();
				mPowerUp = 2;
			}
			else
			{
				mPowerUp = 1;
			}
		}
		else
		{
			mPowerUp = 0;
		}
	}

	public void Select(bool zbSelect)
	{
		// Invalid glyphs ignore selection changes, so their shrunken target scale stays in force.
		if (mInvalid > 0)
			return;

		mbSelected = zbSelect;

		if (zbSelect)
		{
			// Selected tiles grow to 0.6 and draw in front (-1) of unselected ones (-2);
			// mSelectEffect is indexed by element, so it needs one entry per element type.
			mTargetScale = Vector3.one * 0.6f;

			if (mType != eType.numElementTypes && !mbBlind)
				mSelectEffect[(int)mType].SetActive(true);

			mRenderer.sortingOrder = -1;
		}
		else
		{
			mShake = 0;
			mTargetScale = Vector3.one * 0.5f;

			foreach (GameObject effect in mSelectEffect)
			{
				effect.SetActive(false);
			}

			mRenderer.sortingOrder = -2;
		}
	}

	public void Invalidate(int zTime)
	{
		Select(false);
		// Select(false) runs before mInvalid is set, because Select is ignored once mInvalid is
		// positive.
		mTargetScale	= Vector3.one * 0.2f;
		mInvalid		= zTime;
	}

	public void Validate(bool zbInstant = false)
	{
		Debug.Log("Validating " + name);
		// A petrified glyph needs one call per remaining invalid turn and shows cracked stone each
		// time. The full reset below runs only when mInvalid reaches zero or zbInstant is set.
		// Petrify sets 2, so the first call leaves 1 and returns, and the second reaches 0 and
		// continues.
		if (mbPetrified && !zbInstant)
		{
			mInvalid--;
			mRenderer.sprite = cGlyphManager.Instance.mGlyphSprite[(int)eType.stoneCracked];
			mPetrifyEffect.Play();
			if (mInvalid > 0)
				return;
		}

		Select(false);
		mTargetPos			= transform.position;
		mTargetPos.z		= 0;
		mTargetScale		= Vector3.one * 0.45f;
		mInvalid			= 0;

		// A blank or special type, including the stone set by Petrify, is replaced with a random
		// board type.
		if (mType >= eType.numElementTypes)
		{
			mType = cBoard.Instance.GetRandomGlyphType();
		}

		SetSprite(cGlyphManager.Instance.GetSprite(mType));

		mbBlind				= false;

		mbInfected			= false;
		mInfectEffect.Stop();

		mbBurn				= false;
		mBurnEffect.Stop();

		mFreezeEffect.Stop();
		mbFrozen			= false;

		if (mbPetrified)
		{
			mbPetrified = false;
			mPetrifyEffect.Play();
		}

		SetState(eState.idle);
	}

	public void UpdateTimers()
	{
		// Counts invalid turns down once per call. On the call that reaches zero the glyph goes
		// idle, and Select(false) then restores its normal scale of 0.5.
		if (mInvalid > 0)
		{
			mInvalid--;
			if (mInvalid == 0)
				SetState(eState.idle);
		}
	}

	public void Infect()
	{
		Debug.Log("Infecting " + name);
		mbInfected = true;
		mInfectEffect.Play();
	}

	// Special effects
	public void Burn()
	{
		mbBurn = true;
		mBurnEffect.Play();
	}

	public void Blind()
	{
		mbBlind = true;
		mBlindEffect.Play();
	}

	public void Freeze()
	{
		mbFrozen	= true;
		mFreezeEffect.Play();
		// A frozen tile cannot be selected for two UpdateTimers calls.
		Invalidate(2);
	}

	public void Petrify()
	{
		mbPetrified = true;
		mInvalid	= 2;		// Immovable for 2 Combat Turns
		mPetrifyEffect.Play();
		// SetType with stone takes the animated flip path, so the stone sprite appears when the
		// flip completes.
		SetType(eType.stone);
	}

	public void Curse(int zTime)
	{
		mbCursed = true;
		Invalidate(zTime);
		mCurseEffect.Play();
	}

	public void Fade(bool zbFade)
	{
		if (zbFade)
		{
			// A faded tile is greyed and loses its collider; every completed flip-in calls
			// Fade(false).
			mRenderer.color = Color.grey;
			mCollider.enabled = false;
		}
		else
		{
			mRenderer.color = Color.white;
			mCollider.enabled = true;
		}
	}

	public void Pull(Vector3 zDir)
	{
		// Offsets only the sprite; the idle and selected states ease it back to the glyph's
		// origin.
		mRenderer.transform.Translate(zDir); 
	}

	public enum eState
	{
		appear,
		idle,
		selected,
		invalid,
		flippingOut,
		flippingIn,
		die
	}

	public enum eType
	{
		sun,
		air,
		water,
		arcane,
		moon,
		earth,
		fire,
		primal,
		/// <summary>
		/// Values from numElementTypes upward are not regular elements. blank has the same value as
		/// numElementTypes, and Validate rerolls any of these values.
		/// </summary>
		numElementTypes,

		blank = numElementTypes,
		blind,
		stone,
		stoneCracked
	}
};
