/*
 * Drives the player screen: it shows the player's avatar, basic stats and summed gear bonuses, and
 * lets the user open a gear slot, try its cards, equip one and leave. Awake sends the game to the
 * bootstrap scene when no cPlayer exists; otherwise it caches animator hashes, sizes the total
 * arrays, fills labels and stats, and Start then builds the avatar and the totals. SelectGearSlot
 * opens a slot and sets mCurrentGearSlot and mGearIndex. SelectGear previews a card and moves
 * mGearIndex, and EquipButton writes mGearIndex into the player's gear and saves. The flags
 * mbStats, mbGearInfo and mbGearIcons track open panels, and BackButton and CloseGearInfo reset
 * them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cPlayerScreen : MonoBehaviour
{
	/// <summary>
	/// Points at the most recently woken screen, set first thing in Awake.
	/// </summary>
	public static cPlayerScreen Instance;

	public TextMeshProUGUI mNameText;
	public TextMeshProUGUI mGearTypeText;
	public TextMeshProUGUI mGearNameText;	
	public TextMeshProUGUI mStatsText;
	public TextMeshProUGUI[] mGearIconNameText;

	cDude mDude;
	cAvatar mAvatar;
	public cGround mGround;

	/// <summary>
	/// Trigger hashes are computed once in Awake so the animator calls avoid hashing strings each
	/// time.
	/// </summary>
	int mAppearHash;
	int mDisappearHash;
	int mGearStatOnHash;
	int mGearStatOffHash;

	public Animator mGearAnimator;
	public Animator mStatAnimator;
	public Animator mTotalGearStatAnimator;
	public GameObject mGearStatIconObj;
	List<Image> mGearStatIconList;
	public cBar mXPBar;

    int mLevel;
    /// <summary>
    /// Slot index cast to cGear.eType; the labels in Awake and the branches in SelectGearSlot use 0
    /// robes, 1 helm, 2 staff, 3 offhand.
    /// </summary>
    int mCurrentGearSlot;
	/// <summary>
	/// Gear index in the current slot: the worn one when a slot opens, then the last card picked;
	/// EquipButton stores it.
	/// </summary>
	int mGearIndex;
	int mGearLevel;
	/// <summary>
	/// Copy of the player's worn gear indices taken in Awake.
	/// </summary>
	int[] mCurrentGear;
	
	public Transform mAttackIcons;
	public Transform mDefendIcons;
	public Transform mResistIcons;

	/// <summary>
	/// True while the gear slot panel is open; SelectGearSlot ignores presses while it is set.
	/// </summary>
	bool mbGearInfo;
	/// <summary>
	/// True once the per-gear stat icons have been animated on, so the trigger fires only on the
	/// first pick.
	/// </summary>
	bool mbGearIcons;

	/// <summary>
	/// Summed gear levels per glyph, rebuilt by UpdateGearAffinity; attack and defence share one
	/// length, NumGlyphs.
	/// </summary>
	int[] mTotalAttack;
	int[] mTotalDefence;
	/// <summary>
	/// Summed offhand level per status effect type.
	/// </summary>
	int[] mTotalResist;

	/// <summary>
	/// Familiar level for each effect the familiar resists, added to mTotalResist only for display.
	/// </summary>
	int[] mFamiliarResist;

	public Button mCraftingButton;
	public Button mCraftButton;
	public Button mBuyWithGemsButton;
	public Button mEquipButton;
	public Button mBackButton;

	TextMeshProUGUI mCraftingButtonText;
	TextMeshProUGUI mEquipButtonText;
	TextMeshProUGUI mBackButtonText;

	public Text mCraftButtonText;
	public Text mBuyWithGemsButtonText;
	public Text mGoldCostText;
	public Text mGemCostText;
	public Text mGearLevelText;

	/// <summary>
	/// Images under mGlyphIcons, filled from the worn helm's pouch.
	/// </summary>
	Image[] mGlyphIcon;

	public Color mDefaultTextColour;
	public GameObject mGlyphIcons;

	List<cGearCard> mGearCardList;

	public RectTransform mGearEquippedBase;
	public RectTransform mGearAvailableBase;
	public GameObject mGearCardObj;

	int mMaxScroll;

	public GameObject mBasicStats;
	Image[] mStatIcon;
	TextMeshProUGUI[] mStatText;
	public Sprite[] mStatIconSprite;
	/// <summary>
	/// True while the basic stats panel is shown.
	/// </summary>
	bool mbStats;

	public Button[] mGearSlotButton;
	public Image[] mGearSlotIcon;
	public GameObject mGearCardBase;
	cGearCard[] mGearCard;
	public cTapTip[] mTotalStatIcons;
	public Image mGearStatTypeIcon;
	public Sprite[] mGearStatTypeIconSprite;
	public Transform mGearStatIconsBase;

	public GameObject[] mHelmGlyphIconObj;
	public Image[] mHelmGlyphIcons;

	/// <summary>
	/// Also runs when no player exists, so Instance is set before the bootstrap check.
	/// </summary>
	void Awake()
	{
		Instance = this;

		if(cPlayer.Instance == null)
		{
			// Without a player the rest of setup is skipped; Start checks the same condition and
			// returns early.
			SceneManager.LoadScene("_Bootstrap");
		}
		else
		{			
			mAppearHash = Animator.StringToHash("Appear");
			mDisappearHash = Animator.StringToHash("Disappear");
			mGearStatOnHash = Animator.StringToHash("GearStatOn");
			mGearStatOffHash = Animator.StringToHash("GearStatOff");
			mGearStatIconList = new List<Image>();
			mTotalAttack = new int[cConstants.NumGlyphs];
			mTotalDefence = new int[cConstants.NumGlyphs];
			// Resist totals have one entry per status effect type, not per glyph.
			mTotalResist = new int[(int)cStatusEffect.eType.numStatusEffects];
			mFamiliarResist = new int[mTotalResist.Length];

			mCraftingButtonText = mCraftingButton.GetComponentInChildren<TextMeshProUGUI>();
			mEquipButtonText = mEquipButton.GetComponentInChildren<TextMeshProUGUI>();
			cText.Instance.SetString(mEquipButtonText, cText.Instance.Translate("playerEquip"));
			mBackButtonText = mBackButton.GetComponentInChildren<TextMeshProUGUI>();
			cText.Instance.SetString(mBackButtonText, cText.Instance.Translate("uiBack"));

			cText.Instance.SetString(mStatsText, cText.Instance.Translate("playerStats"));
			// The order of these four labels matches the slot numbering used by SelectGearSlot.
			cText.Instance.SetString(mGearIconNameText[0], cText.Instance.Translate("gearRobes"));
			cText.Instance.SetString(mGearIconNameText[1], cText.Instance.Translate("gearHelm"));
			cText.Instance.SetString(mGearIconNameText[2], cText.Instance.Translate("gearStaff"));
			cText.Instance.SetString(mGearIconNameText[3], cText.Instance.Translate("gearOffhand"));
			cText.Instance.SetString(mNameText, cPlayer.Instance.mName);

			mGlyphIcon = mGlyphIcons.GetComponentsInChildren<Image>();
			mCurrentGear = new int[(int)cGear.eType.numGearTypes];
			// The loop runs over the player's array, while the copy is sized by the number of gear
			// types.
			for(int i=0; i<cPlayer.Instance.mGearIndex.Length; ++i)
			{
				mCurrentGear[i] = cPlayer.Instance.mGearIndex[i];
			}

			// DisplayStats has to run in Awake because it reads children of mBasicStats for the
			// icon and text arrays.
			DisplayStats();

			mGearCard = mGearCardBase.GetComponentsInChildren<cGearCard>();
		}
	}

	// Use this for initialization
	void Start ()
	{		
		// Awake has only asked for the bootstrap scene, which replaces this one.
		if(cPlayer.Instance == null)
			return;
		// This runs before UpdateGearAffinity, and that call needs the glyph icons and slot icons
		// found in Awake.
		mLevel = cPlayer.Instance.mLevel;
		UpdateGearAffinity();
		DisplayAvatar();
		cTutorial.Instance.AddTutorial(cTutorial.eType.PlayerScreen01);
		cTutorial.Instance.AddTutorial(cTutorial.eType.PlayerScreen02);
		cTutorial.Instance.AddTutorial(cTutorial.eType.PlayerScreen03);
		// string.Compare returns 0 only when the name matches exactly, case included, and only
		// then does cheat mode turn on.
		if(string.Compare(cPlayer.Instance.mName, "Shinvincible") == 0)
		{
			cPlayer.Instance.mbCheatMode = true;
		}

		// mTotalStatIcons needs at least three entries, in the order attack, defence, status.
		mTotalStatIcons[0].mName = cText.Instance.Translate("tipAttack");
		mTotalStatIcons[1].mName = cText.Instance.Translate("tipDefence");
		mTotalStatIcons[2].mName = cText.Instance.Translate("tipStatus");

		cAudio.Instance.SetInside(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Builds the preview character on mGround, copies the base avatar for the player's character
	/// type, clears its strong and weak lists, and dresses it in worn gear. mAvatar is kept for
	/// SelectGear and StyleUp.
	/// </summary>
	void DisplayAvatar()
	{
		mDude = cPlayer.Instance.CreatePlayerObj(mGround, false);
		mAvatar = mDude.GetComponent<cAvatar>();
		mAvatar.CopyAvatar(cAvatarManager.Instance.GetAvatar(cPlayer.Instance.mCharacterType));
		mDude.mStrong.Clear();
		mDude.mWeak.Clear();		
		cPlayer.Instance.DressAvatar(mAvatar);
	}

	void DisplayFamiliar()
	{
		cPlayer.Instance.CreateFamiliar(mGround, cPlayer.Instance.mFamiliarType);
	}

	/// <summary>
	/// Zeros all totals and destroys the icons under the three parents. The destroys take effect at
	/// the end of the frame, so childCount stays the same while the loops index by i.
	/// </summary>
	void ClearGearStats()
	{
		for(int i=0; i<mTotalAttack.Length; ++i)
		{
			mTotalAttack[i] = 0;
			mTotalDefence[i] = 0;
		}
		for(int i=0; i<mTotalResist.Length; ++i)
		{
			mTotalResist[i] = 0;
		}

		for(int i=0; i<mAttackIcons.childCount; ++i)
		{
			Destroy(mAttackIcons.GetChild(i).gameObject);
		}
		for(int i=0; i<mDefendIcons.childCount; ++i)
		{
			Destroy(mDefendIcons.GetChild(i).gameObject);
		}
		for(int i=0; i<mResistIcons.childCount; ++i)
		{
			Destroy(mResistIcons.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Rebuilds every total and icon from cPlayer.Instance.mGearIndex. For each slot, each glyph
	/// the gear attacks or defends gains that gear's level; a level 3 staff attacking one glyph
	/// adds 3 to that entry, and a glyph listed twice adds 6.
	/// </summary>
	void UpdateGearAffinity()
	{		
		ClearGearStats();		
		for(int i=0; i<cPlayer.Instance.mGearIndex.Length; ++i)
		{
			cGear gear = cGearManager.Instance.GetGear((cGear.eType)i, cPlayer.Instance.mGearIndex[i]);
			for(int j=0; j<gear.mAttack.Length; ++j)
			{
				mTotalAttack[(int)gear.mAttack[j]] += cGearManager.Instance.GetGearLevel((cGear.eType)i, cPlayer.Instance.mGearIndex[i]);
			}
			for(int j=0; j<gear.mDefend.Length; ++j)
			{
				mTotalDefence[(int)gear.mDefend[j]] += cGearManager.Instance.GetGearLevel((cGear.eType)i, cPlayer.Instance.mGearIndex[i]);
			}
			mGearSlotIcon[i].sprite = cGearManager.Instance.GetGearIcon(gear.mType, gear.mIndex);
		}

		// Resist comes only from the offhand, and each resisted effect gains the offhand's level.
		cGear offhand = cGearManager.Instance.GetGear(cGear.eType.offhand, cPlayer.Instance.mGearIndex[(int)cGear.eType.offhand]);
		int level = cGearManager.Instance.GetGearLevel(cGear.eType.offhand, cPlayer.Instance.mGearIndex[(int)cGear.eType.offhand]);
		Debug.Log("Offhand level: " + level);
		for(int i=0; i<offhand.mResist.Length; ++i)
		{			
			mTotalResist[(int)offhand.mResist[i].mType] += level;
		}

		// Each positive attack glyph gets a "+n" icon and, except the last glyph, a "-n" icon for
		// its opposite glyph. Tooltip keys are one-based with two digits, so glyph 0 uses
		// "tipGlyph01".
		for(int i=0; i<mTotalAttack.Length; ++i)
		{
			if(mTotalAttack[i] > 0)
			{
				Sprite sprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)i);
				GameObject iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, "+" + mTotalAttack[i], mAttackIcons, cText.Instance.Translate("tipGlyph" + ((i + 1).ToString("D2"))), true);
				if(i < cConstants.NumGlyphs-1)
				{
					cGlyph.eType opposite = cGlyphManager.Instance.GetOppositeType((cGlyph.eType)i);
					sprite = cGlyphManager.Instance.GetSprite(opposite);
					iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, "-" + mTotalAttack[i], mAttackIcons, cText.Instance.Translate("tipGlyph" + ((int)(opposite + 1)).ToString("D2")), false);
				}
			}
			if(mTotalDefence[i] > 0)
			{
				Sprite sprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)i);
				
				float damage = cConstants.GearDefend;
				if(i == cConstants.NumGlyphs-1)
				{
					damage *= 0.5f;
				}
				GameObject iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, "+" + mTotalDefence[i], mDefendIcons, cText.Instance.Translate("tipGlyph" + ((i + 1).ToString("D2"))), true);
			}
		}

		// This has to run before the resist loop, which adds the familiar's values.
		UpdateFamiliarResist();
				
		for(int i=0; i<mTotalResist.Length; ++i)
		{
			// An effect is shown when gear plus familiar is above zero. With offhand level 2,
			// familiar level 1 and a GearResist of 0.05, the label is (int)(3*0.05*100) = "15%".
			// Status tooltip keys are zero-based, unlike the glyph ones.
			if(mTotalResist[i] + mFamiliarResist[i] > 0)
			{
				Debug.Log("Total " + ((cStatusEffect.eType)i).ToString() + " resist level: " + mTotalResist[i]);
				Sprite sprite = cStatusEffectManager.Instance.mStatusEffectSprite[i];
				float resist = (mTotalResist[i]+mFamiliarResist[i]) * cConstants.GearResist;

				GameObject iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, ((int)(resist*100)).ToString() + "%", mResistIcons, cText.Instance.Translate("tipStatus" + i.ToString("D2")), true);
			}
		}

		// The helm's pouch must not be longer than mGlyphIcon.
		cGear helm = cGearManager.Instance.GetGear(cGear.eType.helm, cPlayer.Instance.mGearIndex[(int)cGear.eType.helm]);
		for(int i=0; i<helm.mPouch.Length; ++i)
		{
			mGlyphIcon[i].sprite = cGlyphManager.Instance.GetSprite(helm.mPouch[i]);
		}
	}

	/// <summary>
	/// numFamiliars marks "no familiar"; it returns before clearing, so earlier values (zero from
	/// Awake) stay in place.
	/// </summary>
	void UpdateFamiliarResist()
	{
		if(cPlayer.Instance.mFamiliarType == cFamiliar.eType.numFamiliars)
		{
			return;
		}
		
		for(int i=0; i<mFamiliarResist.Length; ++i)
		{
			mFamiliarResist[i] = 0;
		}

		cFamiliar familiar = cFamiliarManager.Instance.mFamiliar[(int)cPlayer.Instance.mFamiliarType];
		for(int i=0; i<familiar.mResist.Length; ++i)
		{			
			// Each resisted effect is set, not added, to the familiar's current level.
			mFamiliarResist[(int)familiar.mResist[i]] = cPlayer.Instance.mFamiliarLevel[(int)cPlayer.Instance.mFamiliarType];
		}
	}

	public void SelectGearSlot(int zSlot)
	{
		if(!mbGearInfo)
		{
			mGearAnimator.SetTrigger(mAppearHash);
			mTotalGearStatAnimator.SetTrigger(mDisappearHash);
			// The slot is stored before UpdateGearInfo, which reads it; Equip keeps the slot's worn
			// gear until a card is picked.
			mCurrentGearSlot = zSlot;
			mGearIndex = cPlayer.Instance.mGearIndex[zSlot];
			mbGearInfo = true;
			UpdateGearInfo();
			// A slot outside 0 to 3 still opens the panel but leaves the type text unchanged and
			// adds no tutorial.
			if(zSlot == 0)
			{
				cText.Instance.SetString(mGearTypeText, cText.Instance.Translate("gearRobes"));
				cTutorial.Instance.AddTutorial(cTutorial.eType.Robes);
			}
			else if(zSlot == 1)
			{
				cText.Instance.SetString(mGearTypeText, cText.Instance.Translate("gearHelm"));
				cTutorial.Instance.AddTutorial(cTutorial.eType.Helm);
			}
			else if(zSlot == 2)
			{
				cText.Instance.SetString(mGearTypeText, cText.Instance.Translate("gearStaff"));
				cTutorial.Instance.AddTutorial(cTutorial.eType.Staff);
			}
			else if(zSlot == 3)
			{
				cText.Instance.SetString(mGearTypeText, cText.Instance.Translate("gearOffhand"));
				cTutorial.Instance.AddTutorial(cTutorial.eType.Trinket);
			}
			// Must follow the assignment of mCurrentGearSlot, because the cards are built for that
			// slot's type.
			InitGearCards();

			cObvitixButton.Instance.Disappear(true);
			cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
		}
	}

	/// <summary>
	/// Card i always shows gear index i of the current slot. It is active only if crafted, never
	/// marked affordable here, highlighted if worn, and given that gear's level.
	/// </summary>
	void InitGearCards()
	{
		cGear.eType gearType = (cGear.eType)mCurrentGearSlot;
		for(int i=0; i<mGearCard.Length; ++i)
		{
			mGearCard[i].Init(gearType, i);
			if(cGearManager.Instance.IsCrafted(gearType, i))
			{
				mGearCard[i].SetActive(true);
			}
			else
			{
				mGearCard[i].SetActive(false);
			}
			mGearCard[i].SetAffordable(false, false);
			if(cPlayer.Instance.IsGearWorn(gearType, i))
			{
				mGearCard[i].Highlight(true);
			}
			else
			{
				mGearCard[i].Highlight(false);
			}
			mGearCard[i].SetLevel(cGearManager.Instance.GetGearLevel(mGearCard[i].mType, mGearCard[i].mIndex));
		}
	}

	/// <summary>
	/// Reads the worn gear for the slot, not mGearIndex, and shows its translated name and level.
	/// </summary>
	void UpdateGearInfo()
	{
		int gearIndex = cPlayer.Instance.mGearIndex[mCurrentGearSlot];
		mGearLevel = cGearManager.Instance.GetGearLevel((cGear.eType)mCurrentGearSlot, gearIndex);
		cGear gear = cGearManager.Instance.GetGear((cGear.eType)mCurrentGearSlot, gearIndex);

		cText.Instance.SetString(mGearNameText, cText.Instance.Translate(gear.mName));
		cText.Instance.SetString(mGearLevelText, mGearLevel.ToString());
		int[] totalAttack = new int[cConstants.NumGlyphs];
		int[] totalDefend = new int[cConstants.NumGlyphs];

		for(int i=0; i<gear.mAttack.Length; ++i)
		{
			totalAttack[(int)gear.mAttack[i]] += mGearLevel;
		}
		for(int i=0; i<gear.mDefend.Length; ++i)
		{
			totalDefend[(int)gear.mDefend[i]] += mGearLevel;
		}
	}

	/// <summary>
	/// Passing false to SetParent keeps the prefab's local layout instead of its world position.
	/// </summary>
	void CreateStatIcon(Sprite zSprite, Transform zParent)
	{
		GameObject iconObj = Instantiate(mGearStatIconObj);
		Image icon = iconObj.GetComponent<Image>();
		icon.sprite = zSprite;
		iconObj.transform.SetParent(zParent, false);
	}

	/// <summary>
	/// Closes the gear panel if it is open; otherwise it goes to the Map scene.
	/// </summary>
	public void Back()
	{
		if(mbGearInfo)
		{
			CloseGearInfo();
		}
		else
		{
			cTransitionManager.Instance.LoadLevel("Map");
		}
	}

	void UpdateGearCards()
	{
	}

	public void SelectGear(int zIndex)
	{
		mGearIndex = zIndex;
		// A picked card can be equipped, whatever was equipped before it.
		mEquipButton.interactable = true;
		cText.Instance.SetString(mEquipButtonText, cText.Instance.Translate("playerEquip"));
		cGear gear = cGearManager.Instance.GetGear((cGear.eType)mCurrentGearSlot, zIndex);

		// The picked gear is applied to the preview avatar and passed to the player, before
		// anything is saved.
		gear.ApplyToAvatar(mAvatar);
		cPlayer.Instance.WearGear(gear);

		cText.Instance.SetString(mGearNameText, cText.Instance.Translate(gear.mName));
		
		if(gear.mType == cGear.eType.helm)
		{
			foreach(GameObject icon in mHelmGlyphIconObj)
			{
				icon.SetActive(true);
			}
			// Icons read gear.mPouch by their own index, so the helm's pouch needs at least as
			// many entries as mHelmGlyphIcons.
			for(int i=0; i<mHelmGlyphIcons.Length; ++i)
			{
				mHelmGlyphIcons[i].sprite = cGlyphManager.Instance.mGlyphSprite[(int)gear.mPouch[i]];
			}
		}
		else
		{
			foreach(GameObject icon in mHelmGlyphIconObj)
			{
				icon.SetActive(false);
			}
		}

		// Only the picked card stays highlighted, so the worn card loses its highlight while
		// another is previewed.
		for(int i=0; i<mGearCard.Length; ++i)
		{
			if(i == zIndex)
			{				
				mGearCard[i].Highlight(true);
			}
			else
			{
				mGearCard[i].Highlight(false);
			}
		}

		if(!mbGearIcons)
		{
			mGearAnimator.SetTrigger(mGearStatOnHash);
			mbGearIcons = true;
		}

		// Totals are rebuilt from the player's stored gear indices, followed by the icons for the
		// picked card.
		UpdateGearAffinity();

		UpdateGearIcons();

		cGearManager.Instance.PlayGearSound((cGear.eType)mCurrentGearSlot);
	}

	/// <summary>
	/// Rebuilds the icons for one gear, the slot's current mGearIndex. A staff shows "+level" for
	/// its first attack glyph and, unless that is physical, "-level" for the opposite glyph. Robe
	/// and helm show only their first defence glyph. Any other type lists every resist as a
	/// truncated percentage.
	/// </summary>
	public void UpdateGearIcons()
	{
		cGear gear = cGearManager.Instance.GetGear((cGear.eType)mCurrentGearSlot, mGearIndex);
		mGearLevel = cGearManager.Instance.GetGearLevel((cGear.eType)mCurrentGearSlot, mGearIndex);

		for(int i=0; i<mGearStatIconsBase.childCount; ++i)
		{
			Destroy(mGearStatIconsBase.GetChild(i).gameObject);
		}

		int level = cGearManager.Instance.GetGearLevel(gear.mType, gear.mIndex);
		if(gear.mType == cGear.eType.staff)
		{
			// The type sprites are indexed 0 attack, 1 defence, 2 resist.
			mGearStatTypeIcon.sprite = mGearStatTypeIconSprite[0];
			Sprite sprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)gear.mAttack[0]);
			GameObject iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, "+" + level, mGearStatIconsBase, cText.Instance.Translate("tipGlyph" + ((int)(gear.mAttack[0] + 1)).ToString("D2")), true);
			if(gear.mAttack[0] != cDamage.eType.physical)
			{
				cGlyph.eType opposite = cGlyphManager.Instance.GetOppositeType((cGlyph.eType)gear.mAttack[0]);
				sprite = cGlyphManager.Instance.GetSprite(opposite);
				iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, "-" + level, mGearStatIconsBase, cText.Instance.Translate("tipGlyph" + ((int)(opposite + 1)).ToString("D2")), false);
			}
		}
		else if(gear.mType == cGear.eType.robe || gear.mType == cGear.eType.helm)
		{
			mGearStatTypeIcon.sprite = mGearStatTypeIconSprite[1];
			Sprite sprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)gear.mDefend[0]);
			GameObject iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, "+" + level, mGearStatIconsBase, cText.Instance.Translate("tipGlyph" + ((int)(gear.mDefend[0] + 1)).ToString("D2")), true);
		}
		else
		{
			mGearStatTypeIcon.sprite = mGearStatTypeIconSprite[2];
			for(int i=0; i<gear.mResist.Length; ++i)
			{
				Sprite sprite = cStatusEffectManager.Instance.mStatusEffectSprite[(int)gear.mResist[i].mType];
				GameObject iconObj = cGearManager.Instance.CreateGearStatIcon(sprite, ((int)(level * 100 * cConstants.GearResist)).ToString() + "%", mGearStatIconsBase, cText.Instance.Translate("tipStatus" + ((int)(gear.mResist[i].mType)).ToString("D2")), true);
			}
		}
	}

	/// <summary>
	/// Hides the gear panel, shows the totals again and clears both gear flags. Unlike BackButton
	/// it does not fire GearStatOff.
	/// </summary>
	public void CloseGearInfo()
	{
		mGearAnimator.SetTrigger(mDisappearHash);
		mTotalGearStatAnimator.SetTrigger(mAppearHash);
		mbGearInfo = false;
		mbGearIcons = false;
		cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh);
	}

	public void CraftButton()
	{		
	}

	public void EquipButton()
	{
		// Stores the last card picked in SelectGear as this slot's gear; if no card was picked
		// since the slot was opened, its worn gear is stored.
		cPlayer.Instance.mGearIndex[mCurrentGearSlot] = mGearIndex;
		// Saving follows the write so the stored file holds the new index.
		cPlayer.Instance.SavePlayerData();
		cText.Instance.SetString(mEquipButtonText, cText.Instance.Translate("playerEquipped"));
		// The button stays disabled until SelectGear picks a card again.
		mEquipButton.interactable = false;
		// The player's indices now hold the chosen gear, so the totals and slot icons reflect it.
		UpdateGearAffinity();
		UpdateGearCards();
	}

	public void BackButton()
	{	
		// Leaves for the Obvitix scene only when no panel is open; otherwise this press just
		// closes whatever panels are open.
		if(!mbStats && !mbGearInfo && !mbGearIcons)
		{
			cTransitionManager.Instance.LoadLevel("Obvitix");
		}

		if(mbStats)
		{
			mbStats = false;
			mStatAnimator.SetTrigger(mDisappearHash);
		}

		if(mbGearInfo)
		{
			mbGearInfo = false;
			mGearAnimator.SetTrigger(mDisappearHash);
			mTotalGearStatAnimator.SetTrigger(mAppearHash);
		}

		if(mbGearIcons)
		{
			mbGearIcons = false;
			mGearAnimator.SetTrigger(mGearStatOffHash);
		}

		// The Obvitix button is unblocked on every press, including the one that starts the
		// scene change.
		cObvitixButton.Instance.mbBlocked = false;
		cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
	}

	/// <summary>
	/// Icons and texts are matched by their order in the hierarchy under mBasicStats; at least six
	/// of each, plus six sprites, are needed.
	/// </summary>
	void DisplayStats()
	{
		mStatIcon = mBasicStats.GetComponentsInChildren<Image>();
		mStatText = mBasicStats.GetComponentsInChildren<TextMeshProUGUI>();

		for(int i=0; i<mStatIcon.Length; ++i)
		{
			mStatIcon[i].sprite = mStatIconSprite[i];
		}

		cText.Instance.SetString(mStatText[0], cProgressManager.Instance.mQuestsStarted.ToString());
		cTapTip tip = mStatIcon[0].GetComponent<cTapTip>();
		tip.mIcon = mStatIconSprite[0];
		tip.mName = cText.Instance.Translate("playerQuests");

		// Attack shown as a percentage: (1 + (level-1)*PlayerDamagePerLevel)*100, so level 1
		// always shows 100%.
		cText.Instance.SetString(mStatText[1], ((1 + (cPlayer.Instance.mLevel-1) * cConstants.PlayerDamagePerLevel) * 100).ToString() + "%");
		tip = mStatIcon[1].GetComponent<cTapTip>();
		tip.mIcon = mStatIconSprite[1];
		tip.mName = cText.Instance.Translate("playerAttack");

		cText.Instance.SetString(mStatText[2], cProgressManager.Instance.mQuestsFailed.ToString());
		tip = mStatIcon[2].GetComponent<cTapTip>();
		tip.mIcon = mStatIconSprite[2];
		tip.mName = cText.Instance.Translate("playerDeaths");

		cText.Instance.SetString(mStatText[3], cProgressManager.Instance.mKills.ToString());
		tip = mStatIcon[3].GetComponent<cTapTip>();
		tip.mIcon = mStatIconSprite[3];
		tip.mName = cText.Instance.Translate("playerKills");

		// Health is (PlayerHealthBase + (level-1)*PlayerHealthPerLevel)*100, shown without a
		// percent sign.
		cText.Instance.SetString(mStatText[4], ((cConstants.PlayerHealthBase + (cPlayer.Instance.mLevel-1) * cConstants.PlayerHealthPerLevel) * 100).ToString());
		tip = mStatIcon[4].GetComponent<cTapTip>();
		tip.mIcon = mStatIconSprite[4];
		tip.mName = cText.Instance.Translate("playerHealth");

		cText.Instance.SetString(mStatText[5], cPlayer.Instance.mSpellLength.ToString());
		tip = mStatIcon[5].GetComponent<cTapTip>();
		tip.mIcon = mStatIconSprite[5];
		tip.mName = cText.Instance.Translate("playerSpellLength");
	}

	/// <summary>
	/// Re-dresses the avatar from the player's worn gear, then closes the gear panel.
	/// </summary>
	public void StyleUp()
	{
		cPlayer.Instance.DressAvatar(mAvatar);
		CloseGearInfo();
	}

	public void ToggleStats()
	{
		// Closing the stats panel blocks the Obvitix button; BackButton is what unblocks it
		// again.
		mbStats = !mbStats;
		
		if(mbStats)
		{			
			mStatAnimator.SetTrigger(mAppearHash);
			cObvitixButton.Instance.Disappear(true);
			cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
		}
		else
		{			
			mStatAnimator.SetTrigger(mDisappearHash);
			cObvitixButton.Instance.mbBlocked = true;
			cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
		}
	}
}
