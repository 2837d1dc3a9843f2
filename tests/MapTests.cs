/*
 * Tests the adventure map for a returning player: starting quests with two taps and mana,
 * unlocking adventures, quests and bosses from saved completion bits, refills by tutorial, gems or
 * ads, interstitial ads, the daily quest and its timer, challenge mode and its score list, mana
 * regained over time, and the saved scroll position. Map saves a prepared player and restarts onto
 * the map. Completed writes completion bits and clears the player's loaded flag so the next map
 * load reads them. Mana times are saved as file-time ticks; daily quest and ad times are saved in
 * seconds, the unit Now returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MapTests
{
	/// <summary>A tutorial winner at zLevel, all tutorials viewed, set up, saved, on the map after a restart.</summary>
	static void Map(int zLevel, Action zSetup = null)
	{
		Play.Returning("Vet", () => { cPlayer.Instance.mLevel = zLevel; if (zSetup != null) zSetup(); });
		Play.Press("cTitleScreen.StartGame");
		Play.Reach("Obvitix");
		ToMap();
	}

	static void ToMap() { Play.Press("cObvitix.ToMap"); Play.Reach("Map"); }

	/// <summary>Saved quest completion bits of an adventure, read again by the next map.</summary>
	static void Completed(int zAdventure, int zBits) { CloudPrefs.SetInt("playerAdventure" + zAdventure.ToString("D3"), zBits); cPlayer.Instance.mbLoadedAdventures = false; }

	static void Open(int zAdventure) { Play.Press("cMapScreen.SelectAdventure", zAdventure); Play.CloseDialogues(); }

	static void Tap(int zQuest)
	{
		// Finds the button by its quest index; the assert fails if the press did not reach it.
		// Thirty frames then pass.
		Assert.True(Host.Press("cQuestButton", "Select", null, Host.FindAll<cQuestButton>().FindIndex(b => b.mIndex == zQuest)));
		Play.Frames(30);
	}

	/// <summary>Taps the quest until it starts or a requester or dialogue stops it.</summary>
	static void Start(int zQuest) { for (int i = 0; i < 2 && Host.SceneName == "Map" && !cMessageDisplay.Instance.mbRequester && !cMessageDisplay.Instance.mbDialogue; i++) Tap(zQuest); }

	static void InGame() { Play.Until(() => Host.SceneName == "Game"); Play.Frames(2); }

	/// <summary>Sets off on the first quest of the first adventure.</summary>
	static void Quest() { Open(0); Start(0); InGame(); }

	/// <summary>
	/// Locked buttons are the ones that are not interactable; both lists are sorted quest indices.
	/// </summary>
	static int[] Locked() { return Buttons(b => !b.mButton.interactable); }

	static int[] Done() { return Buttons(b => b.mCompleteIcon.gameObject.activeSelf); }

	static int[] Buttons(Func<cQuestButton, bool> zWhich) { return Host.FindAll<cQuestButton>().Where(zWhich).Select(b => b.mIndex).OrderBy(i => i).ToArray(); }

	/// <summary>
	/// Gives the first queued line's text, or null when none is queued.
	/// </summary>
	static string Dialogue() { return cMessageManager.Instance.mDialogueList.Select(d => d.mText).FirstOrDefault(); }

	/// <summary>The seconds the map's daily timer shows, H:MM:SS.</summary>
	static int Countdown() { int[] t = Array.ConvertAll(cMapScreen.Instance.mDailyQuestTimerText.text.Split(':'), int.Parse); return t[0] * 3600 + t[1] * 60 + t[2]; }

	/// <summary>
	/// File time counts 100-nanosecond ticks, so dividing by 10,000,000 gives whole seconds.
	/// </summary>
	static long Now() { return DateTime.Now.ToFileTime() / 10000000; }

	/// <summary>
	/// Saves zero mana with the current time as its refill time, so the next read earns no refill.
	/// </summary>
	static void Empty() { cPlayer.Instance.mMana = 0; cPlayer.Instance.SaveMana(); CloudPrefs.SetString("playerManaTime", DateTime.Now.ToFileTime().ToString()); }

	[Fact]
	public void AQuestTappedTwiceStartsForOneManaAndIsMarkedDoneWhenWon()
	{
		// Selecting the first adventure queues its three opening lines. One tap selects quest 0
		// (level 1, woods) without leaving the map; a second tap starts it for one ManaCost.
		Map(10);
		Play.Press("cMapScreen.SelectAdventure", 0);
		Assert.Equal(cText.Instance.Translate("adventure001Start01"), Dialogue());
		Assert.Equal(3, cMessageManager.Instance.mDialogueList.Count);
		Play.CloseDialogues();
		Tap(0);
		Assert.Equal("Map", Host.SceneName);
		Assert.Equal(1, cQuestManager.Instance.mQuest.mLevel);
		Assert.Equal(cMonsterManual.eMonsterEnvironment.woods, cQuestManager.Instance.mQuest.mEnvironment);
		string lName = Host.FindAll<cQuestButton>().Find(b => b.mIndex == 0).mName;
		Tap(0);
		InGame();
		Assert.Equal(cConstants.MaxMana - cConstants.ManaCost, cPlayer.Instance.mMana, 2);
		Assert.Equal(lName, cQuestManager.Instance.mQuestName);
		Play.Battle();
		Play.ThroughResults();
		// Winning sets bit 0 of the adventure's saved completion bits, so the value is 1.
		Assert.Equal(1, CloudPrefs.GetInt("playerAdventure000"));
		ToMap();
		Play.Press("cMapScreen.SelectAdventure", 0);
		Assert.False(cMessageDisplay.Instance.mbDialogue);
		// Quest 0 is done, quest 1 opens, and quests 2 to 4 stay locked.
		Assert.Equal(new[] { 0 }, Done());
		Assert.Equal(new[] { 2, 3, 4 }, Locked());
		Play.NoExceptions();
	}

	[Fact]
	public void AdventuresQuestsAndBossesUnlockByQuestsDone()
	{
		// 0b0111 marks quests 0 to 2 done, shown as 3/5. The second adventure asks for 2 more and
		// will not open, and quest 4 stays locked.
		Map(1, () => Completed(0, 0b0111));
		Assert.Equal("3/5", cMapScreen.Instance.mAdventure[0].mQuestStatusText.text);
		Assert.True(cMapScreen.Instance.mAdventure[1].mLockedSprite.gameObject.activeSelf);
		Play.Press("cMapScreen.SelectAdventure", 1);
		Assert.Equal(cText.Instance.Translate("uiQuestsRequired") + 2, Dialogue());
		Assert.False(cMapScreen.Instance.mbQuestGrid);
		Play.CloseDialogues();
		Open(0);
		Assert.Equal(new[] { 4 }, Locked());
		Assert.Equal(new[] { 0, 1, 2 }, Done());
		// Finishing all five quests in adventure 0 opens adventure 1. There, 0b1011 leaves quest 4
		// locked until 0b1111 completes quests 0 to 3.
		Completed(0, 0b11111);
		Completed(1, 0b1011);
		Play.Load("Map");
		Open(1);
		Assert.True(cMapScreen.Instance.mbQuestGrid);
		Assert.Equal(new[] { 4 }, Locked());
		Completed(1, 0b1111);
		Play.Load("Map");
		Open(1);
		Assert.Empty(Locked());
		Play.NoExceptions();
	}

	[Fact]
	public void AQuestTakesBonusManaBeforeMana()
	{
		// One bonus mana pays for the quest, leaving mana full.
		Map(10, () => cPlayer.Instance.mBonusMana = 1);
		Quest();
		Assert.Equal(0, cPlayer.Instance.mBonusMana);
		Assert.Equal(cConstants.MaxMana, cPlayer.Instance.mMana, 2);
	}

	[Fact]
	public void WithoutManaATutorialThenTenGemsRefillItOrTheGemShopOpens()
	{
		// With the ManaRestore02 tutorial unseen, 15 gems and no mana, the first try shows the
		// tutorial, which refills mana for free. The second try asks to spend gems and the refill
		// costs 10 (15 to 5). The third, with only 5 gems, sends the player to the gem store.
		Map(5, () => { CloudPrefs.SetInt("tutorial" + ((int)cTutorial.eType.ManaRestore02).ToString("D2"), 0); cPlayer.Instance.mGems = 15; Empty(); });
		Open(0);
		Start(0);
		Assert.False(cMapScreen.Instance.mbQuestGrid);
		Assert.Equal(cText.Instance.Translate("tutorialManaRestore02"), Dialogue());
		Play.CloseDialogues();
		Assert.Equal(cConstants.MaxMana, cPlayer.Instance.mMana, 2);
		Assert.True(cMapScreen.Instance.mbQuestGrid);
		Empty();
		Start(0);
		Assert.True(cMessageDisplay.Instance.mbRequester);
		Play.Press("cMessageDisplay.RequesterYes");
		Assert.Equal(5, cPlayer.Instance.mGems);
		Assert.Equal(cConstants.MaxMana, cPlayer.Instance.mMana, 2);
		Assert.Equal(2, cProgressManager.Instance.mManaRestore);
		Assert.True(cMapScreen.Instance.mbQuestGrid);
		Empty();
		Start(0);
		Play.Press("cMessageDisplay.RequesterYes");
		Play.Until(() => Host.SceneName == "Store");
		Assert.True(cPlayer.Instance.mbToGems);
		Assert.Equal(5, cPlayer.Instance.mGems);
		Play.NoExceptions();
	}

	[Fact]
	public void DecliningTheRefillOffersAnAdThatGivesOneManaWhenFinished()
	{
		Map(6, () => Empty());
		Open(0);
		try
		{
			// Each ad result is tried in turn. Declining the refill offers an ad, accepting plays
			// it, and only Finished grants one mana.
			foreach (ShowResult r in new[] { ShowResult.Skipped, ShowResult.Failed, ShowResult.Finished })
			{
				Advertisement.Result = r;
				Start(0);
				Play.Press("cMessageDisplay.RequesterNo");
				Assert.True(cMessageDisplay.Instance.mbRequester);
				Assert.True(cMessageDisplay.Instance.mInputBlocker.activeSelf);
				Play.Press("cMessageDisplay.RequesterYes");
				Assert.Equal(r == ShowResult.Finished ? 1 : 0, cPlayer.Instance.mMana, 2);
			}
		}
		finally { Advertisement.Result = ShowResult.Finished; }
		// The ad time is saved in seconds, within the last five.
		Assert.InRange(long.Parse(CloudPrefs.GetString("playerManaAdTime")), Now() - 5, Now());
		// An ad has just been watched, so declining now closes the requester with no second offer.
		Empty();
		Start(0);
		Play.Press("cMessageDisplay.RequesterNo");
		Assert.False(cMessageDisplay.Instance.mbRequester);
		Play.NoExceptions();
	}

	[Fact]
	public void AfterTheFirstBossAnAdPlaysEveryFewQuestsBeforeTheBattle()
	{
		// Finishing adventure 0 passes the first boss. With the countdown at 1, the next quest
		// plays an ad, resets the countdown to InterstitialGap and counts the ad. The following
		// quest only counts down by one.
		Map(10, () => { Completed(0, 0b11111); cPlayer.Instance.mInterstitial = 1; });
		Quest();
		Assert.Contains("Ads: show video -> Finished", Host.Log);
		Assert.Equal(cConstants.InterstitialGap, cPlayer.Instance.mInterstitial);
		Assert.Equal(1, cPlayer.Instance.mAdCount);
		Play.Load("Map");
		Quest();
		Assert.Equal(cConstants.InterstitialGap - 1, cPlayer.Instance.mInterstitial);
		Assert.Equal(1, cPlayer.Instance.mAdCount);
		try
		{
			Advertisement.Result = ShowResult.Skipped;
			Play.Load("Map");
			Quest();
			Assert.Equal(cConstants.InterstitialGap, cPlayer.Instance.mInterstitial);
			Assert.Equal(2, cPlayer.Instance.mAdCount);
		}
		finally { Advertisement.Result = ShowResult.Finished; }
		Play.NoExceptions();
	}

	[Fact]
	public void TheInterstitialCountdownRunsAfterTheFirstBossForNonPayers()
	{
		// Before adventure 0's boss is beaten, a check does not move the countdown. Afterwards
		// each check takes one off and returns true on reaching 0, so from 2 it gives false, then
		// true. Patron mode or the coin doubler makes a check return false without counting.
		Play.Start();
		cPlayer p = cPlayer.Instance;
		p.mInterstitial = 1;
		Assert.False(p.CheckForInterstitial());
		Assert.Equal(1, p.mInterstitial);
		Completed(0, 0b11111);
		p.SetNumAdventures(4);
		p.mInterstitial = 2;
		Assert.False(p.CheckForInterstitial());
		Assert.True(p.CheckForInterstitial());
		Assert.Equal(0, p.mInterstitial);
		p.mbPatronMode = true;
		Assert.False(p.CheckForInterstitial());
		p.mbPatronMode = false;
		p.mbCoinDoubler = true;
		Assert.False(p.CheckForInterstitial());
		Assert.Equal(0, p.mInterstitial);
		p.mbCoinDoubler = false;
	}

	[Fact]
	public void TheDailyQuestIsFreeAndStartsItsTimer()
	{
		// The daily quest button shows from DailyQuestLevel. Cancelling and then pressing start
		// stays on the map. Starting it for real spends no mana and saves the start time in
		// seconds.
		Map(cConstants.DailyQuestLevel);
		Assert.True(cMapScreen.Instance.mDailyQuestButton.activeSelf);
		Play.Press("cMapScreen.DailyQuest");
		Play.Press("cMapScreen.CancelSpecialQuest");
		Play.Press("cMapScreen.StartSpecialQuest");
		Assert.Equal("Map", Host.SceneName);
		Play.Press("cMapScreen.DailyQuest");
		Assert.True(cQuestManager.Instance.mQuest.mbDaily);
		Play.Press("cMapScreen.StartSpecialQuest");
		InGame();
		Assert.Equal(cConstants.MaxMana, cPlayer.Instance.mMana, 2);
		Assert.InRange(long.Parse(CloudPrefs.GetString("playerDailyQuestTime")), Now() - 5, Now());
		Play.Load("Map");
		// 82800 seconds is 23 hours, so the fresh timer shows close to that and a second daily
		// quest is refused.
		Assert.InRange(Countdown(), 82800 - 5, 82800);
		Play.Press("cMapScreen.DailyQuest");
		Play.Press("cMapScreen.StartSpecialQuest");
		Assert.Equal("Map", Host.SceneName);
		Play.NoExceptions();
	}

	[Fact]
	public void TheDailyTimerFillsOver23HoursFromLevelFive()
	{
		// A start 41400 seconds ago, half of 23 hours, gives a ratio of 0.5. Below the level the
		// button is hidden and the timer text is empty.
		Map(cConstants.DailyQuestLevel - 1, () => CloudPrefs.SetString("playerDailyQuestTime", (Now() - 41400).ToString()));
		Assert.False(cMapScreen.Instance.mDailyQuestButton.activeSelf);
		Assert.Equal(0.5f, cPlayer.Instance.mDailyQuestRatio, 2);
		Assert.Equal("", cMapScreen.Instance.mDailyQuestTimerText.text);
		cPlayer.Instance.mLevel = cConstants.DailyQuestLevel;
		Play.Load("Map");
		Assert.True(cMapScreen.Instance.mDailyQuestButton.activeSelf);
		Assert.InRange(Countdown(), 41400 - 5, 41400);
		// Two full periods ago clamps the ratio to 1 and clears the text; a start time in the
		// future clamps it to 0.
		cPlayer.Instance.mDailyQuestTime = Now() - 2 * 82800;
		Play.Frames(1);
		Assert.Equal(1f, cPlayer.Instance.mDailyQuestRatio);
		Assert.Equal("", cMapScreen.Instance.mDailyQuestTimerText.text);
		cPlayer.Instance.mDailyQuestTime = Now() + 60;
		Play.Frames(1);
		Assert.Equal(0f, cPlayer.Instance.mDailyQuestRatio);
	}

	[Fact]
	public void ChallengeModeFromLevelSevenRecordsItsScoreAndShowsTheBoard()
	{
		// The challenge mode button shows only from ChallengeModeLevel.
		Map(cConstants.ChallengeModeLevel - 1);
		Assert.False(cMapScreen.Instance.mChallengeModeButton.activeSelf);
		cPlayer.Instance.mLevel = cConstants.ChallengeModeLevel;
		Play.Load("Map");
		Assert.True(cMapScreen.Instance.mChallengeModeButton.activeSelf);
		Challenge();
		Play.Until(() => cGame.Instance.mPhase == cGame.ePhase.endlessResults);
		cPlayer p = cPlayer.Instance;
		// A challenge run spends no mana. Its score lands in the ten-slot list at
		// mChallengeScoreIndex and as the progress record, and the board opens.
		Assert.Equal(cConstants.MaxMana, p.mMana, 2);
		Assert.InRange(p.mChallengeScoreIndex, 0, 9);
		Assert.Equal(p.mScore, p.mChallengeScores[p.mChallengeScoreIndex]);
		Assert.Equal(p.mScore, cProgressManager.Instance.mChallengeModeScore);
		Assert.True(cLeaderboard.Instance.mbActive);
		Play.Press("cLeaderboard.Close");
		// Closing the board leads to the results screen if XP was earned, otherwise to the map.
		Play.Until(() => Host.SceneName == (p.mQuestXP > 0 ? "Results Screen" : "Map"));
		Play.NoExceptions();
	}

	[Fact]
	public void ChallengeScoresKeepTheTenBestBestFirst()
	{
		Play.Start();
		cPlayer p = cPlayer.Instance;
		// The list keeps the best first. A score above the top goes to index 0, pushes the last
		// one off, and index 0 is saved as leaderboard00. A score equal to the old third, now at
		// index 3, goes to index 4, after it. A score equal to the last never enters, and the
		// index is -1.
		int[] lOld = (int[])p.mChallengeScores.Clone();
		p.mScore = lOld[0] + 1;
		p.AddChallengeScore();
		Assert.Equal(0, p.mChallengeScoreIndex);
		Assert.Equal(new[] { p.mScore }.Concat(lOld.Take(9)), p.mChallengeScores);
		Assert.Equal(p.mScore, CloudPrefs.GetInt("leaderboard00"));
		p.mScore = lOld[2];
		p.AddChallengeScore();
		Assert.Equal(4, p.mChallengeScoreIndex);
		p.mScore = p.mChallengeScores[9];
		p.AddChallengeScore();
		Assert.Equal(-1, p.mChallengeScoreIndex);
	}

	[Fact]
	public void ManaRefillsOneEveryFifteenMinutesUpToFour()
	{
		Map(1);
		// A refill time 1800 seconds back, in ticks, earns two 15-minute refills, so 1 mana
		// becomes 3 and the saved time moves up to now.
		long lTicks = DateTime.Now.ToFileTime();
		CloudPrefs.SetFloat("playerMana", 1);
		CloudPrefs.SetString("playerManaTime", (lTicks - 1800 * 10000000L).ToString());
		Play.Load("Obvitix");
		Assert.Equal(3, cPlayer.Instance.mMana, 1);
		Assert.InRange(long.Parse(CloudPrefs.GetString("playerManaTime")), lTicks, DateTime.Now.ToFileTime());
		// Ten hours back is far past the cap, so mana fills to MaxMana.
		CloudPrefs.SetString("playerManaTime", (lTicks - 36000 * 10000000L).ToString());
		Play.Load("Map");
		Assert.Equal(cConstants.MaxMana, cPlayer.Instance.mMana);
		CloudPrefs.SetFloat("playerMana", 0);
		// With no saved refill time, zero mana is read as full.
		CloudPrefs.DeleteKey("playerManaTime");
		Play.Load("Obvitix");
		Assert.Equal(cConstants.MaxMana, cPlayer.Instance.mMana);
	}

	[Fact]
	public void CancelAdventureAndLeaveMapKeepTheScroll()
	{
		Map(1);
		Open(0);
		Tap(0);
		// Cancelling after a selection closes the quest grid.
		Play.Press("cMapScreen.CancelAdventure");
		Assert.False(cMapScreen.Instance.mbQuestGrid);
		Open(0);
		Tap(0);
		Assert.Equal("Map", Host.SceneName);
		cMapScreen.Instance.mScrollRect.verticalNormalizedPosition = 0.25f;
		// Escape leaves the map for the hub and saves the scroll as mapPos; opening the map again
		// restores it.
		Input.PressKey(KeyCode.Escape);
		Play.Until(() => Host.SceneName == "Obvitix");
		Assert.Equal(0.25f, CloudPrefs.GetFloat("mapPos"));
		Play.Frames(60);
		ToMap();
		Assert.Equal(0.25f, cMapScreen.Instance.mScrollRect.verticalNormalizedPosition);
		Play.NoExceptions();
	}

	/// <summary>Sets off in challenge mode and loses.</summary>
	static void Challenge()
	{
		Play.Press("cMapScreen.ChallengeMode");
		Play.Press("cMapScreen.StartSpecialQuest");
		Play.Until(() => Host.SceneName == "Game");
		Assert.True(cQuestManager.Instance.mQuest.mbEndless);
		Play.Lose();
	}
}
