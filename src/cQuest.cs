/*
 * Builds the wave plan for one quest: one monster per wave, plus flags that change how many
 * monsters each wave spawns. The level constructor sizes the array from the level and fills it
 * from the environment, while the second constructor sets up tutorial, endless or daily runs.
 * During play GetMonsterType and GetWaveSize are asked about each wave index. In endless mode
 * GetWaveSize rerolls the single monster slot and raises the level, so it supplies the monster
 * that GetMonsterType then reads.
 */
using UnityEngine;
using System;

[Serializable]
public class cQuest
{
	public int mWaves;
	public cDude[] mMonsters;
	public cMonsterManual.eMonsterEnvironment mEnvironment;
	public cMonsterManual.eMonsterType mBossType;
	public int mLevel = 0;
	public bool mbDoomsday = false;
	public bool mbBoss = false;
	public float mBossHealthMultiplier;
	public bool mbEndless = false;
	public float mEndlessLevel;
	public bool mbTutorial = false;
	public bool mbMob = false;
	public bool mbDaily = false;
	private int mMobWaveSize;

	public cQuest(int zLevel, cMonsterManual.eMonsterEnvironment zEnvironment, bool zbDoomsday, bool zbBoss, bool zbMob, cMonsterManual.eMonsterType zBossType)
	{
		mLevel = zLevel;
		mEnvironment = zEnvironment;
		mbDoomsday = zbDoomsday;
		mbBoss = zbBoss;
		mBossType = zBossType;
		mbMob = zbMob;

		float vWaves = cConstants.WaveBase + cConstants.WavePerLevel * zLevel;

		mWaves = (int)vWaves;


		if ( mbMob )
		{
			// mWaves / 2 is integer division, so this tests mWaves < 6: 5 waves become 2 waves of
			// 2, while 10 waves become 10 / 3 = 3 waves of 3.
			if ( Mathf.CeilToInt (mWaves / 2 ) < 3 )
			{
				mWaves = 2;
				mMobWaveSize = 2;
			}
			else
			{
				mWaves = Mathf.CeilToInt (mWaves / 3);
				mMobWaveSize = 3;
			}
		}

		if ( mEnvironment == cMonsterManual.eMonsterEnvironment.test )
		{
			// Extra waves for testing environment
			mWaves *= 3;
		}

		mMonsters = new cDude[ mWaves ];

		// Fill with monsters of this environment
		for ( int i = 0; i < mMonsters.Length; i++ )
		{
			mMonsters[i] = cMonsterManual.Instance.GetRandomMonster (mLevel, zEnvironment, false);
		}
	}

