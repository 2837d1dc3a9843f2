using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton on the persistent Logic object. It builds the quest the player sets off on, spawns
/// its waves into the battle one monster at a time, and grants the quest when it is won.
/// </summary>
public class cQuestManager : MonoBehaviour
{
	public static cQuestManager Instance;

	public cQuest mQuest;
	/// <summary>
	/// Waves spawned so far, so during a battle it is the one-based number of the current wave.
	/// </summary>
	public int mWave;
	public int mNumWaves;
	public bool mbFinalWave;
	public bool mbSpawning;
	public bool mbEndText;
	public float mBossHealthMultiplier = 1.0f;
	public float mXPMultiplier = 1.0f;
	public string mQuestName;

	private int mAdventureIndex;
	private int mQuestIndex;
	private cNPCManager.eCharacterName[] mCharacterEnd;
	private List<cMonsterManual.eMonsterType> mSpawnList;
	private bool mbSpawnBoss;
	private int mSpawnLevel;
	private int mSpawnIndex;
	private float mSpawnTimer;

	void Awake()
	{
		Instance = this;
		mSpawnList = new List<cMonsterManual.eMonsterType>();
	}

	void Update()
	{
		// The rest of a wave arrives one monster every MonsterSpawnDelay seconds.
		if (mSpawnList.Count > 0)
		{
			mSpawnTimer -= Time.deltaTime;
			if (mSpawnTimer <= 0.0f)
			{
				SpawnNext();
			}
		}
	}

	public void CreateQuest(int zLevel, cMonsterManual.eMonsterEnvironment zEnvironment, bool zbDoomsday, bool zbBoss, bool zbMob, cMonsterManual.eMonsterType zBossType)
	{
		SetQuest(new cQuest(zLevel, zEnvironment, zbDoomsday, zbBoss, zbMob, zBossType));
	}

	public void CreateTutorialQuest()
	{
		SetQuest(new cQuest(false, true));
		mQuestName = cQuestName.Instance.GetRandomQuestName((cQuestName.eType)mQuest.mEnvironment, 1);
	}

	/// <summary>
	/// Returns the environment the daily quest was built for, so the map can show it.
	/// </summary>
	public cMonsterManual.eMonsterEnvironment CreateDailyQuest()
	{
		SetQuest(new cQuest(false, false, true));
		mQuestName = cText.Instance.Translate("uiDailyQuest");
		return mQuest.mEnvironment;
	}

	public void CreateEndlessQuest()
	{
		SetQuest(new cQuest(true));
		mQuestName = cText.Instance.Translate("uiChallengeMode");
	}

	private void SetQuest(cQuest zQuest)
	{
		mQuest = zQuest;
		mWave = 0;
		mNumWaves = mQuest.mWaves;
		mbFinalWave = false;
		mbSpawning = false;
		mbEndText = false;
		mBossHealthMultiplier = 1.0f;
		mAdventureIndex = -1;
		mQuestIndex = -1;
		mSpawnIndex = 0;
		mSpawnList.Clear();
	}

	/// <summary>
	/// Sets off on the tutorial quest, which belongs to no adventure.
	/// </summary>
	public void Embark()
	{
		Debug.Log("Embarking on " + mQuestName);
	}

	/// <summary>
	/// Sets off on quest zQuest of adventure zAdventure, keeping what the end of the quest needs
	/// once the map has gone: the indices, the adventure's end text and its speakers.
	/// </summary>
	public void Embark(int zAdventure, int zQuest, string zQuestName)
	{
		mAdventureIndex = zAdventure;
		mQuestIndex = zQuest;
		mQuestName = zQuestName;
		cAdventure lAdventure = cMapScreen.Instance.mAdventure[zAdventure];
		mbEndText = lAdventure.mbEndText;
		mCharacterEnd = lAdventure.mCharacterEnd;
		Embark();
	}

	/// <summary>
	/// Called through the Logic object when the battle starts. Taking a daily quest starts its
	/// timer again.
	/// </summary>
	public void StartGame()
	{
		mSpawnList.Clear();
		mbSpawning = false;
		if (mQuest.mbDaily)
		{
			cPlayer.Instance.mDailyQuestTime = System.DateTime.Now.ToFileTime() / 10000000;
			CloudPrefs.SetString("playerDailyQuestTime", cPlayer.Instance.mDailyQuestTime.ToString());
			cPlayer.Instance.UpdateDailyQuestTime();
		}
	}

