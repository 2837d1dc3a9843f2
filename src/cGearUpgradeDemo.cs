/*
 * A keyboard-driven demo that dresses an avatar in gear and steps each gear slot through two
 * upgrade tiers. Start applies every base gear to mAvatar, calls CopyAvatar with mBaseAvatar, and
 * caches the animator trigger hashes. Update maps H, R, S and O to single-slot upgrades, Space to
 * a random upgrade and C to a timed cast that ends in an attack. mGearLevel is the per-slot
 * counter, indexed by cGear.eType, that chooses between the first-tier and second-tier gear
 * arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class cGearUpgradeDemo : MonoBehaviour
{
	public cAvatar				mAvatar;

	private int[]				mGearLevel;

	public cAvatar				mBaseAvatar;

	public cGear[]				mGearBase;
	/// <summary>
	/// Indexed by cGear.eType, like mGearSecond, so both need an entry for each gear type in enum
	/// order.
	/// </summary>
	public cGear[]				mGearFirst;
	public cGear[]				mGearSecond;

	public ParticleSystem[]		mParticles;

	Animator					mAnimator;
	int							mCastHash;
	int							mAttackHash;

	public GameObject			mChargeEffectObj;
	float						mCastTimer;

	public Text					mText;

	// Use this for initialization
	void Start ()
	{
		// One level per gear type, indexed by cGear.eType.
		mGearLevel = new int[(int)cGear.eType.numGearTypes];

		foreach (cGear gear in mGearBase)
		{
			gear.ApplyToAvatar(mAvatar);
		}
		mAvatar.CopyAvatar(mBaseAvatar);

		mAnimator = mAvatar.GetComponent<Animator>();
		mCastHash = Animator.StringToHash("Cast");
		mAttackHash = Animator.StringToHash("Attack");

		mText.text = "Be A Mage";
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.H))
		{
			mGearLevel[(int)cGear.eType.helm]++;

			// Any level of 2 or more reapplies the second-tier gear, so further presses keep the
			// same look while the counter keeps rising.
			if (mGearLevel[(int)cGear.eType.helm] == 1)
			{
				mGearFirst[(int)cGear.eType.helm].ApplyToAvatar(mAvatar);
			}
			else
			{
				mGearSecond[(int)cGear.eType.helm].ApplyToAvatar(mAvatar);
			}
		}

		if (Input.GetKeyDown(KeyCode.R))
		{
			mGearLevel[(int)cGear.eType.robe]++;

			if (mGearLevel[(int)cGear.eType.robe] == 1)
			{
				mGearFirst[(int)cGear.eType.robe].ApplyToAvatar(mAvatar);
			}
			else
			{
				mGearSecond[(int)cGear.eType.robe].ApplyToAvatar(mAvatar);
			}
		}

		if (Input.GetKeyDown(KeyCode.S))
		{
			mGearLevel[(int)cGear.eType.staff]++;

			if (mGearLevel[(int)cGear.eType.staff] == 1)
			{
				mGearFirst[(int)cGear.eType.staff].ApplyToAvatar(mAvatar);
			}
			else
			{
				mGearSecond[(int)cGear.eType.staff].ApplyToAvatar(mAvatar);
			}
		}

		if (Input.GetKeyDown(KeyCode.O))
		{
			mGearLevel[(int)cGear.eType.offhand]++;

			if (mGearLevel[(int)cGear.eType.offhand] == 1)
			{
				mGearFirst[(int)cGear.eType.offhand].ApplyToAvatar(mAvatar);
			}
			else
			{
				mGearSecond[(int)cGear.eType.offhand].ApplyToAvatar(mAvatar);
			}
		}

		if (Input.GetKeyDown(KeyCode.Space))
		{
			mText.text = "Upgrade Your Gear";
			Upgrade();
		}

		if (Input.GetKeyDown(KeyCode.C))
		{
			mAnimator.SetTrigger(mCastHash);
			mChargeEffectObj.SetActive(true);
			// Three seconds later, counted down below, the attack trigger fires once.
			mCastTimer = 3;
			mText.text = "Cast Powerful Spells";
		}

		if (mCastTimer > 0)
		{
			mCastTimer -= Time.deltaTime;
			// Fires only on the frame the timer crosses zero, because the outer check stops once
			// the timer is no longer positive.
			if (mCastTimer <= 0)
			{
				mAnimator.SetTrigger(mAttackHash);
			}
		}
	}

	void Upgrade()
	{
		// Picks a random starting slot, then walks forward with wraparound to the first slot still
		// below level 2. For example, with levels {2,2,0,1} and a start of 1, slot 1 is skipped
		// and slot 2 rises to 1 and gets its first-tier gear.
		int index = Random.Range(0, mGearLevel.Length);

		Debug.Log(index.ToString());
		// Each slot is checked once, so if every slot is at 2 or above nothing changes and no
		// particles play.
		for (int i = 0; i < mGearLevel.Length; ++i)
		{
			if (mGearLevel[index] < 2)
			{
				mGearLevel[index]++;

				if (mGearLevel[index] == 1)
				{
					mGearFirst[index].ApplyToAvatar(mAvatar);
				}
				else
				{
					mGearSecond[index].ApplyToAvatar(mAvatar);
				}

				foreach (ParticleSystem p in mParticles)
				{
					p.Play();
				}
				return;
			}

			index++;
			if (index >= mGearLevel.Length)
			{
				index = 0;
			}
		}


	}
}
