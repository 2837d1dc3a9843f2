/*
 * Drives the shop, the pack inventory, delivery and the Bag of Holding through handler presses,
 * the way their buttons would. Helpers either seed a save through CloudPrefs and restart into the
 * hub, or open the tutorial battle with chosen items. Each test then checks the live player state,
 * and usually the saved CloudPrefs keys too. Real-money purchases grant nothing unless the store
 * stub approves the next purchase of that product id first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>A saved hero of the given level and purse, every tutorial seen, started from the title into the hub.</summary>
	internal static void Town(int zLevel, int zGold, int zGems, params string[] zKeys)
	{
		// A fresh start comes first so that the seeded keys are written before the restart that
		// loads them.
		Play.Start();
		List<string> l = new List<string> { "saveVersion=1", "progressQuestsCompleted=3", "playerName=Tester", "playerCharacter=1", "playerLevel=" + zLevel,
			"playerPackSize=3", "playerSpellLength=3", "playerGold=" + zGold, "playerGems=" + zGems, "gearHelmLevel00=1", "gearRobeLevel00=1",
			"gearStaffLevel00=1", "gearOffhandLevel00=1", "playerFamiliar=9" };
		// Every tutorial flag is set, keyed by a two-digit index (tutorial00, tutorial01 and so
		// on), so no tutorial dialogue interrupts the test.
		for (int i = 0; i < (int)cTutorial.eType.numTutorials; i++) l.Add("tutorial" + i.ToString("D2") + "=1");
		// Extra keys are appended after the defaults, so a repeated key is written later and wins.
		l.AddRange(zKeys);
		// Each entry is split at '=', so a seeded value cannot itself contain '='.
		foreach (string kv in l) CloudPrefs.SetString(kv.Split('=')[0], kv.Split('=')[1]);
		CloudPrefs.SaveIfChanged();
		// This start without a reset reads back the save written just above.
		Play.Start(false);
		Go("cTitleScreen.StartGame", "Obvitix");
	}

	internal static void Go(string zHandler, string zScene)
	{
		Play.Press(zHandler);
		Play.Reach(zScene);
	}

	/// <summary>Presses a handler on the live component the predicate picks, as its wired button does.</summary>
	internal static void PressOn<T>(Predicate<T> zWhich, string zMethod, object zArg = null)
	{
		// The index is taken within Host.FindAll, so Host.Press can reach the same component among
		// several of one type.
		int i = Host.FindAll<T>().FindIndex(zWhich);
		Assert.True(i >= 0 && Host.Press(typeof(T).Name, zMethod, zArg, i), "No " + typeof(T).Name + " for " + zMethod);
		// Thirty frames let the pressed handler's UI settle before the caller asserts.
		Play.Frames(30);
	}

	/// <summary>The code's own requester is up with the given text; No closes it.</summary>
	internal static void Refused(string zKey)
	{
		Assert.True(cMessageDisplay.Instance.mbRequester, "no requester");
		Assert.Equal(cText.Instance.Translate(zKey), cMessageDisplay.Instance.mRequesterText.text);
		Play.Press("cMessageDisplay.RequesterNo");
	}

	/// <summary>
	/// Ordinary items are picked by type alone, with premium entries left out.
	/// </summary>
	static void Shop(cItem.eType zType) { PressOn<cShopButton>(b => b.mItem.mType == zType && !b.mItem.mbPremium, "Select"); }
	/// <summary>
	/// Premium entries carry the sentinel numItemTypes as their item type, so they are matched by
	/// premium type instead.
	/// </summary>
	static void Shop(cItem.ePremiumType zType) { PressOn<cShopButton>(b => b.mItem.mType == cItem.eType.numItemTypes && b.mItem.mPremiumType == zType, "Select"); }
	static int Materials() { int n = 0; foreach (int m in cPlayer.Instance.mMaterials) n += m; return n; }
	/// <summary>
	/// Sums the nine saved keys playerMaterial00 to playerMaterial08, which matches the nine types
	/// checked in the material test.
	/// </summary>
	static int SavedMaterials() { int n = 0; for (int i = 0; i < 9; i++) n += CloudPrefs.GetInt("playerMaterial" + i.ToString("D2")); return n; }

	/// <summary>The tutorial battle, waiting for the player's turn, with the given items in the pack.</summary>
	static void BattleWith(params cItem.eType[] zItems)
	{
		Play.Start();
		Play.NewHero(0, "Inv");
		// Dialogues are closed on every poll. The battle counts as ready only in the player-input
		// phase, with input unblocked, the board clear and a target chosen, within a limit of
		// 6000.
		Play.Until(() => { Play.CloseDialogues(); return cGame.Instance.mPhase == cGame.ePhase.playerInput && !cMessageDisplay.Instance.mbBlockInput && cGame.Instance.AllClear() && cGame.Instance.mTargetMonster != null; }, 6000);
		// Both the per-type count and the separate total are raised, since the pack keeps them
		// apart.
		foreach (cItem.eType t in zItems) { cPlayer.Instance.mInventory[(int)t]++; cPlayer.Instance.mNumItems++; }
	}

	[Fact]
	public void APotionFromThePackHealsInBattleAndABombEndsTheTurnOnTheTarget()
	{
		BattleWith(cItem.eType.healthPotion, cItem.eType.bomb);
		cDude lHero = cPlayer.Instance.mDude, lRat = cGame.Instance.mTargetMonster;
		// Health is set to 1 so that any heal shows as a rise.
		lHero.mHealth = 1;
		float lRatHealth = lRat.mHealth;
		Play.Press("cInventoryButton.Tap");
		Assert.True(cInventory.Instance.mbActive);
		Play.Press("cInventory.SelectItem", 0);
		// Cancelling a selected item keeps the inventory open; only the item choice is dropped.
		Play.Press("cInventory.CancelItem");
		Assert.True(cInventory.Instance.mbActive);
		Play.Press("cInventory.SelectItem", 0);
		Play.Press("cInventory.UseItem");
		Play.Frames(60);
		Assert.False(cInventory.Instance.mbActive);
		Assert.True(lHero.mHealth > 1);
		Assert.Equal(0, cPlayer.Instance.mInventory[(int)cItem.eType.healthPotion]);
		// Using a potion does not end the turn.
		Assert.Equal(cGame.ePhase.playerInput, cGame.Instance.mPhase);
		Play.Press("cInventoryButton.Tap");
		// With the potion gone, slot 0 now holds the bomb.
		Play.Press("cInventory.SelectItem", 0);
		Play.Press("cInventory.UseItem");
		// The bomb ends the turn at once, before any frames pass.
		Assert.NotEqual(cGame.ePhase.playerInput, cGame.Instance.mPhase);
		Play.Frames(120);
		// A destroyed Unity object compares equal to null, so a killed rat also passes.
		Assert.True(lRat == null || lRat.mHealth < lRatHealth);
		Assert.Equal(0, cPlayer.Instance.mNumItems);
		// Both items used count toward the progress total.
		Assert.Equal(2, cProgressManager.Instance.mItems);
		Play.NoExceptions();
	}

	[Fact]
	public void DeliveryFromLevelFourCostsAGemAndSafiaBringsThePotion()
	{
		BattleWith();
		cPlayer.Instance.mLevel = cConstants.UnlockDelivery - 1;
		cPlayer.Instance.mGems = 1;
		Play.Press("cInventoryButton.Tap");
		// One level short of UnlockDelivery, the delivery button stays hidden.
		Assert.False(cInventory.Instance.mDeliveryButtonObj.activeSelf);
		// With no item selected, cancel closes the inventory.
		Play.Press("cInventory.CancelItem");
		Assert.False(cInventory.Instance.mbActive);
		cPlayer.Instance.mLevel = cConstants.UnlockDelivery;
		Play.Press("cInventoryButton.Tap");
		Assert.True(cInventory.Instance.mDeliveryButtonObj.activeSelf);
		Play.Press("cInventory.Delivery");
		Play.Press("cDeliveryButton.Tap");
		// The delivered type is read from the first delivery button, so the test does not depend
		// on which item is offered.
		cItem.eType lType = Host.FindAll<cDeliveryButton>()[0].mItem;
		Play.Press("cInventory.DeliverItem");
		// The gem is spent when the order is placed, while the item count is still 0.
		Assert.Equal(0, cPlayer.Instance.mGems);
		Assert.Equal(0, cPlayer.Instance.mNumItems);
		// The item arrives only after the delivery plays out over 90 frames.
		Play.Frames(90);
		Assert.Equal(1, cPlayer.Instance.mInventory[(int)lType]);
		Assert.Equal(1, cPlayer.Instance.mNumItems);
		Assert.Equal(1, CloudPrefs.GetInt("playerInventory" + ((int)lType).ToString("D2")));
		Assert.False(cInventory.Instance.mDeliveryButtonObj.activeSelf);
		Play.NoExceptions();
	}

	[Fact]
	public void GoldBuysPotionsAndAPackAndShortGoldIsRefused()
	{
		// Worked prices: 550 gold buys a potion for 50, leaving 500. The large pack is then
		// refused, and the medium pack costs exactly the remaining 500.
		Town(6, 550, 0);
		Go("cObvitix.ToShop", "Store");
		Shop(cItem.eType.healthPotion);
		Play.Press("cStore.Buy");
		Assert.Equal(500, cPlayer.Instance.mGold);
		Assert.Equal(1, cPlayer.Instance.mInventory[(int)cItem.eType.healthPotion]);
		Assert.Equal(1, CloudPrefs.GetInt("playerInventory01"));
		Shop(cItem.eType.packLarge);
		Play.Press("cStore.Buy");
		Refused("requesterGold");
		// A refused purchase leaves the pack size unchanged at 3.
		Assert.Equal(3, cPlayer.Instance.mPackSize);
		Shop(cItem.eType.packMedium);
		Play.Press("cStore.Buy");
		Assert.Equal(0, cPlayer.Instance.mGold);
		Assert.Equal(4, cPlayer.Instance.mPackSize);
		Assert.Equal(4, CloudPrefs.GetInt("playerPackSize"));
		Shop(cItem.eType.packMedium);
		// With 0 gold left, the medium pack's Buy button is disabled instead of raising a
		// requester.
		Assert.False(cStore.Instance.mBuyButton.interactable);
		Play.Press("cStore.Cancel");
		Assert.False(cStore.Instance.mbItemInfo);
		Play.NoExceptions();
	}

	[Fact]
	public void AFullPackRefusesItemsAndSellingOneBackPaysHalfItsPrice()
	{
		// Two items of type 0 and one of type 1 fill the seeded pack size of 3.
		Town(6, 0, 0, "playerInventory00=2", "playerInventory01=1");
		Go("cObvitix.ToShop", "Store");
		Shop(cItem.eType.bomb);
		// A full pack disables Buy for any item.
		Assert.False(cStore.Instance.mBuyButton.interactable);
		// Opening the inventory from the store hides the item info panel.
		Play.Press("cInventory.Enable", true);
		Assert.False(cStore.Instance.mbItemInfo);
		Play.Press("cInventory.SelectItem", 0);
		// The use button shows a sale price of 12, which the test name calls half the item's
		// price.
		Assert.EndsWith("\n12", cInventory.Instance.mUseButtonText.text);
		Play.Press("cInventory.UseItem");
		Assert.Equal(12, cPlayer.Instance.mGold);
		Assert.Equal(1, cPlayer.Instance.mInventory[0]);
		// Selling one unit frees a pack slot, so the bomb becomes buyable again.
		Assert.Equal(2, cPlayer.Instance.mNumItems);
		Shop(cItem.eType.bomb);
		Assert.True(cStore.Instance.mBuyButton.interactable);
		Play.NoExceptions();
	}

	/// <summary>Quits and starts the game again on the same save folder; the title loads the saved player.</summary>
	static void Restart() { Play.Frames(1); Play.Start(false); }

	[Fact]
	public void AnInnEquipAGoldPouchBoughtWithGemsAndASaleSurviveARestart()
	{
		// A level-2 helm is seeded at gear index 1 next to the starting gear at index 0.
		Town(6, 0, 20, "gearHelmLevel01=2", "playerInventory00=1");
		Go("cObvitix.ToPlayerScreen", "Player Screen");
		Play.Press("cPlayerScreen.SelectGearSlot", 1);
		PressOn<cGearCard>(c => c.mType == cGear.eType.helm && c.mIndex == 1, "Select");
		Play.Press("cPlayerScreen.EquipButton");
		Restart();
		// The equipped index must come back from the save after a restart.
		Assert.Equal(1, cPlayer.Instance.mGearIndex[(int)cGear.eType.helm]);
		Go("cTitleScreen.StartGame", "Obvitix");
		Go("cObvitix.ToShop", "Store");
		Shop(cItem.ePremiumType.goldPouch);
		Play.Press("cStore.Buy");
		Restart();
		// The gold pouch turns 10 of the 20 gems into 500 gold.
		Assert.Equal(new[] { 500, 10 }, new[] { cPlayer.Instance.mGold, cPlayer.Instance.mGems });
		Go("cTitleScreen.StartGame", "Obvitix");
		Go("cObvitix.ToShop", "Store");
		Play.Press("cInventory.Enable", true);
		Play.Press("cInventory.SelectItem", 0);
		Play.Press("cInventory.UseItem");
		Restart();
		// The sale adds 12 to the 500, giving 512, and empties slot 0; both must persist.
		Assert.Equal(new[] { 512, 0 }, new[] { cPlayer.Instance.mGold, cPlayer.Instance.mInventory[0] });
		Play.NoExceptions();
	}

	[Fact]
	public void GemsBuyGoldAndMaterialsAndShortGemsAreRefused()
	{
		Town(6, 0, 60);
		Go("cObvitix.ToShop", "Store");
		Shop(cItem.ePremiumType.goldPouch);
		Play.Press("cStore.Buy");
		// The pouch costs 10 gems: 60 becomes 50, and gold goes from 0 to 500.
		Assert.Equal(500, cPlayer.Instance.mGold);
		Assert.Equal(50, cPlayer.Instance.mGems);
		Shop(cItem.ePremiumType.materialChest);
		Play.Press("cStore.Buy");
		// The material chest costs 45 gems: 50 becomes 5.
		Assert.Equal(5, cPlayer.Instance.mGems);
		// Each of the 50 falling materials shows the type it credits; the last ten come unshown.
		List<cMaterial> lShown = new List<cMaterial>();
		// Falling cMaterial objects are collected as they appear, without duplicates, until 50
		// have been seen.
		Play.Until(() => { foreach (cMaterial m in Host.FindAll<cMaterial>()) if (!lShown.Contains(m)) lShown.Add(m); return lShown.Count == 50; }, 600);
		// Each type's count in the player's materials must equal the number of shown materials of
		// that type, so materials are credited as they fall.
		for (int t = 0; t < 9; t++) Assert.Equal(cPlayer.Instance.mMaterials[t], lShown.FindAll(m => (int)m.mType == t).Count);
		// Both the live total and the saved total must reach 60.
		Play.Until(() => Materials() == 60 && SavedMaterials() == 60, 1200);
		Shop(cItem.ePremiumType.goldSack);
		Play.Press("cStore.Buy");
		// Five gems are short for the gold sack; its requester appears and nothing is spent.
		Refused("requesterGems");
		Assert.Equal(5, cPlayer.Instance.mGems);
		Assert.Equal(500, cPlayer.Instance.mGold);
		Play.NoExceptions();
	}

	[Fact]
	public void ShopScrollPositionIsRememberedAcrossVisits()
	{
		Town(6, 0, 0);
		Go("cObvitix.ToShop", "Store");
		// The first visit opens scrolled to the top, at 1.
		Assert.Equal(1f, cStore.Instance.mScrollRect.verticalNormalizedPosition);
		cStore.Instance.mScrollRect.verticalNormalizedPosition = 0.25f;
		Go("cNavTab.ToObvitix", "Obvitix");
		Go("cObvitix.ToShop", "Store");
		Assert.Equal(0.25f, cStore.Instance.mScrollRect.verticalNormalizedPosition);
	}

	[Fact]
	public void RealMoneyShowsStorePricesGrantsNothingUnpaidAndExactlyItsProductWhenPaid()
	{
		// The 5 gems and 100 gold are seeded so that an unwanted grant would show.
		Town(6, 100, 5);
		Go("cObvitix.ToShop", "Store");
		cShopButton lChest = Host.FindAll<cShopButton>().Find(b => b.mItem.mPremiumType == cItem.ePremiumType.gemChest);
		// The cost label shows the store's price string for the product and must not be empty.
		Assert.Equal(Purchaser.Instance.GetCost(Purchaser.eIAPType.gemChest), lChest.mCost.text);
		Assert.NotEqual("", lChest.mCost.text);
		Shop(cItem.ePremiumType.gemChest);
		Play.Press("cStore.Buy");
		Play.Frames(30);
		// Without approval the purchase grants nothing.
		Assert.Equal(5, cPlayer.Instance.mGems);
		// Approval applies only to the next purchase of the "gemchest" product.
		UnityEngine.Purchasing.Store.ApproveNextPurchase("gemchest");
		Shop(cItem.ePremiumType.gemChest);
		Play.Press("cStore.Buy");
		Play.Frames(30);
		// The approved chest adds 120 gems (5 becomes 125) and changes nothing else.
		Assert.Equal(125, cPlayer.Instance.mGems);
		Assert.Equal(100, cPlayer.Instance.mGold);
		Assert.False(cPlayer.Instance.mbCoinDoubler || cPlayer.Instance.mbLoyaltyCard || cPlayer.Instance.mbPatronMode);
		Assert.Equal(125, CloudPrefs.GetInt("playerGems"));
		Play.NoExceptions();
	}

	[Fact]
	public void TheCoinDoublerFirstOffersTheStarterPackWhichGrantsDoublerCardAndGems()
	{
		Town(6, 0, 0);
		Go("cObvitix.ToShop", "Store");
		Shop(cItem.ePremiumType.coinDoubler);
		Play.Press("cStore.Buy");
		// The first attempt at the coin doubler raises the starter-pack upsell instead of buying.
		Refused("requesterUpsellStarter");
		Shop(cItem.ePremiumType.coinDoubler);
		Play.Press("cStore.Buy");
		Play.Frames(30);
		// The second attempt, unapproved, still grants no doubler.
		Assert.False(cPlayer.Instance.mbCoinDoubler);
		UnityEngine.Purchasing.Store.ApproveNextPurchase("starterpack");
		Play.Press("cStore.SelectStarterPack");
		Play.Press("cStore.Buy");
		Play.Frames(30);
		// The starter pack grants the doubler, the loyalty card and 50 gems.
		Assert.True(cPlayer.Instance.mbCoinDoubler && cPlayer.Instance.mbLoyaltyCard);
		Assert.Equal(50, cPlayer.Instance.mGems);
		Assert.Equal(1, CloudPrefs.GetInt("playerCoinDoubler"));
		Shop(cItem.ePremiumType.starterPack);
		// The starter pack cannot be bought a second time.
		Assert.False(cStore.Instance.mBuyButton.interactable);
		Play.NoExceptions();
	}

	[Fact]
	public void RestorePurchasesRestoresNothingFromAnUnpaidStore()
	{
		// Level 11 is seeded for this test.
		Town(11, 0, 0);
		Go("cObvitix.ToShop", "Store");
		Shop(cItem.ePremiumType.loyaltyCard);
		Play.Press("cStore.Buy");
		Go("cNavTab.ToObvitix", "Obvitix");
		// Restoring from an unpaid store stub must grant no flags and no gems.
		Play.Press("cOptionsScreen.RestorePurchases");
		Play.Frames(30);
		Assert.False(cPlayer.Instance.mbLoyaltyCard || cPlayer.Instance.mbCoinDoubler || cPlayer.Instance.mbPatronMode);
		Assert.Equal(0, cPlayer.Instance.mGems);
		Play.NoExceptions();
	}

	[Fact]
	public void AShakeOfTheReadyBagAddsGemsGoldAndMaterialsThatSurviveARestart()
	{
		// A save time of 1 is far in the past in the seconds scale used by the next test.
		Town(cConstants.UnlockBagOfHolding, 0, 0, "playerBOHGems=3", "playerBOHGold=160", "playerBOHMaterials=14", "playerBOHTime=1");
		Go("cObvitix.ToShop", "Store");
		Play.Press("cBagOfHolding.Open");
		Play.Press("cBagOfHolding.Shake");
		int[] lBag = { cPlayer.Instance.mBOHGems, cPlayer.Instance.mBOHGold, cPlayer.Instance.mBOHMaterials };
		Assert.Equal(4, lBag[0]);
		// A single shake adds exactly 1 gem, 10 to 24 gold, and 1 to 3 materials.
		Assert.InRange(lBag[1], 170, 184);
		Assert.InRange(lBag[2], 15, 17);
		Restart();
		// The shaken amounts must survive the restart exactly.
		Assert.Equal(lBag, new[] { cPlayer.Instance.mBOHGems, cPlayer.Instance.mBOHGold, cPlayer.Instance.mBOHMaterials });
		Play.NoExceptions();
	}

	[Fact]
	public void TheBagOfHoldingOpensFromLevelFiveAndBuyingItKeepsWhatItCollected()
	{
		// ToFileTime counts 100-nanosecond ticks, so dividing by 10,000,000 gives seconds, and
		// subtracting 3600 gives one hour ago.
		long lHourAgo = DateTime.Now.ToFileTime() / 10000000 - 3600;
		Town(cConstants.UnlockBagOfHolding - 1, 0, 0, "playerBOHGems=3", "playerBOHGold=160", "playerBOHMaterials=14", "playerBOHTime=" + lHourAgo);
		Go("cObvitix.ToShop", "Store");
		Play.Press("cBagOfHolding.Open");
		// One level short of UnlockBagOfHolding, Open does not show the bag.
		Assert.False(cBagOfHolding.Instance.mbActive);
		cPlayer.Instance.mLevel = cConstants.UnlockBagOfHolding;
		Play.Press("cBagOfHolding.Open");
		Assert.True(cBagOfHolding.Instance.mbActive);
		// One hour of collection fills the bag to between 4% and 5%.
		Assert.InRange(cPlayer.Instance.mBOHRatio, 0.04f, 0.05f);
		// An unapproved buy closes the bag and grants nothing.
		Play.Press("cBagOfHolding.Buy");
		Assert.False(cBagOfHolding.Instance.mbActive);
		Assert.Equal(0, cPlayer.Instance.mGems);
		UnityEngine.Purchasing.Store.ApproveNextPurchase("bagofholding");
		Play.Press("cBagOfHolding.Buy");
		Assert.Equal(3, cPlayer.Instance.mGems);
		Assert.Equal(160, cPlayer.Instance.mGold);
		// After the purchase, the saved bag gold restarts at BOHGoldBase, while the 3 gems and 160
		// gold collected are paid out.
		Assert.Equal(cConstants.BOHGoldBase, CloudPrefs.GetInt("playerBOHGold"));
		Play.Frames(300);
		// The 14 collected materials arrive over the following frames.
		Assert.Equal(14, Materials());
	}
}
