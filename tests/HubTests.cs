/*
 * Drives the town hub for a returning player: which building signs show and open by level, the tip
 * character, the one-per-visit unlock dialogue, the defeat and death tutorials after a lost quest,
 * and the reminder dialogues. Hub saves a prepared player, restarts into the hub, and waits
 * through Ready until it takes input. ToMap and FirstQuest are shared with the cloud tests.
 * Reminder counts are read by reflection from a private array, so a test edits them in place and
 * the next hub load reacts to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HubTests
{
	/// <summary>A tutorial winner at zLevel (all tutorials viewed if zbSeen), set up, saved, back in town after a restart.</summary>
	static void Hub(int zLevel, bool zbSeen = true, Action zSetup = null)
	{
		// zSetup runs after the level is set, so it can change other progress. zbSeen false leaves
		// tutorials unviewed, so unlock dialogues appear.
		Play.Returning("Vet", () => { cPlayer.Instance.mLevel = zLevel; if (zSetup != null) zSetup(); }, zbSeen);
		Play.Press("cTitleScreen.StartGame");
		Play.Until(() => Host.SceneName == "Obvitix");
		// Ready waits until the fade ends and the hub either shows a dialogue or accepts taps,
		// then lets 5 more frames pass.
		Ready();
	}

	/// <summary>Waits for the fade-in to end and the hub to take taps or show a dialogue.</summary>
	static void Ready() { Play.Until(() => !cTransitionManager.Instance.mbActive && (cMessageDisplay.Instance.mbDialogue || !cMessageDisplay.Instance.mbBlockInput)); Play.Frames(5); }

	/// <summary>
	/// Signs are found by GameObject name; an unknown name gives null.
	/// </summary>
	static GameObject Sign(string zName) { return Array.Find(cObvitix.Instance.mSignObj, o => o.name == zName); }

	static string[] ActiveSigns() { return cObvitix.Instance.mSignObj.Where(o => o.activeSelf).Select(o => o.name).ToArray(); }

	/// <summary>
	/// Tutorial flags are saved as "tutorial" plus the type number in two digits, so type 7 is
	/// tutorial07. A value of 0 marks it unviewed.
	/// </summary>
	static void Unseen(params cTutorial.eType[] zTypes) { foreach (cTutorial.eType t in zTypes) CloudPrefs.SetInt("tutorial" + ((int)t).ToString("D2"), 0); }

	internal static void ToMap() { Play.Press("cObvitix.ToMap"); Play.Reach("Map"); Play.CloseDialogues(); }

	/// <summary>Taps the first quest of the first adventure twice, into the battle.</summary>
	internal static void FirstQuest()
	{
		Play.Press("cMapScreen.SelectAdventure", 0);
		Play.CloseDialogues();
		// The button is found by its quest index, not its place in the list. The first tap selects
		// the quest and the second starts it.
		for (int i = 0; i < 2; i++) Assert.True(Host.Press("cQuestButton", "Select", null, Host.FindAll<cQuestButton>().FindIndex(b => b.mIndex == 0)));
		Play.Until(() => Host.SceneName == "Game");
	}

	static void LoseAQuest() { ToMap(); FirstQuest(); Play.Lose(); Play.Until(() => Host.SceneName == "Obvitix"); Ready(); }

	/// <summary>
	/// GetValue returns the array itself, not a copy, so writes to it change the reminder counts
	/// directly.
	/// </summary>
	static int[] Reminders() { return (int[])typeof(cReminder).GetField("mReminderCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cReminder.Instance); }

	static List<cDialogueData> Lines { get { return cMessageManager.Instance.mDialogueList; } }
	/// <summary>
	/// Gives the first queued line's text, or null when no dialogue is queued.
	/// </summary>
	static string Dialogue() { return Lines.Count > 0 ? Lines[0].mText : null; }

	[Fact]
	public void EachSignTappedOpensItsBuildingAndTheMapIsPressed()
	{
		// The level and two started quests open every sign tested. Each sign is tapped by a drag,
		// must load its scene, and the hub is reloaded for the next sign.
		Hub(cConstants.UnlockQuests[5], true, () => cProgressManager.Instance.mQuestsStarted = 2);
		string[,] lSigns = { { "SignInn", "Player Screen" }, { "SignShop", "Store" }, { "SignBestiary", "Bestiary" },
			{ "SignSpells", "SpellScreen" }, { "SignCrafting", "Workshop" }, { "SignMenagerie", "Menagerie" } };
		for (int i = 0; i < lSigns.GetLength(0); i++)
		{
			Play.Drag(Sign(lSigns[i, 0]).transform);
			// The lambda reads i when it runs, which is safe because Until returns before i
			// changes.
			Play.Until(() => Host.SceneName == lSigns[i, 1], 120);
			Play.Load("Obvitix");
			Play.CloseDialogues();
			Ready();
		}
		ToMap();
		Play.NoExceptions();
	}

	[Fact]
	public void SignsUnlockByLevelOrCheatModeAndALockedSignRefusesATap()
	{
		// At the third unlock level only the inn and bestiary signs show, and a tap on the locked
		// spells sign leaves the scene unchanged.
		Hub(cConstants.UnlockQuests[2]);
		Assert.Equal(new[] { "SignInn", "SignBestiary" }, ActiveSigns());
		Play.Drag(Sign("SignSpells").transform);
		Play.Frames(60);
		Assert.Equal("Obvitix", Host.SceneName);
		// Two started quests adds the shop sign at the same level.
		cProgressManager.Instance.mQuestsStarted = 2;
		Play.Load("Obvitix");
		Assert.Equal(new[] { "SignInn", "SignShop", "SignBestiary" }, ActiveSigns());
		// Cheat mode shows all six signs even at level 1; without it, level 1 shows only the inn.
		cPlayer.Instance.mLevel = 1;
		cPlayer.Instance.mbCheatMode = true;
		Play.Load("Obvitix");
		Assert.Equal(6, ActiveSigns().Length);
		cPlayer.Instance.mbCheatMode = false;
		Play.Load("Obvitix");
		Assert.Equal(new[] { "SignInn" }, ActiveSigns());
	}

	[Fact]
	public void TheTipRatGivesARandomTipWhenTapped()
	{
		Hub(1);
		cTapTip lRat = cObvitix.Instance.mRatTip;
		// Waits until the rat has picked a tip, which must be one of the 21 general tips.
		Play.Until(() => lRat.mName != "", 10 * 60 + 10);
		Assert.Contains(lRat.mName, Enumerable.Range(1, 21).Select(i => cText.Instance.Translate("tipGeneral" + i.ToString("D2"))));
		Play.Drag(lRat.transform);
		Assert.True(cMessageDisplay.Instance.mbDialogue);
		Assert.Equal(lRat.mName, Dialogue());
		Assert.Equal("Jeff", Lines[0].mName);
		// The tip count goes up only after the dialogue closes and a couple of frames pass.
		Assert.Equal(0, cProgressManager.Instance.mTipRat);
		Play.CloseDialogues();
		Play.Frames(2);
		Assert.Equal(1, cProgressManager.Instance.mTipRat);
		Play.NoExceptions();
	}

	[Fact]
	public void OneUnlockDialogueAVisitAndClosingItOpensTheBuilding()
	{
		// With tutorials unseen at the fourth unlock level, one unlock dialogue shows per visit.
		// The bestiary comes first, and closing it opens the bestiary and marks it viewed. The
		// next hub load shows the spell unlock.
		Hub(cConstants.UnlockQuests[3], false);
		Assert.Equal(cText.Instance.Translate("tutorialBestiaryUnlock"), Dialogue());
		Assert.Single(Lines);
		Play.CloseDialogues();
		Play.Until(() => Host.SceneName == "Bestiary", 120);
		Assert.True(cTutorial.Instance.HasViewed(cTutorial.eType.BestiaryUnlock));
		Ready();
		Play.CloseDialogues();
		Play.Load("Obvitix");
		Assert.Equal(cText.Instance.Translate("tutorialSpellUnlock"), Dialogue());
		Play.CloseDialogues();
		Play.Until(() => Host.SceneName == "SpellScreen", 120);
		Play.NoExceptions();
	}

	[Fact]
	public void ALostQuestGivesTheDefeatTutorialOnceThenTheDeathTips()
	{
		// The defeat tutorial and three death tips are marked unseen so both lost quests can show
		// them.
		Hub(cConstants.UnlockQuests[3], true, () => Unseen(cTutorial.eType.Defeat, cTutorial.eType.Death02, cTutorial.eType.Death03, cTutorial.eType.Death04));
		LoseAQuest();
		Assert.Equal(1, cProgressManager.Instance.mQuestsFailed);
		Assert.Equal(cText.Instance.Translate("tutorialDefeat"), Dialogue());
		Assert.Single(Lines);
		// Closing the defeat tutorial adds one health potion.
		int lPotions = cPlayer.Instance.mInventory[(int)cItem.eType.healthPotion];
		Play.CloseDialogues();
		Assert.Equal(lPotions + 1, cPlayer.Instance.mInventory[(int)cItem.eType.healthPotion]);
		// A reload shows no dialogue, so the defeat tutorial is given once.
		Play.Load("Obvitix");
		Assert.False(cMessageDisplay.Instance.mbDialogue);
		// A second loss queues the three death tips, in order, as separate lines.
		LoseAQuest();
		Assert.Equal(new[] { "Death02", "Death03", "Death04" }.Select(t => cText.Instance.Translate("tutorial" + t)), Lines.Select(d => d.mText));
		Play.NoExceptions();
	}

	[Fact]
	public void AReminderComesAfterFourStartsBelowLevelFifteenAndTheLoyaltyOneAtAnyLevel()
	{
		// This level stays below 15. Workshop and shop counts of 4 each earn a reminder on the
		// next load, but only the workshop one shows; it resets its own count to 0 and the shop
		// count stays at 4.
		Hub(cConstants.UnlockQuests[4] + 1);
		int[] lCount = Reminders();
		lCount[(int)cReminder.eReminderType.Workshop] = 4;
		lCount[(int)cReminder.eReminderType.Shop] = 4;
		Play.Load("Obvitix");
		Assert.Equal(string.Format(cText.Instance.Translate("reminderWorkshop01"), "Vet"), Dialogue());
		Assert.Equal(cText.Instance.Translate("crafterParker"), Lines[0].mName);
		Assert.Equal(new[] { 0, 4 }, new[] { lCount[(int)cReminder.eReminderType.Workshop], lCount[(int)cReminder.eReminderType.Shop] });
		Play.CloseDialogues();
		Ready();
		// Going to the shop resets the shop count at once.
		Play.Press("cObvitix.ToShop");
		Assert.Equal(0, lCount[(int)cReminder.eReminderType.Shop]);
		Play.Until(() => Host.SceneName == "Store");
		lCount[(int)cReminder.eReminderType.Workshop] = 4;
		// At level 15 the workshop reminder no longer shows, even at a count of 4.
		cPlayer.Instance.mLevel = 15;
		Play.Load("Obvitix");
		Assert.Empty(Lines);
		lCount[(int)cReminder.eReminderType.UpgradeLoyalty] = 4;
		// The loyalty reminder shows at level 15 once the stamps are just over half the maximum.
		cPlayer.Instance.mStamps = cConstants.MaxStamps / 2 + 1;
		Play.Load("Obvitix");
		Assert.Equal(string.Format(cText.Instance.Translate("reminderLoyaltyCard"), "Vet"), Dialogue());
		Play.NoExceptions();
	}

}
