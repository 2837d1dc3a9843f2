/*
 * Tracks which tutorial tips the player has seen and turns each unseen tip into a queued dialogue.
 * AddTutorial checks the viewed flags, picks how the tip is shown (item icon, sprite, speaking NPC
 * or plain text), fills in any runtime value such as the player's name, and hands the result to
 * cMessageManager, but it does not mark the tip as seen. Complete sets the flag, writes it to
 * CloudPrefs and runs any follow-up screen change or board highlight tied to that tip. All three
 * methods share the flag array, which Awake creates and fills from storage.
 */
using UnityEngine;

public class cTutorial : MonoBehaviour
{
	/// <summary>
	/// Each value's name, prefixed with tutorial, is its translation key, while its position is its
	/// save key, so renaming a value changes its text lookup and inserting or reordering values
	/// makes saved progress point at different tips. numTutorials stays last because it sizes the
	/// viewed array.
	/// </summary>
	public enum eType {
		Cast2Or3,
		Cast4,
		CastCombo,
		Cast5,
		CastSummon,
		PowerUp,

		ShopUnlock,
		Shop01,
		Shop02,
		Shop03,
		Boss,
		Defeat,
		LowHealth,
		NoPotions01,
		NoPotions02,
		FamiliarBreak,

		StatusEffectInfect,
		StatusEffectDoT,
		Doomsday,
		ToQuest,
		BestiaryUnlock,
		Bestiary01,
		Bestiary02,
		Obvitix01,
		Obvitix02,
		Obvitix03,
		MenagerieUnlock,
		Menagerie01,
		Menagerie02,
		Menagerie03,
		CraftingUnlock,
		Crafting01,
		Crafting02,
		Crafting03,
		Crafting04,
		Crafting05,
		Crafting06,
		SpellUnlock,
		Spell01,
		Spell02,
		Map01,
		Map02,
		ChallengeMode01,
		ChallengeMode02,
		Intro01,
		Intro02,
		Intro03,
		Intro04,
		Inventory,
		MonsterInfo01,
		MonsterInfo02,
		MonsterInfo03,
		MonsterAttacks01,
		MonsterAttacks02,
		MonsterResist01,
		MonsterResist02,
		Chain01,
		Chain02,
		Chain03,
		Chain04,
		Reversal01,
		Reversal02,
		Reversal03,
		Backfire01,
		Backfire02,
		Opposite01,
		Opposite02,
		Stamp01,
		Stamp02,
		SpellLength401,
		SpellLength402,
		SpellLengthCombo01,
		SpellLengthCombo02,
		SpellLength501,
		SpellLength502,
		SpellLength601,
		SpellLength602,
		PlayerScreen01,
		PlayerScreen02,
		PlayerScreen03,
		FullCard,
		FullCardPatron01,
		FullCardPatron02,
		ManaRestore01,
		ManaRestore02,
		Death02,
		Death03,
		Death04,
		Death05,
		Death06,
		Death07,
		Theft01,
		Achievements01,
		Achievements02,
		Alchemy01,
		Alchemy02,
		ToughQuest01,
		ToughQuest02,
		SpellDetail01,
		SpellDetail02,
		SpellComboDetail,

		Constrict01,
		DailyDungeon01,
		DailyDungeon02,
		DailyDungeon03,
		StatusBreak,
		Helm,
		Robes,
		Staff,
		Trinket,
		PotionUse01,
		PotionUse02,
		DailyQuest01,
		DailyQuest02,

		LimitBreak01,

		Purchase01,
		Purchase02,
		PatronMode01,
		PatronMode02,
		StarterPackReminder,
		Shop04,

		Delivery01,
		Delivery02,

		BagOfHolding01,
		BagOfHolding02,
		BagOfHolding03,
		GoodAttack,
		BadAttack,
		CheckBestiary,

		numTutorials
	};

	/// <summary>
	/// Assigned in Awake; if more than one instance wakes, the last one to do so is kept.
	/// </summary>
	public static cTutorial Instance;

