/*
 * Serializable pairing of a material type with the amount of it needed.
 */
using UnityEngine;

[System.Serializable]
public class cGearCost
{
	public cMaterial.eType		mMaterial;
	public int					mAmount;

	public cGearCost(cMaterial.eType zMaterial, int zAmount)
	{
		mMaterial = zMaterial;
		mAmount = zAmount;
	}
}
