/*
 * Stores one damage amount per element type in a float array indexed by eType, with numDamageTypes
 * serving as the array length. Instances are built from a whole array or from a single type, then
 * scaled, topped up or divided in place before use.
 */
using UnityEngine;

[System.Serializable]
public class cDamage {
    public enum eType {
        sun,
        air,
        water,
        arcane,
        moon,
        earth,
        fire,
        primal,

        physical,
        magic,
        pure,

        numDamageTypes
    }

    public float[] mDamage = null;

    /// <summary>
    /// Copies by position, so the input must have at most numDamageTypes entries; any slots left
    /// over stay zero.
    /// </summary>
    public cDamage(float[] zDamage) {
        mDamage = new float[(int)eType.numDamageTypes];
        for (int i = 0; i < zDamage.Length; i++) {
            mDamage[i] = zDamage[i];
        }
    }

    public cDamage(eType zType, float zDamage) {
        mDamage = new float[(int)eType.numDamageTypes];
        mDamage[(int)zType] = zDamage;
    }

    public void ApplyMultiplier(float zMultiplier) {
        for (int i = 0; i < mDamage.Length; i++) {
            mDamage[i] *= zMultiplier;
        }
        Debug.Log("Applying multiplier " + zMultiplier);
    }

    /// <summary>
    /// Only types already above zero get the bonus, e.g. fire 10 and physical 0 with a bonus of 5
    /// become fire 15 and physical 0.
    /// </summary>
    public void AddBonusDamage(float zDamage) {
        for (int i = 0; i < mDamage.Length; i++) {
            if (mDamage[i] > 0) {
                mDamage[i] += zDamage;
            }
        }
    }

    public void SplitDamage(int zNumTargets) {
        for (int i = 0; i < mDamage.Length; i++) {
            mDamage[i] /= zNumTargets;
        }
    }
}
