/*
 * Tests for the results screen after the tutorial quest. One checks that quest XP, gold and a
 * stamp are added and saved, and that a restart returns to the hub. Others cover the bonus for a
 * full stamp card, a quest with materials but no gold, and the XP and level rules.
 */
using UnityEngine;
using Xunit;

public class ResultsTests
{
	[Fact]
	public void ResultsAddTheQuestsXPGoldAndStampThenTheHubOpensAndASecondStartReturnsThere()
	{
		Play.Start();
		Play.NewHero(0, "Res");
		Play.Battle();
		Play.Until(() => Host.SceneName == "Results Screen");
		float lQuestXP = cPlayer.Instance.mQuestXP;
		int lGold = cPlayer.Instance.mGold + cPlayer.Instance.mQuestGold;
		Assert.True(lQuestXP > 0);
		Play.ThroughResults();
		// Level 1 needs 6 XP, so 8 quest XP would give level 2 with 2 XP left over, while 5 quest
		// XP would stay at level 1 with 5 XP.
		Assert.Equal(lQuestXP >= 6 ? 2 : 1, cPlayer.Instance.mLevel);
		Assert.Equal(lQuestXP >= 6 ? lQuestXP - 6 : lQuestXP, cPlayer.Instance.mXP, 2);
		Assert.Equal(lGold, cPlayer.Instance.mGold);
		Assert.Equal(1, cPlayer.Instance.mStamps);
		Assert.Equal(cPlayer.Instance.mLevel, CloudPrefs.GetInt("playerLevel"));
		Assert.Equal(1, CloudPrefs.GetInt("playerStamps"));
		Play.Start(false);
		Play.Press("cTitleScreen.StartGame");
		Play.Until(() => Host.SceneName == "Obvitix");
		Assert.Equal("Res", cPlayer.Instance.mName);
		Play.NoExceptions();
	}

	[Fact]
	public void AFullCardPaysItsBonusOnceAndStartsAgain()
	{
		Play.Start();
		// Stamps are set one short of full both in the save and in memory, so one quest fills the
		// card.
		CloudPrefs.SetInt("playerStamps", cConstants.MaxStamps - 1);
		Play.NewHero(2, "Card");
		cPlayer.Instance.mStamps = cConstants.MaxStamps - 1;
		int lGems = cPlayer.Instance.mGems;
		Play.Battle();
		Play.ThroughResults();
		Assert.Equal(0, cPlayer.Instance.mStamps);
		Assert.Equal(1, cPlayer.Instance.mBonusMana);
		Assert.Equal(lGems + cConstants.CardFullGems, cPlayer.Instance.mGems);
		Assert.Equal(0, CloudPrefs.GetInt("playerStamps"));
	}

	[Fact]
	public void AQuestWithNoGoldStillAddsItsMaterialsAndStamp()
	{
		Play.Start();
		Play.NewHero(1, "Ore");
		Play.Battle();
		Play.Until(() => Host.SceneName == "Results Screen");
		cPlayer p = cPlayer.Instance;
		// Once results are showing, quest gold is zeroed and a bone is added, so the stamp and
		// materials must still be paid without gold.
		p.mQuestGold = 0;
		p.mQuestMaterials.Add(cMaterial.eType.bone);
		int lBones = p.mMaterials[(int)cMaterial.eType.bone] + p.mQuestMaterials.FindAll(m => m == cMaterial.eType.bone).Count;
		Play.ThroughResults();
		Assert.Equal(lBones, p.mMaterials[(int)cMaterial.eType.bone]);
		Assert.Equal(1, p.mStamps);
	}

	[Fact]
	public void LevelsNeedOneMoreXPEachUnlockLongerSpellsAndStopAtFifty()
	{
		Play.Start();
		cPlayer p = cPlayer.Instance;
		p.mLevel = 1;
		// The XP needed for the next level is the level plus 5: 1 gives 6 and 10 gives 15.
		Assert.Equal(6, p.CalculateXPToNextLevel());
		p.mLevel = 10;
		Assert.Equal(15, p.CalculateXPToNextLevel());
		p.mLevel = cConstants.SpellUnlock4 - 1;
		p.LevelUp();
		Assert.Equal(4, p.mSpellLength);
		p.mLevel = cConstants.SpellUnlock6 - 1;
		p.LevelUp();
		Assert.Equal(6, p.mSpellLength);
		// At level 50, LevelUp changes neither the level nor the XP.
		p.mLevel = 50;
		p.mXP = 3;
		p.LevelUp();
		Assert.Equal(50, p.mLevel);
		Assert.Equal(3, p.mXP);
	}
}