	/// <summary>
	/// Starts the next wave and returns false when none is left; endless quests never run out. A
	/// boss quest's final wave is its boss alone, BossLevelBonus levels above the quest.
	/// </summary>
	public bool SpawnWave()
	{
		if (!mQuest.mbEndless && mWave >= mNumWaves)
		{
			return false;
		}
		int lIndex = mWave;
		mWave++;
		mbFinalWave = !mQuest.mbEndless && mWave >= mNumWaves;

		int lSize = mQuest.GetWaveSize(lIndex);
		// Endless quests keep their one rolled monster in slot 0.
		cMonsterManual.eMonsterType lType = mQuest.GetMonsterType(mQuest.mbEndless ? 0 : lIndex);
		mbSpawnBoss = mbFinalWave && mQuest.mbBoss;
		mSpawnLevel = mQuest.mLevel;
		if (mbSpawnBoss)
		{
			lSize = 1;
			mSpawnLevel += cConstants.BossLevelBonus;
		}
		Debug.Log("Wave " + mWave + "/" + mNumWaves + ": " + lSize + " x " + lType);

		for (int i = 0; i < lSize; i++)
		{
			mSpawnList.Add(lType);
		}
		mbSpawning = true;
		SpawnNext();
		return true;
	}

	private void SpawnNext()
	{
		cMonsterManual.Instance.SpawnMonster(mSpawnList[0], mSpawnIndex++, mSpawnLevel, false, mbSpawnBoss);
		mSpawnList.RemoveAt(0);
		mSpawnTimer = cConstants.MonsterSpawnDelay;
		mbSpawning = mSpawnList.Count > 0;
	}

	/// <summary>
	/// zLevel01 places the spawns within their own level range, 0 the lowest and 1 the highest; a
	/// value that is not a number counts as 0.
	/// </summary>
	public void SpawnOnDeath(cMonsterManual.eMonsterType zType, int zCount, float zLevel01)
	{
		cDude lMonster = cMonsterManual.Instance.GetMonsterByType(zType);
		if (float.IsNaN(zLevel01))
		{
			zLevel01 = 0.0f;
		}
		int lLevel = Mathf.RoundToInt(Mathf.Lerp(lMonster.mMinLevel, lMonster.mMaxLevel, zLevel01));
		for (int i = 0; i < zCount; i++)
		{
			cMonsterManual.Instance.SpawnMonster(zType, mSpawnIndex++, lLevel, false, false, true);
		}
	}

	/// <summary>
	/// Grants a won quest. A map quest is marked complete in its adventure and its score posted to
	/// its board; the tutorial and daily quests count toward progress only.
	/// </summary>
	public void CompleteQuest()
	{
		if (mAdventureIndex < 0)
		{
			cProgressManager.Instance.CompleteQuest(cPlayer.Instance.mDude.mHealth / cPlayer.Instance.mDude.mMaxHealth, mQuest.mLevel - cPlayer.Instance.mLevel, mQuest.mbDaily);
		}
		else
		{
			cPlayer.Instance.mbCompletedNewQuest = !cPlayer.Instance.HasCompletedQuest(mAdventureIndex, mQuestIndex);
			cPlayer.Instance.CompleteQuest(mAdventureIndex, mQuestIndex);
			// The map's board for this quest, as cLeaderboard.Init names it from the adventure's
			// number, which is this index plus one.
			cServerManager.Instance.PostLeaderboardScore("A" + mAdventureIndex.ToString("D3") + "Q" + mQuestIndex.ToString(), cPlayer.Instance.mScore);
		}
	}

	/// <summary>
	/// The adventure's ending lines, "adventure001End01" and on, spoken by its end characters in
	/// the way the map plays an adventure's start lines.
	/// </summary>
	public void DisplayEndText()
	{
		for (int i = 0; i < 5; i++)
		{
			string title = "adventure" + (mAdventureIndex + 1).ToString("D3") + "End" + (i + 1).ToString("D2");
			string line = cText.Instance.Translate(title);
			if (!cText.Instance.mbValidString)
			{
				break;
			}
			if (mCharacterEnd != null && mCharacterEnd.Length > i)
			{
				string name = cText.Instance.Translate(mCharacterEnd[i].ToString());
				int index = (int)mCharacterEnd[i];
				if (cNPCManager.Instance.mCharacterObj[index] != null)
				{
					cMessageManager.Instance.AddDialogue(new cDialogueData(line, name, cNPCManager.Instance.mCharacterObj[index]));
				}
				else
				{
					cMessageManager.Instance.AddDialogue(new cDialogueData(line, name, cNPCManager.Instance.GetSprite(mCharacterEnd[i])));
				}
			}
			else
			{
				cMessageManager.Instance.AddDialogue(new cDialogueData(line));
			}
		}
	}
}
