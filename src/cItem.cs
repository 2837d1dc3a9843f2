using UnityEngine;

public class cItem : MonoBehaviour
{
	// Params
	public eType				mType;
	public ePremiumType			mPremiumType;
	public string				mID;
	public GameObject			mAttackObj; // Submitted to defender to activate when applied
	public string				mName;
	public string				mDescription;
	public Sprite				mIcon;
	public int					mGoldCost;
	public int					mGemCost;
	public float				mRarity;
	public bool					mbPremium;
	public bool					mbEndTurn;
	public int					mPackSize;
	public int					mNumMaterials;
	public AudioClip			mAcquireSound;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	// Game
	public void Use(cDude zTarget = null)
	{
		// Pass the ability to the player
		GameObject attackObj	= Instantiate(mAttackObj);

		// Overwrite the target if this item needs an enemy dude
		cAttack attack			= attackObj.GetComponent<cAttack>();
		// With no target, the defenders are whatever the attack object already holds.
		if (zTarget != null)
		{
			attack.AddDefender(zTarget);
		}

		attack.SetAttacker(cPlayer.Instance.mDude); // Set the player as the attacker for the purpose of the status effect

		// Remove the item from the inventory
		Destroy(gameObject);
	}

	public enum eType
	{
		healthVial,
		healthPotion,
		healthPotionLarge,
		healthPotionHuge,
		bandages,
		salve,
		antidote,
		eyedrops,
		bomb,
		freezeBomb,
		poison,
		purgingStone,
		powerPotion,
		packMedium,
		packLarge,
		packHuge,

		/// <summary>
		/// Count of item types; keep it last.
		/// </summary>
		numItemTypes,
	};

	public enum ePremiumType
	{
		coinDoubler,
		loyaltyCard,

		starterPack,
		patronPack,

		goldPouch,
		goldSack,
		goldChest,

		gemPouch,
		gemSack,
		gemChest,

		materialPouch,
		materialSack,
		materialChest,

		bagOfHolding,

		numItemTypes
	};
}