	/// <summary>
	/// One flag per tutorial, indexed by the enum value; true once the tip is completed in this
	/// session or found in saved progress.
	/// </summary>
	public bool[] mbViewed;

	public Sprite mDoomsdaySprite;
	public Sprite mShopSprite;
	public Sprite mPediaSprite;
	public Sprite mQuestSprite;
	public Sprite mInventorySprite;
	public Sprite mStampSprite;
	public Sprite mMapPinSprite;
	public Sprite mChallengeModeSprite;
	public Sprite mDailyQuestSprite;

	//-----------------------------------------------------------
	// Awake:
	//-----------------------------------------------------------
	void Awake()
	{
		Instance = this;
		// Allocated and loaded in Awake so other objects can call HasViewed or AddTutorial from
		// their Start and find the saved progress.
		mbViewed = new bool[(int)eType.numTutorials];
		LoadProgress();
	}

	//-----------------------------------------------------------
	// Use this for initialization
	//-----------------------------------------------------------
	void Start () {
	}

	//-----------------------------------------------------------
	// Update is called once per frame
	//-----------------------------------------------------------
	void Update () {
	
	}

	//-----------------------------------------------------------
	// AddTutorial
	//-----------------------------------------------------------
	public bool AddTutorial(eType zType)
	{
		// Returns false without queueing anything when the tip was already completed or the player
		// is in demo mode. The flag is not set here, so until Complete runs, each repeated call
		// queues another dialogue for the same tip.
		if (!mbViewed[(int)zType] && !cPlayer.Instance.mbDemo) {

			// The enum name builds the translation key, e.g. Boss gives tutorialBoss; this differs
			// from the numbered key used for saving.
			string tutorialString = "tutorial" + zType.ToString();

			Debug.Log("Adding tutorial string: " + tutorialString);

			if (zType == eType.Boss) {
				// The Boss tip shows the antidote item and passes its item type along with the
				// icon.
				cItem itemData = cItemManager.Instance.mItem[(int)cItem.eType.antidote];

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), itemData.mIcon, itemData.mType, zType));
			} else if (zType == eType.Defeat || zType == eType.NoPotions02) {

				// Defeat and NoPotions02 show the health potion with its item type, while
				// NoPotions01 below passes only the potion's icon.
				cItem itemData = cItemManager.Instance.mItem[(int)cItem.eType.healthPotion];

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), itemData.mIcon, itemData.mType, zType));

			} else if (zType == eType.NoPotions01) {

				Sprite icon = cItemManager.Instance.mItem[(int)cItem.eType.healthPotion].mIcon;

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.FamiliarBreak) {

				// Uses the icon of the familiar the player currently has.
				Sprite icon = cFamiliarManager.Instance.GetIcon(cPlayer.Instance.mFamiliarType);

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.LimitBreak01) {

				// The glyph sprite and the summon name both come from the player's current summon
				// element, and string.Format puts that name into the {0} slot of the translated
				// text.
				Sprite icon = cGlyphManager.Instance.mGlyphSprite[(int)cPlayer.Instance.mSummonElement];
				tutorialString = string.Format(cText.Instance.Translate(tutorialString), cGlyphManager.Instance.GetSummonName(cPlayer.Instance.mSummonElement));

				cMessageManager.Instance.AddDialogue(new cDialogueData(tutorialString, icon, zType));

			} else if (zType == eType.Doomsday) {

				// Doomsday and ToQuest use sprites assigned on this component rather than ones
				// looked up from other managers.
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), mDoomsdaySprite, zType));

			} else if (zType == eType.Shop01  || zType == eType.Shop02 || zType == eType.Shop03 || zType == eType.Shop04
				|| zType == eType.BagOfHolding01 || zType == eType.BagOfHolding02 || zType == eType.BagOfHolding03) {

				// Tips in this group are spoken by an NPC: the character object and its translated
				// name are passed instead of an icon.
				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.shopkeeperMikkel];
				string name = cText.Instance.Translate("shopkeeperMikkel");

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));

			} else if (zType == eType.StarterPackReminder) {

				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.shopkeeperMikkel];
				string name = cText.Instance.Translate("shopkeeperMikkel");

				// Fills {0} in the translated text with the maximum starter pack level from
				// cConstants.
				tutorialString = string.Format(cText.Instance.Translate(tutorialString), cConstants.MaxStarterPackLevel.ToString());

				cMessageManager.Instance.AddDialogue(new cDialogueData(tutorialString, name, character, zType));

			} else if (zType == eType.Menagerie01 || zType == eType.Menagerie02 || zType == eType.Menagerie03) {

				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.beastkeeperOli];
				string name = cText.Instance.Translate("beastkeeperOli");

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));

			} else if (zType == eType.ToQuest) {

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), mQuestSprite, zType));

			} else if (zType == eType.ShopUnlock || zType == eType.BestiaryUnlock || zType == eType.CraftingUnlock || zType == eType.MenagerieUnlock || zType == eType.SpellUnlock) {

				// Starts at the shop icon, so ShopUnlock, which has no case of its own, uses it.
				int obviTixIndex = (int)cObvitix.eIconType.shop;
				switch (zType) {
					case eType.BestiaryUnlock: obviTixIndex = (int)cObvitix.eIconType.bestiary;		break;
					case eType.CraftingUnlock: obviTixIndex = (int)cObvitix.eIconType.crafting;		break;
					case eType.MenagerieUnlock: obviTixIndex = (int)cObvitix.eIconType.menagerie;	break;
					case eType.SpellUnlock: obviTixIndex = (int)cObvitix.eIconType.spells;			break;
				}

				Sprite icon = cObvitix.Instance.mIconSprite[obviTixIndex];

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.Bestiary01  || zType == eType.Bestiary02 || zType == eType.MonsterInfo01 || zType == eType.MonsterInfo02 || zType == eType.MonsterInfo03 
				|| zType == eType.MonsterAttacks01 || zType == eType.MonsterAttacks02 || zType == eType.MonsterResist01 || zType == eType.MonsterResist02  || zType == eType.GoodAttack
				|| zType == eType.BadAttack || zType == eType.CheckBestiary)
			{
				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.librarianStacey];
				string name = cText.Instance.Translate("librarianStacey");

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));

			} else if (zType == eType.Obvitix01 || zType == eType.Map01 || zType == eType.ChallengeMode01
				|| zType == eType.PlayerScreen01 || zType == eType.PlayerScreen02 || zType == eType.PlayerScreen03 || zType == eType.Theft01 || zType == eType.Constrict01
				|| zType == eType.Achievements01 || zType == eType.Achievements02 || zType == eType.ToughQuest01 || zType == eType.ToughQuest02|| zType == eType.PotionUse01
				|| zType == eType.Helm || zType == eType.Staff || zType == eType.Robes || zType == eType.Trinket || zType == eType.StatusEffectInfect || zType == eType.DailyDungeon01
				|| zType == eType.DailyQuest01)
			{
				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.adventurerMike];
				string name = cText.Instance.Translate("adventurerMike");

				// Only Obvitix01 in this group puts the player's name into {0}; Crafting01 and
				// Spell01 do the same within their own groups below.
				if (zType == eType.Obvitix01) {

					tutorialString = string.Format(cText.Instance.Translate(tutorialString), cPlayer.Instance.mName);
					cMessageManager.Instance.AddDialogue(new cDialogueData(tutorialString, name, character, zType));

				} else {
					cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));
				}

			} else if (zType == eType.Obvitix02) {

				// Obvitix02 and Obvitix03 take their icons from the same cObvitix icon table used
				// by the unlock tips above.
				Sprite icon = cObvitix.Instance.mIconSprite[(int)cObvitix.eIconType.inn];
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.Obvitix03) {

				Sprite icon = cObvitix.Instance.mIconSprite[(int)cObvitix.eIconType.map];
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.Map02) {

				// Map02, ChallengeMode02 and DailyQuest02 each use a sprite field of this
				// component.
				Sprite icon = mMapPinSprite;
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.ChallengeMode02) {

				Sprite icon = mChallengeModeSprite;
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.DailyQuest02) {

				Sprite icon = mDailyQuestSprite;
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.Crafting01  || zType == eType.Crafting02 || zType == eType.Crafting03 || zType == eType.Crafting05
				|| zType == eType.Crafting06 || zType == eType.Alchemy01 || zType == eType.Alchemy02)
			{
				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.crafterParker];
				string name = cText.Instance.Translate("crafterParker");

				if (zType == eType.Crafting01) {

					tutorialString = string.Format(cText.Instance.Translate(tutorialString), cPlayer.Instance.mName);
					cMessageManager.Instance.AddDialogue(new cDialogueData(tutorialString, name, character, zType));

				} else {
					cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));
				}

			} else if (zType == eType.Crafting04) {

				// Crafting04 is kept out of the crafter group and shows the workshop's alchemy
				// sprite instead of a speaking character.
				Sprite icon = cWorkshop.Instance.mAlchemySprite;

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));

			} else if (zType == eType.Spell01 || zType == eType.Spell02 || zType == eType.Chain01 || zType == eType.Chain02 || zType == eType.Chain03
				|| zType == eType.Reversal01 || zType == eType.Reversal02 || zType == eType.Backfire01 || zType == eType.Backfire02 || zType == eType.Opposite01
				|| zType == eType.Opposite02 || zType == eType.SpellLength401 || zType == eType.SpellLength402 || zType == eType.SpellLength501 || zType == eType.SpellLength502
				|| zType == eType.SpellLengthCombo01 || zType == eType.SpellLengthCombo02 || zType == eType.SpellLength601 || zType == eType.SpellLength602
				|| zType == eType.SpellDetail01 || zType == eType.SpellDetail02 || zType == eType.SpellComboDetail || zType == eType.StatusBreak)
			{
				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.sorcererGabrianna];
				string name = cText.Instance.Translate("sorcererGabrianna");

				if (zType == eType.Spell01) {

					tutorialString = string.Format(cText.Instance.Translate(tutorialString), cPlayer.Instance.mName);
					cMessageManager.Instance.AddDialogue(new cDialogueData(tutorialString, name, character, zType));

				} else {
					cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));
				}
			} else if (zType == eType.Intro01  || zType == eType.Intro02 || zType == eType.Intro03 || zType == eType.Intro04
				|| zType == eType.Stamp02 || zType == eType.FullCard || zType == eType.FullCardPatron01 || zType == eType.FullCardPatron02 || zType == eType.ManaRestore01 || zType == eType.ManaRestore02
				|| zType == eType.Purchase01 || zType == eType.Purchase02 || zType == eType.PatronMode01 || zType == eType.PatronMode02)
			{
				// Intro, card, mana, purchase and patron tips share one speaking character.
				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.weHeartDragons];
				string name = cText.Instance.Translate("weHeartDragons");

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));

			} else if (zType == eType.Stamp01) {

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), mStampSprite, zType));

			} else if (zType == eType.Chain04 || zType == eType.Reversal03) {

				// Starts from the first entry of the spellbook's previous elements, so both the
				// glyph name and the sprite shown follow that element.
				cGlyph.eType glyphType = cSpellBook.Instance.mPrevElement[0];

				if (zType == eType.Reversal03) {
					// Reversal03 names the opposite of that element instead, while Chain04 keeps
					// it as is.
					glyphType = cGlyphManager.Instance.GetOppositeType(glyphType);
				}

				string glyphName = cGlyphManager.Instance.GetGlyphName(glyphType);
				tutorialString = string.Format(cText.Instance.Translate(tutorialString), glyphName);

				Sprite icon = cGlyphManager.Instance.GetSprite(glyphType);

				cMessageManager.Instance.AddDialogue(new cDialogueData(tutorialString, icon, zType));
			} else if (zType == eType.Inventory || zType == eType.PotionUse02) {

				// Inventory and PotionUse02 share the inventory sprite; completing PotionUse02
				// also enables the inventory.
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), mInventorySprite, zType));
			} else if (zType == eType.StatusEffectDoT) {

				Sprite icon = cItemManager.Instance.mItem[(int)cItem.eType.antidote].mIcon;

				// Shows the antidote by default, but bandages when the player's bleed status has
				// any duration left.
				if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.bleed) > 0) {
					icon = cItemManager.Instance.mItem[(int)cItem.eType.bandages].mIcon;
				}

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), icon, zType));
			} else if (zType == eType.Delivery01 || zType == eType.Delivery02) {

				GameObject character = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.amazonSafia];
				string name = cText.Instance.Translate("amazonSafia");

				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), name, character, zType));
			} else {

				// Any type not matched above gets text only, with no icon or speaker.
				cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate(tutorialString), zType));

			}
			// True means a dialogue was queued for this call.
			return true;
		}

		return false;
	}

	//-----------------------------------------------------------
	// LoadProgress
	//-----------------------------------------------------------
	public void LoadProgress()
	{
		// Reads one stored int per tutorial under tutorial plus the zero-padded index, e.g. index
		// 7 reads tutorial07 and index 120 reads tutorial120.
		for (int i = 0; i < mbViewed.Length; i++) {

			// Only a stored 1 sets a flag, and flags are never cleared here, so calling this again
			// cannot undo progress already held in the array.
			if (CloudPrefs.GetInt("tutorial" + i.ToString("D2")) == 1) {
				mbViewed[i] = true;
			}


		}
	}

	//-----------------------------------------------------------
	// Complete
	//-----------------------------------------------------------
	public void Complete(eType zType)
	{
		Debug.Log("Completing tutorial: " + zType.ToString());
		// Sets the in-memory flag first, then stores 1 under the same numbered key LoadProgress
		// reads, so the tip stays completed after a reload.
		mbViewed[(int)zType] = true;

		CloudPrefs.SetInt("tutorial" + ((int)zType).ToString("D2"), 1);

		// After saving, some tips move the player on: ShopUnlock, StarterPackReminder and
		// BagOfHolding01 all open the shop, the other unlocks open their own screens, and Shop02
		// opens the store's gold view.
		if (zType == eType.ShopUnlock || zType == eType.StarterPackReminder || zType == eType.BagOfHolding01) {
			cObvitix.Instance.ToShop();
		} else if (zType == eType.BestiaryUnlock) {
			cObvitix.Instance.ToBestiary();
		} else if (zType == eType.CraftingUnlock) {
			cObvitix.Instance.ToCrafting();
		} else if (zType == eType.SpellUnlock) {
			cObvitix.Instance.ToSpellScreen();
		} else if (zType == eType.MenagerieUnlock) {
			cObvitix.Instance.ToMenagerie();
		} else if (zType == eType.Shop02) {
			cStore.Instance.ToGold();
		} else if (zType == eType.Obvitix02) {
			cObvitix.Instance.ToPlayerScreen();
		} else if (zType == eType.ManaRestore02) {
			// Fills mana to the maximum and restores it through the progress manager before saving
			// player data, so the save includes the refill; the adventure selection runs last.
			cPlayer.Instance.mMana = cConstants.MaxMana;
			cProgressManager.Instance.RestoreMana();
			cPlayer.Instance.SavePlayerData();

			cMapScreen.Instance.SelectAdventure();
		} else if (zType == eType.PotionUse02) {
			// PotionUse02 enables the inventory; StatusEffectInfect and the Opposite02 and Chain04
			// case below trigger board highlights instead of a screen change.
			cInventory.Instance.Enable(true);
		} else if (zType == eType.StatusEffectInfect) {
			Debug.Log("Highlighting infected glyphs");
			// Highlights the glyphs next to infected ones once the infection tip is done.
			cBoard.Instance.HighlightInfectedNeighbours();
		} else if (zType == eType.Opposite02 || zType == eType.Chain04) {
			Debug.Log("Highlighting potential spell");
			cBoard.Instance.CheckHighlightList();
		}
	}

	//-----------------------------------------------------------
	// HasViewed
	//-----------------------------------------------------------
	public bool HasViewed(eType zType)
	{
		// Indexes the flag array directly, so zType must name a real tutorial: passing
		// numTutorials is out of range and throws IndexOutOfRangeException.
		return mbViewed[(int)zType];
	}
}
