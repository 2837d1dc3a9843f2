using UnityEngine;

public class cGear : MonoBehaviour
{
	public string				mName;

	public cAvatar[]			mAvatar;				// The visual representation of the gear when equipped
	public int					mIndex;
	public int					mGlobalIndex;

	// Gear Attributes
	public cDamage.eType[]		mAttack;
	public cDamage.eType[]		mDefend;
	public cDamage.eType[]		mWeak;
	public cStatusEffect[]		mResist;
	public cGlyph.eType[]		mPouch;			// List of additional glyph types to add to the ball pouch at the start of combat

	// Crafting Resources
	public int					mGoldCost;
	public cGearCost[]			mMaterials;

	// Internal params
	public eType				mType;

	public Sprite[]				mIcon;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Adds this gear's defend and weak types to the player's dude; does nothing when there is no
	/// dude yet. Types are added, never removed, so calling it twice repeats each entry.
	/// </summary>
	public void ApplyStats()
	{
		if (cPlayer.Instance.mDude == null)
			return;

		cDude dude = cPlayer.Instance.mDude;
		foreach (cDamage.eType type in mDefend)
		{
			dude.mStrong.Add(type);
		}
		foreach (cDamage.eType type in mWeak)
		{
			dude.mWeak.Add(type);
		}
	}

	public void ApplyToAvatar(cAvatar zAvatar)
	{
		// Gear levels 0-2 use the first avatar, 3-4 the second and 5 the third, so mAvatar needs
		// at least three entries for level 5. Example: level 4 gives index 1.
		int levelIndex = 0;
		int gearLevel = cGearManager.Instance.GetGearLevel(mType, mIndex);
		if (gearLevel == 3 || gearLevel == 4)
			levelIndex = 1;
		else if (gearLevel == 5)
			levelIndex = 2;

		switch (mType)
		{
		case eType.helm:
			zAvatar.EquipHelm(mAvatar[levelIndex]);
			break;
		case eType.offhand:
			zAvatar.EquipOffhand(mAvatar[levelIndex]);
			break;
		case eType.robe:
			zAvatar.EquipRobes(mAvatar[levelIndex]);
			break;
		case eType.staff:
			zAvatar.EquipStaff(mAvatar[levelIndex]);
			break;
		}
	}

	public enum eType
	{
		robe = 0,
		helm,
		staff,
		offhand,

		/// <summary>
		/// Count of gear types, used to size per-type arrays; keep it last.
		/// </summary>
		numGearTypes
	};
}
