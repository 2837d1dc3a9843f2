/*
 * Pairs an attack with its remaining cooldown, which starts at the attack's full cooldown.
 */
using UnityEngine;

[System.Serializable]
public class cCooldown {
	public cAttack mAttack;
	public int mDuration;

	public cCooldown(cAttack zAttack, bool zbInitial=false) {
		mAttack = zAttack;
		mDuration = zAttack.mCooldown;
		if (zbInitial) {
			// The integer maximum is exclusive, so a cooldown of 3 gives 1 or 2.
			mDuration = Random.Range (1, zAttack.mCooldown);
		}
	}
}
