/*
 * Serializable record of a quest's level, environment and its doomsday, boss and mob flags, which
 * default to false when omitted.
 */
using UnityEngine;
using System;

[Serializable]
public class cQuestData
{
	public int mLevel;
	public cMonsterManual.eMonsterEnvironment mEnvironment;
	public bool mbDoomsday;
	public bool mbBoss;
	public bool mbMob;

	public cQuestData( int zLevel, cMonsterManual.eMonsterEnvironment zEnvironment, bool zbDoomsday = false, bool zbBoss = false, bool zbMob = false )
	{
		mLevel = zLevel;
		mEnvironment = zEnvironment;
		mbDoomsday = zbDoomsday;
		mbBoss = zbBoss;
		mbMob = zbMob;
	}
}
