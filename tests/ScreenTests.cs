/*
 * Drives the hub's screens (inn, workshop, alchemy, menagerie, spell screen, bestiary and
 * achievements) through the shared ShopTests helpers. Town seeds a level, gold, gems and save keys
 * written as "key=value", and Go presses a handler and waits for a scene. Each test checks the
 * player's in-memory values and the matching CloudPrefs entries that the screens write.
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
	static cPlayer P { get { return cPlayer.Instance; } }
	static void Town(int zLevel, int zGold, int zGems, params string[] zKeys) { ShopTests.Town(zLevel, zGold, zGems, zKeys); }
	static void Go(string zHandler, string zScene) { ShopTests.Go(zHandler, zScene); }
	static void Refused(string zKey) { ShopTests.Refused(zKey); }
	static void Card(cGear.eType zType, int zIndex) { ShopTests.PressOn<cGearCard>(c => c.mType == zType && c.mIndex == zIndex, "Select"); }
	/// <summary>
	/// The index is passed to Host.Press to choose which active object of that type is pressed. No
	/// argument is passed.
	/// </summary>
	static void Press(string zType, string zMethod, int zIndex) { Assert.True(Host.Press(zType, zMethod, null, zIndex)); Play.Frames(30); }
	static int Helm(int zIndex) { return cGearManager.Instance.GetGearLevel(cGear.eType.helm, zIndex); }
	static int Level(cFamiliar.eType zType) { return P.mFamiliarLevel[(int)zType]; }
	/// <summary>
	/// Builds a monster discovery save key with the monster number in three digits and the value 2.
	/// The bestiary test expects the value to become 1 once the monster is reviewed.
	/// </summary>
	static string Key(cMonsterManual.eMonsterType zType) { return "playerMonsterDiscovery" + ((int)zType).ToString("D3") + "=2"; }
	static void Monster(cMonsterManual.eMonsterType zType)
	{
		// Finds the bestiary button whose monster, looked up by the button's index in display
		// order, has the given type.
		ShopTests.PressOn<cMonsterButton>(b => cMonsterManual.Instance.GetMonsterInOrder(b.mIndex).mMonsterType == zType, "Select");
		Play.Frames(60);
	}
	static void Poke(int zTimes)
	{
		cGround g = cBestiary.Instance.mGround;
		for (int i = 0; i < zTimes; i++)
		{
			// Before each tap the test waits, up to 600 frames, for the ground's monster to be
			// idle, so every tap lands on a monster that can react.
			Play.Until(() => g.mDude != null && g.mDude.mState == cDude.eState.idle, 600);
			Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
			Input.SetMouse(p, true);
			Play.Frames(2);
			Input.SetMouse(p, false);
			Play.Frames(2);
		}
	}

	[Fact]
	public void TheInnEquipsACraftedHelmAndItsBackButtonReturnsToTown()
	{
		// Helm 1 is seeded as crafted. The level-2 helm card must stay disabled.
		Town(6, 0, 0, "gearHelmLevel01=2");
		Go("cObvitix.ToPlayerScreen", "Player Screen");
		Play.Press("cPlayerScreen.ToggleStats");
		Play.Press("cPlayerScreen.ToggleStats");
		// Slot 1 is the helm slot, as the helm cards that follow show.
		Play.Press("cPlayerScreen.SelectGearSlot", 1);
		Assert.False(Host.FindAll<cGearCard>().Find(c => c.mIndex == 2).mButton.interactable);
		Card(cGear.eType.helm, 1);
		Play.Press("cPlayerScreen.EquipButton");
		Assert.Equal(1, P.mGearIndex[(int)cGear.eType.helm]);
		// Once the selected helm is worn, Equip is disabled.
		Assert.False(cPlayerScreen.Instance.mEquipButton.interactable);
		Play.Press("cPlayerScreen.StyleUp");
		Play.Press("cPlayerScreen.SelectGearSlot", 2);
		Play.Press("cPlayerScreen.EquipButton");
		// Pressing Equip in the staff slot leaves staff 0 worn.
		Assert.Equal(0, P.mGearIndex[(int)cGear.eType.staff]);
		Card(cGear.eType.staff, 0);
		Assert.True(cPlayerScreen.Instance.mEquipButton.interactable);
		Play.Press("cPlayerScreen.CloseGearInfo");
		Go("cPlayerScreen.BackButton", "Obvitix");
		Assert.Equal(1, P.mGearIndex[(int)cGear.eType.helm]);
		Play.NoExceptions();
	}

	[Fact]
	public void TheWorkshopCraftsAHelmFromMaterialsAndGoldWearsItAndEquipSwapsBack()
	{
		// Starts with two scales, one ore and 2000 gold. Crafting helm 2 to level 1 costs 100 gold
		// and all three materials.
		Town(6, 2000, 0, "playerMaterial08=2", "playerMaterial00=1");
		Go("cObvitix.ToCrafting", "Workshop");
		Card(cGear.eType.helm, 2);
		Play.Press("cWorkshop.UseMaterial", 0);
		Play.Frames(30);
		Play.Press("cWorkshop.Cancel");
		// A material used and then cancelled comes back, so scales stay at 2.
		Assert.Equal(2, P.mMaterials[(int)cMaterial.eType.scales]);
		// A second scale still flying when Cancel is pressed is refunded once, not also put in the slot.
		Play.Press("cWorkshop.UseMaterial", 0);
		// Host.Press runs no frames, so this second use is still in flight when Cancel arrives.
		Host.Press("cWorkshop", "UseMaterial", 0);
		Play.Press("cWorkshop.Cancel");
		Assert.Equal(2, P.mMaterials[(int)cMaterial.eType.scales]);
		// The cancelled scale must not have been put into the helm's first upgrade slot either.
		Assert.Equal(0, P.mEquipUpgradeState[cGearManager.Instance.GetGear(cGear.eType.helm, 2).mGlobalIndex, 0]);
		// Uses with arguments 0, 0 and 1 spend both scales and the ore, as the later check that
		// they total zero shows.
		foreach (int slot in new[] { 0, 0, 1 }) Play.Press("cWorkshop.UseMaterial", slot);
		Play.Frames(30);
		Play.Press("cWorkshop.UpgradeGear");
		Assert.Equal(1, Helm(2));
		Assert.Equal(1900, P.mGold);
		Assert.Equal(0, P.mMaterials[(int)cMaterial.eType.scales] + P.mMaterials[(int)cMaterial.eType.ore]);
		Assert.Equal(1, CloudPrefs.GetInt("gearHelmLevel02"));
		Play.Frames(60);
		// After the upgrade finishes, the newly crafted helm 2 is worn.
		Assert.Equal(2, P.mGearIndex[(int)cGear.eType.helm]);
		Play.Press("cWorkshop.CloseCraftPanel");
		Card(cGear.eType.helm, 0);
		Play.Press("cWorkshop.Equip");
		Play.Frames(60);
		Assert.Equal(0, P.mGearIndex[(int)cGear.eType.helm]);
		Play.NoExceptions();
	}

	[Fact]
	public void UpgradesCostTheirLevelsGoldAndMaterialsUpToFiveAndShortfallsAreRefused()
	{
		// 3950 gold is 100 + 250 + 600 + 1000 + 2000, and 96 gems is 3 + 6 + 15 + 21 + 51. Both
		// reach zero after five levels, so every later request is refused.
		Town(6, 3950, 96);
		Go("cObvitix.ToCrafting", "Workshop");
		Card(cGear.eType.helm, 2);
		int[] lGold = { 100, 250, 600, 1000, 2000 }, lGems = { 3, 6, 15, 21, 51 };
		for (int l = 0; l < 5; l++)
		{
			int lHadGold = P.mGold, lHadGems = P.mGems;
			// Each level's missing materials are bought with that level's gem cost, then paid for
			// with its gold cost.
			Play.Press("cWorkshop.BuyMissingMaterials");
			Assert.Equal(lHadGems - lGems[l], P.mGems);
			Play.Press("cWorkshop.UpgradeGear");
			Play.Frames(60);
			Assert.Equal(l + 1, Helm(2));
			Assert.Equal(lHadGold - lGold[l], P.mGold);
		}
		// After level 5 the craft panel no longer stays open.
		Assert.False(cWorkshop.Instance.mCraftPanelObj.activeSelf);
		Play.Press("cWorkshop.CloseCraftPanel");
		Card(cGear.eType.helm, 3);
		Play.Press("cWorkshop.UpgradeGear");
		Refused("requesterGold");
		Play.Press("cWorkshop.BuyMissingMaterials");
		Refused("requesterGems");
		Play.Press("cWorkshop.UseMaterial", 0);
		Refused("requesterMaterials");
		Assert.Equal(0, Helm(3));
		Play.NoExceptions();
	}

	[Fact]
	public void TransmuteTurnsThreeOfAMaterialAndFiftyGoldIntoOneOfAnother()
	{
		// Four ore and 100 gold: one transmute leaves 1 ore, 1 bone and 50 gold, so a second
		// transmute is refused without taking gold.
		Town(6, 100, 0, "playerMaterial00=4");
		Go("cObvitix.ToCrafting", "Workshop");
		Play.Press("cWorkshop.AlchemyPanel");
		Press("cMaterialSelectButton", "Tap", 0);
		Press("cMaterialSelectButton", "Tap", 1);
		// With the inputs from taps 0 and 1 the transmute button stays disabled. Tap 3 is needed
		// before it can be used.
		Assert.False(cWorkshop.Instance.mTransmuteButton.interactable);
		Press("cMaterialSelectButton", "Tap", 3);
		Play.Press("cWorkshop.Transmute");
		Assert.Equal(1, P.mMaterials[(int)cMaterial.eType.ore]);
		Assert.Equal(1, P.mMaterials[(int)cMaterial.eType.bone]);
		Assert.Equal(50, P.mGold);
		Assert.Equal(1, CloudPrefs.GetInt("playerMaterial01"));
		Play.Press("cWorkshop.Transmute");
		Refused("requesterMaterials");
		Assert.Equal(50, P.mGold);
		Play.Press("cWorkshop.CloseAlchemyPanel");
		Play.NoExceptions();
	}

	[Fact]
	public void TheMenagerieAdoptsTheFirstFamiliarFeedsItToFiveAndSelectsAnother()
	{
		Town(6, 8000, 0, "playerMaterial02=20");
		Go("cObvitix.ToMenagerie", "Menagerie");
		Play.Frames(60);
		// The first buy adopts the cat for 500 gold, which leaves 7500.
		Play.Press("cMenagerie.Buy");
		Assert.Equal(cFamiliar.eType.cat, P.mFamiliarType);
		Assert.Equal(7500, P.mGold);
		// Levels 2 to 5 cost 1000 + 1500 + 2000 + 2500 gold, which leaves 500. They need 2 + 4 + 6
		// + 8 pelts, which uses all 20.
		for (int i = 0; i < 4; i++) Play.Press("cMenagerie.Buy");
		Assert.Equal(5, Level(cFamiliar.eType.cat));
		Assert.Equal(500, P.mGold);
		Assert.Equal(0, P.mMaterials[(int)cMaterial.eType.pelt]);
		ShopTests.PressOn<cMenagerieButton>(b => b.mType == cFamiliar.eType.owl, "Select");
		// Buying the owl raises it to level 1 but keeps the cat selected until Select is pressed.
		Play.Press("cMenagerie.Buy");
		Assert.Equal(1, Level(cFamiliar.eType.owl));
		Assert.Equal(cFamiliar.eType.cat, P.mFamiliarType);
		Play.Press("cMenagerie.Select");
		Assert.Equal(cFamiliar.eType.owl, P.mFamiliarType);
		Assert.Equal((int)cFamiliar.eType.owl, CloudPrefs.GetInt("playerFamiliar"));
		Play.Press("cMenagerie.HideMenu");
		Play.Press("cMenagerie.ShowMenu");
		Play.NoExceptions();
	}

	[Fact]
	public void FamiliarsCostFiveHundredTimesLevelAndTierAndFeedingNeedsTwiceTheLevelInFoodAndShortGoldLeadsToTheStore()
	{
		// Starts with the owl at level 1, one unit of material 03 and 20 pelts. Feeding the owl is
		// refused with the materials message.
		Town(6, 7000, 0, "playerFamiliar=2", "playerFamiliarLevel02=1", "playerMaterial03=1", "playerMaterial02=20");
		Go("cObvitix.ToMenagerie", "Menagerie");
		Play.Frames(60);
		Play.Press("cMenagerie.Buy");
		Refused("requesterMaterials");
		Assert.Equal(1, Level(cFamiliar.eType.owl));
		ShopTests.PressOn<cMenagerieButton>(b => b.mType == cFamiliar.eType.catsith, "Select");
		// The catsith's levels 1 to 3 cost 1000, 2000 and 3000 gold, which is 500 × level × 2.
		// Pelts go down by 0, 2 and 4.
		int[] lGold = { 6000, 4000, 1000 }, lPelt = { 20, 18, 14 };
		for (int l = 0; l < 3; l++)
		{
			Play.Press("cMenagerie.Buy");
			Assert.Equal(l + 1, Level(cFamiliar.eType.catsith));
			Assert.Equal(lGold[l], P.mGold);
			Assert.Equal(lPelt[l], P.mMaterials[(int)cMaterial.eType.pelt]);
		}
		// Level 4 would cost 4000 with only 1000 gold left, so the gold requester opens. Yes leads
		// to the store and changes no level or selection.
		Play.Press("cMenagerie.Buy");
		Assert.Equal(cText.Instance.Translate("requesterGold"), cMessageDisplay.Instance.mRequesterText.text);
		Go("cMessageDisplay.RequesterYes", "Store");
		Assert.False(P.mbToGold);
		Assert.Equal(3, Level(cFamiliar.eType.catsith));
		Assert.Equal(cFamiliar.eType.owl, P.mFamiliarType);
		Play.NoExceptions();
	}

	[Fact]
	public void AFamiliarAtTheMaximumLevelTakesNoMoreGoldOrFood()
	{
		Town(6, 3000, 0, "playerFamiliar=0", "playerFamiliarLevel00=5", "playerMaterial02=10");
		Go("cObvitix.ToMenagerie", "Menagerie");
		Play.Frames(60);
		// The cat is already at level 5, so Buy takes neither gold nor pelts.
		Play.Press("cMenagerie.Buy");
		Assert.Equal(5, Level(cFamiliar.eType.cat));
		Assert.Equal(new[] { 3000, 10 }, new[] { P.mGold, P.mMaterials[(int)cMaterial.eType.pelt] });
		Play.NoExceptions();
	}

	[Fact]
	public void SpellUpgradesCostGemsByLevelAndTierAndShortGemsAreRefused()
	{
		// Spell 4 is seeded as discovered with 5 gems. At tier 5 the first upgrade costs all 5
		// gems, and the next shows a cost of 10.
		Town(6, 0, 5, "playerSpellDiscovery004=2");
		Go("cObvitix.ToSpellScreen", "SpellScreen");
		Press("cSpellButton", "Select", 4);
		Assert.False(P.IsSpellNew(4));
		Assert.Equal(5, cSpellBook.Instance.GetSpellTier(4));
		Play.Press("cSpellScreen.UpgradeSpell");
		Assert.Equal(0, P.mGems);
		Assert.Equal(1, cSpellBook.Instance.mUpgradeLevel[4]);
		Assert.Equal(1, CloudPrefs.GetInt("playerSpellLevel004"));
		Assert.Equal("10", cSpellScreen.Instance.mUpgradeCostText.text);
		Play.Press("cSpellScreen.UpgradeSpell");
		Refused("requesterGems");
		Assert.Equal(1, cSpellBook.Instance.mUpgradeLevel[4]);
		Play.Press("cSpellScreen.Back");
		Play.NoExceptions();
	}

	[Fact]
	public void TheBestiaryMarksAMonsterReviewedShowsItsInfoAndATapPokesIt()
	{
		// The goblin is seeded as newly discovered. Viewing it sets its key to 1 and counts one
		// review.
		Town(6, 0, 0, Key(cMonsterManual.eMonsterType.goblin));
		Go("cObvitix.ToBestiary", "Bestiary");
		Monster(cMonsterManual.eMonsterType.goblin);
		Assert.False(P.IsMonsterNew(cMonsterManual.eMonsterType.goblin));
		Assert.Equal(1, cProgressManager.Instance.mReviewMonster);
		Assert.Equal(1, CloudPrefs.GetInt(Key(cMonsterManual.eMonsterType.goblin).Split('=')[0]));
		Play.Press("cBestiary.AttackInfo");
		Play.Press("cBestiary.ResistInfo");
		Play.Press("cBestiary.AttackInfo");
		// One tap counts one poke and leaves the monster damaged.
		Poke(1);
		Assert.Equal(1, cProgressManager.Instance.mPokes);
		Assert.Equal(cDude.eState.damaged, cBestiary.Instance.mGround.mDude.mState);
		Play.Press("cBestiary.Back");
		// Viewing the goblin again does not add a second review.
		Monster(cMonsterManual.eMonsterType.goblin);
		Assert.Equal(1, cProgressManager.Instance.mReviewMonster);
		Play.NoExceptions();
	}

	[Fact]
	public void AnAchievementUnlockedByItsCounterIsClaimedForItsGemsOnce()
	{
		// Six ore and 100 gold are enough for two transmutes at 50 gold each. The first transmute
		// unlocks the transmute achievement.
		Town(6, 100, 0, "playerMaterial00=6");
		int lTransmute = (int)cProgressManager.eAchievementType.achievementTransmute;
		int lGems = cProgressManager.Instance.mGemValue[lTransmute];
		Go("cObvitix.ToCrafting", "Workshop");
		Play.Press("cWorkshop.AlchemyPanel");
		Press("cMaterialSelectButton", "Tap", 0);
		Press("cMaterialSelectButton", "Tap", 3);
		Play.Press("cWorkshop.Transmute");
		Assert.Equal(1, cProgressManager.Instance.mAchievement[lTransmute]);
		Assert.True(cStatusPanel.Instance.mAchievementsPip.activeSelf);
		Go("cStatusPanel.ToAchievements", "Achievements");
		// Exactly one panel shows both a claim button and claim text.
		Assert.Single(Host.FindAll<cAchievementPanel>().FindAll(a => a.mClaimButton.gameObject.activeSelf && a.mClaimText.gameObject.activeInHierarchy));
		Assert.Single(Host.FindAll<cAchievementPanel>().FindAll(a => a.mClaimText.gameObject.activeInHierarchy));
		ShopTests.PressOn<cAchievementPanel>(a => a.mType == (cProgressManager.eAchievementType)lTransmute, "Claim");
		Assert.Equal(lGems, P.mGems);
		// After the claim the achievement's saved state is 2, and the status pip goes away.
		Assert.Equal(2, CloudPrefs.GetInt("progressAchievements" + lTransmute.ToString("D2")));
		Assert.False(cStatusPanel.Instance.mAchievementsPip.activeSelf);
		Go("cStatusPanel.Back", "Workshop");
		Play.Press("cWorkshop.AlchemyPanel");
		Press("cMaterialSelectButton", "Tap", 0);
		Press("cMaterialSelectButton", "Tap", 3);
		Play.Press("cWorkshop.Transmute");
		Go("cStatusPanel.ToAchievements", "Achievements");
		// A second transmute creates no new claim, and the gem total stays the same.
		Assert.Empty(Host.FindAll<cAchievementPanel>().FindAll(a => a.mClaimButton.gameObject.activeSelf || a.mClaimText.gameObject.activeInHierarchy));
		Assert.Equal(lGems, P.mGems);
		Play.NoExceptions();
	}
}
