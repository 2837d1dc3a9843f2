/*
 * Holds the renderers of a layered avatar and fills them with sprites. Body and gear slots are
 * arrays indexed by casting eBodyPart or eGearPart to int, so each array's order must follow its
 * enum. Set methods assign one slot. Copy and equip methods read the same index from another
 * avatar's mBodySprite or mGearSprite. When mbCard is set, gear goes into the UI Image array
 * instead of the SpriteRenderer array, and the hide methods clear only renderers.
 */
using UnityEngine;

public class cAvatar : MonoBehaviour 
{
	/// <summary>
	/// Indexed by (int)eBodyPart, so element order must match that enum, just as the gear arrays
	/// must match eGearPart.
	/// </summary>
	public SpriteRenderer[] mBodySprite;
	public SpriteRenderer[] mGearSprite;
	public UnityEngine.UI.Image[] mGearImage;
	/// <summary>
	/// Chooses where equip methods write gear: true writes into mGearImage, false into mGearSprite.
	/// </summary>
	public bool mbCard;

	/// <summary>
	/// numBodyParts is last, so its value equals the count of real parts before it.
	/// </summary>
	public enum eBodyPart { upperLegL, lowerLegL, upperLegR, lowerLegR, upperArmL, lowerArmL,
		upperArmR, lowerArmR, torso, head, smile, brows, eyesClosed, eyesOpen, hitFace,
		hairAltFrontL, hairAltFrontR, hairLongBack, hairFrontL, fringe, hairBack, hairFrontR, frownMouth, eyesBack,
		eyeLeft, eyeRight, lashes, hairTailL, hairTailR, numBodyParts };

	/// <summary>
	/// The order of these values must match mGearSprite and mGearImage, because they are used
	/// directly as array indexes.
	/// </summary>
	public enum eGearPart { skirt, bootL, skirtSideL, bootR, skirtSideR, offHand, bracerL, armSleeveL, bracerR,
		staff, armSleeveR, top, cape, neck, helmFront, helmBack, neckMid, neckL, neckR, capeMid, capeSideL, capeSideR,
		helmSideR, helmSideL, bootUpperL, bootUpperR, skirtMidL, skirtMidR, pants, numGearParts };

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetBodySprite(eBodyPart zBody, Sprite zSprite)
	{
		mBodySprite[(int)zBody].sprite = zSprite;
	}


	public void SetGearSprite(eGearPart zGear, Sprite zSprite)
	{
		mGearSprite[(int)zGear].sprite = zSprite;
	}

	/// <summary>
	/// Copies only body sprites, from zTarget into this avatar. The loop runs over this avatar's
	/// length, so zTarget.mBodySprite must be at least as long.
	/// </summary>
	public void CopyAvatar(cAvatar zTarget)
	{
		// Body Sprites
		for (int i=0;i<mBodySprite.Length;i++)
		{
			mBodySprite[i].sprite = zTarget.mBodySprite[i].sprite;
		}
	}

	public void EquipRobes(cAvatar zTarget)
	{
		// don't print weapons
		for (int i=0;i<mGearSprite.Length;i++)
		{
			// Weapons and the four helm pieces are skipped here. EquipStaff, EquipOffhand and
			// EquipHelm copy them separately.
			if (i != (int)eGearPart.staff && i != (int)eGearPart.offHand && i != (int)eGearPart.helmBack && i != (int)eGearPart.helmFront && i != (int)eGearPart.helmSideL && i != (int)eGearPart.helmSideR)
			{
				if (mbCard)
				{
					// With mbCard set, mGearImage must be at least as long as mGearSprite, since i
					// ranges over mGearSprite.
					mGearImage[i].sprite = zTarget.mGearSprite[i].sprite;
				}
				else
				{
					mGearSprite[i].sprite = zTarget.mGearSprite[i].sprite;
				}
			}
		}
	}
		
	public void EquipStaff(cAvatar zTarget)
	{
		if (mbCard)
		{
			mGearImage[(int)eGearPart.staff].sprite = zTarget.mGearSprite[(int)eGearPart.staff].sprite;
		}
		else
		{
			mGearSprite[(int)eGearPart.staff].sprite = zTarget.mGearSprite[(int)eGearPart.staff].sprite;
		}
	}

	public void EquipOffhand(cAvatar zTarget)
	{
		if (mbCard)
		{
			mGearImage[(int)eGearPart.offHand].sprite = zTarget.mGearSprite[(int)eGearPart.offHand].sprite;
		}
		else
		{
			mGearSprite[(int)eGearPart.offHand].sprite = zTarget.mGearSprite[(int)eGearPart.offHand].sprite;
		}
	}

	public void EquipHelm(cAvatar zTarget)
	{
		if (mbCard)
		{	
			mGearImage[(int)eGearPart.helmBack].sprite = zTarget.mGearSprite[(int)eGearPart.helmBack].sprite;
			mGearImage[(int)eGearPart.helmFront].sprite = zTarget.mGearSprite[(int)eGearPart.helmFront].sprite;
			mGearImage[(int)eGearPart.helmSideL].sprite = zTarget.mGearSprite[(int)eGearPart.helmSideL].sprite;
			mGearImage[(int)eGearPart.helmSideR].sprite = zTarget.mGearSprite[(int)eGearPart.helmSideR].sprite;
		}
		else
		{
			mGearSprite[(int)eGearPart.helmBack].sprite = zTarget.mGearSprite[(int)eGearPart.helmBack].sprite;
			mGearSprite[(int)eGearPart.helmFront].sprite = zTarget.mGearSprite[(int)eGearPart.helmFront].sprite;
			mGearSprite[(int)eGearPart.helmSideL].sprite = zTarget.mGearSprite[(int)eGearPart.helmSideL].sprite;
			mGearSprite[(int)eGearPart.helmSideR].sprite = zTarget.mGearSprite[(int)eGearPart.helmSideR].sprite;
		}
	}

	/// <summary>
	/// Clears only the SpriteRenderer gear slots, leaving mGearImage entries as they are.
	/// </summary>
	public void HideGear()
	{
		foreach (SpriteRenderer lSprite in mGearSprite)
		{
			lSprite.sprite = null;
		}
	}

	public void HideAll()
	{
		foreach (SpriteRenderer lSprite in mBodySprite)
		{
			lSprite.sprite = null;
		}

		HideGear();
	}
}