	// Endless mode quests
	public cQuest( bool zbEndless, bool zbTutorial = false, bool zbDaily = false )
	{
		mbEndless = zbEndless;
		mbTutorial = zbTutorial;
		mbDaily = zbDaily;

		if ( mbTutorial )
		{
			mEnvironment = cMonsterManual.eMonsterEnvironment.castle;
			mWaves = 3;
			mMonsters = new cDude[ 3 ];

			mMonsters[0] = cMonsterManual.Instance.GetMonster(cMonsterManual.eMonsterType.rat);
			mMonsters[1] = cMonsterManual.Instance.GetMonster(cMonsterManual.eMonsterType.rat);
			mMonsters[2] = cMonsterManual.Instance.GetMonster(cMonsterManual.eMonsterType.goblin);
		}
		else if( mbEndless )
		{
			mWaves = 0;
			mEndlessLevel = 1;
			mMonsters = new cDude[1];

			// Pick a random environment
			mEnvironment = (cMonsterManual.eMonsterEnvironment)UnityEngine.Random.Range(0,(int)cMonsterManual.eMonsterEnvironment.numEnvironments - 1);
		}
		else if( mbDaily )
		{
			float vWaves = cConstants.WaveBase + cConstants.WavePerLevel * (cPlayer.Instance.mLevel + 1);
			mWaves = (int)vWaves;
			mMonsters = new cDude[ mWaves ];
			mLevel = cPlayer.Instance.mLevel;

			// Pick an environment
			int vEnv = UnityEngine.Random.Range( 0, (int)cMonsterManual.eMonsterEnvironment.numEnvironments );


			// If daily environment is set, do that env
			if( cPlayer.Instance.mDailyEnvironment != cMonsterManual.eMonsterEnvironment.numEnvironments )
			{
				// numEnvironments means no daily environment is set; any other value overrides the
				// random pick.
				vEnv = (int)cPlayer.Instance.mDailyEnvironment;
			}

			// Walks forward, wrapping to 0, to the first environment with a nonzero frequency at
			// row mLevel - 1; if none of the numEnvironments qualifies, mEnvironment keeps its
			// default.
			for( int i = 0; i < (int)cMonsterManual.eMonsterEnvironment.numEnvironments ; i++ )
			{
				// Make sure environment has monsters at this level
				if( cMonsterManual.Instance.mMonsterFrequency[vEnv,mLevel - 1] == 0 )
				{
					vEnv++;
					if( vEnv == (int)cMonsterManual.eMonsterEnvironment.numEnvironments )
					{
						vEnv = 0;
					}

				}
				else
				{
					Debug.Log ("Daily Quest environment: " + (cMonsterManual.eMonsterEnvironment)vEnv);
					mEnvironment = (cMonsterManual.eMonsterEnvironment)vEnv;
					break;
				}
			}

			for( int i = 0; i < mMonsters.Length; i++ )
			{
				mMonsters[i] = cMonsterManual.Instance.GetRandomMonster( mLevel, mEnvironment, false );
			}
		}
	}
	
	/// <summary>
	/// On the final wave a boss quest returns the boss type and any other quest uses the array
	/// entry; non-final indices past the array's end fall back to the first monster.
	/// </summary>
	public cMonsterManual.eMonsterType GetMonsterType( int zWave )
	{
		// On final wave
		if( cQuestManager.Instance.mbFinalWave )
		{
			// Boss is final
			if( mbBoss )
			{
				cDude vMonster = cMonsterManual.Instance.GetMonsterByType( mBossType );
				return vMonster.mMonsterType;
			}
			else // Boss not final, read monster from array
				return mMonsters[zWave].mMonsterType;
		}

		// Not final wave
		if( zWave < mMonsters.Length )
			return mMonsters[ zWave ].mMonsterType;

		// Fall back if zWave is out of monsters
		return mMonsters[0].mMonsterType;
	}

	public int GetWaveSize( int zWave )
	{
		if( mbEndless )
		{
			mMonsters[0] = cMonsterManual.Instance.GetRandomMonster( (int)mEndlessLevel, cMonsterManual.eMonsterEnvironment.test, true ); // Just using test here to avoid an error
			Debug.Log ("Endless monster: " + mMonsters[0].name + " at level " + mEndlessLevel);
			// The float keeps fractional increases between waves and is capped at 50; mLevel takes
			// its truncated value.
			mEndlessLevel = Mathf.Min( 50f, mEndlessLevel + cConstants.EndlessLevelIncrease );
			zWave = 0; // Force only 1 wave
			mLevel = (int)mEndlessLevel;
		}
		else if( mbTutorial )
		{
			Debug.Log ("Tutorial quest wave " + zWave);
			// Tutorial waves spawn 1, 2 and 1 monsters; other indices fall through to the
			// monster's own wave size.
			if( zWave == 0 || zWave == 2 )
			{
				return 1;
			}
			else if( zWave == 1 )
			{
				return 2;
			}
		}
		else if( mbMob )
		{
			return mMobWaveSize;
		}

		int vWaveSize = mMonsters[ zWave ].mWaveSize;
		
		// Players below level 3 face at most 2 monsters per wave, e.g. a size of 4 becomes 2.
		if( cPlayer.Instance.mLevel < 3 )
		{
			vWaveSize = Mathf.Min( 2, vWaveSize );
		}

		return vWaveSize;
	}
}
