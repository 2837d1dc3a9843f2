/* cPlayer
 * This class stores data about the player */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the player's persistent state as one scene-wide instance published in Instance, and moves
/// that state between memory, the CloudPrefs key store and a server profile. Start sizes the
/// per-monster, per-spell, per-item, per-gear and per-familiar arrays from other managers' counts,
/// so LoadPlayerData, the save methods and CloudSave must run after it. LoadPlayerData either seeds
/// a new player or reads back the keys SavePlayerData writes, using the same names and index
/// padding. CloudSave and OnDownloaded carry the same values as strings through a public and a
/// private dictionary. During play, spawning, summoning, limit breaks, rewards, quest bitmasks,
/// timers and the ad countdown all change these fields, and several of these paths write single
/// keys at once.
/// </summary>
public class cPlayer : MonoBehaviour {
    // statics
    public static cPlayer Instance;
    public enum eDeathType { damage, time }
    /// <summary>
    /// numAttributes is a count rather than an attribute: it sizes the second dimension of
    /// mEquipUpgradeState and the per-gear string of upgrade characters, so an attribute added
    /// before it adds one more character to every saved entry.
    /// </summary>
    public enum eAttribute { health, luck, chain, reversal, numAttributes }
    // accessed
    public string mName;
    /// <summary>
    /// Prefab instantiated by CreatePlayerObj, which reads a cDude and a cAvatar component from the
    /// new object.
    /// </summary>
    public GameObject mPlayerObj;
    /// <summary>
    /// Set by CreatePlayerObj; LimitBreak, FamiliarBreak and CompleteQuest all read it, so they
    /// need a player object to exist first.
    /// </summary>
    public cDude mDude;
    public float mXP;
    /// <summary>
    /// Cached by CalculateXPToNextLevel; LevelUp does not recompute it, while StartGame refreshes
    /// it each game.
    /// </summary>
    public int mXPToNextLevel;
    public int mLevel;
    /// <summary>
    /// Compared with MaxStamps or MaxStampsLoyal in IsCardFull; CompleteQuest writes it to its key
    /// straight away.
    /// </summary>
    public int mStamps;
    /// <summary>
    /// XP earned in the current quest, zeroed by StartGame and raised by AddQuestXP.
    /// </summary>
    public float mQuestXP;
    /// <summary>
    /// Zeroed by StartGame, Summon and LimitBreak.
    /// </summary>
    public int mSummon;
    /// <summary>
    /// numElementTypes marks that no summon is active; StartGame and LimitBreak set it back to that
    /// value.
    /// </summary>
    public cGlyph.eType mSummonElement;
    public GameObject mSummonObj;
    /// <summary>
    /// Taken from the summoned object's children by Summon and triggered by LimitBreak, so
    /// LimitBreak depends on a prior Summon.
    /// </summary>
    Animator mSummonAnimator;
    /// <summary>
    /// Hash of the Break trigger, computed once in Start so LimitBreak does not hash the string on
    /// every call.
    /// </summary>
    int mLimitBreakHash;
    /// <summary>
    /// One multiplier per damage type, rebuilt by UpdateResistances starting from 1.0 and going
    /// down as gear defends.
    /// </summary>
    public float[] mResistance;
    public float[] mAttack;
    public int mSpellLength;
    public bool mbComboSpells;
    public GameObject mInventoryObj;
    public int mBonusMana;      // regular mana is stored on device
    public float mMana;
    public float mLastMana;     // used to calculate mana reward at end of game
    /// <summary>
    /// Full FILETIME ticks set by StartGame, unlike the timers below, which hold seconds.
    /// </summary>
    public long mManaTime;
    /// <summary>
    /// Seconds (FILETIME divided by 10,000,000) at which the daily timer began;
    /// UpdateDailyQuestTime measures elapsed time from here.
    /// </summary>
    public long mDailyQuestTime;
    /// <summary>
    /// Seconds elapsed since mDailyQuestTime as of the last UpdateDailyQuestTime call.
    /// </summary>
    public long mTimeToDailyQuest;
    /// <summary>
    /// Seconds-based start of the mana ad timer, backdated on first run by LoadPlayerData.
    /// </summary>
    public long mManaAdTime;
    /// <summary>
    /// Clamped to 0..1 by UpdateDailyQuestTime; LoadPlayerData sets it to 1 on first run.
    /// </summary>
    public float mDailyQuestRatio;
    public long mCardTime;
    public cAvatarManager.eType mCharacterType;
    /// <summary>
    /// Seconds-based time loaded from playerFullManaTime, or the current time when none is stored.
    /// </summary>
    public long mFullManaTime;
    /// <summary>
    /// Count held of each item type, indexed like cItemManager's item array; mNumItems is kept as
    /// the sum of these counts.
    /// </summary>
    public int[] mInventory;
    public int mPackSize;       // how many items the player can hold
    public int[] mMaterials;
    /// <summary>
    /// Rebuilt as the sum of mInventory on every load and increased by AddItem; GetItemByIndex
    /// accepts indices below this total.
    /// </summary>
    public int mNumItems;
    /// <summary>
    /// Worn gear index per gear slot; -1 marks an empty slot, which DressAvatar skips.
    /// </summary>
    public int[] mGearIndex;
    public bool mbDebug;
    public int mGold;
    public int mGems;
    public int mQuestGold;
    /// <summary>
    /// Materials won in the current quest; cleared by StartGame and checked by HasQuestMaterials.
    /// </summary>
    public List<cMaterial.eType> mQuestMaterials;
    /// <summary>
    /// Monster discovery and new flags form a pair saved as one number: 0 undiscovered, 1
    /// discovered and seen, 2 discovered and still new.
    /// </summary>
    bool[] mbMonsterDiscovery;
    bool[] mbNewMonster;
    /// <summary>
    /// Same pairing as the monster flags, indexed by spell index across single spells followed by
    /// combo spells, as sized in Start.
    /// </summary>
    bool[] mbSpellDiscovery;
    bool[] mbNewSpell;
    int mNumAdventures;
    /// <summary>
    /// Allocated by SetNumAdventures, whose loading runs only once per session.
    /// </summary>
    bool[] mbAdventureStarted;
    /// <summary>
    /// One bit per quest for each adventure: bit n set means quest n is complete, so a byte covers
    /// quests 0 through 7.
    /// </summary>
    byte[] mAdventureComplete;
    public bool mbLoadedAdventures; // used to make sure we don't re-load adventures when starting a new game
    public bool mbCompletedNewQuest;
    public int mCurrentAdventure;
    /// <summary>
    /// Elements available this game; SetElements appends to it and SetGlyphPouch replaces it.
    /// </summary>
    public List<cGlyph.eType> mElementList;
    public bool mbCoinDoubler;
    public bool mbLoyaltyCard;
    public bool mbDemo;
    public int mScore;
    /// <summary>
    /// Ten scores in descending order, seeded by ResetChallengeScores, replaced by
    /// LoadChallengeScores and reordered by AddChallengeScore.
    /// </summary>
    public int[] mChallengeScores;
    /// <summary>
    /// Row where the last score was inserted, or -1 when it did not place or no game has scored
    /// yet.
    /// </summary>
    public int mChallengeScoreIndex;
    public bool mbPatronMode;
    public bool mbPatronModeUnlocked;
    public bool mbToGold;
    public bool mbToGems;
    public bool mbToAchievements;
    public bool mbToMaterials;
    public bool mbLostQuest;
    public eDeathType mLastDeathType;
    /// <summary>
    /// Upgrade level per gear piece and attribute, saved as one character per attribute with each
    /// value shifted up by 32.
    /// </summary>
    public int[,] mEquipUpgradeState;
    public int mBestDamage;
    /// <summary>
    /// numFamiliars means no familiar is chosen; CreateFamiliar spawns nothing while it holds that
    /// value.
    /// </summary>
    public cFamiliar.eType mFamiliarType;
    public cFamiliar mFamiliar;
    /// <summary>
    /// Level per familiar type, zeroed for a new player and saved under two-digit indexed keys.
    /// </summary>
    public int[] mFamiliarLevel;
    public string[] mFamiliarName;
    /// <summary>
    /// Break bar value per familiar type; FamiliarBreak empties the entry for the current familiar.
    /// </summary>
    public float[] mFamiliarBreak;
    public bool mbCheatMode;
    public Sprite mProfilePic;
    public cMonsterManual.eMonsterEnvironment mDailyEnvironment;
    public int mBOHGems;
    public int mBOHGold;
    public int mBOHMaterials;
    /// <summary>
    /// Seconds-based start of the bag of holding timer, backdated on first run so the bag is ready
    /// at once.
    /// </summary>
    public long mBOHTime;
    public long mTimeToBOH;
    public float mBOHRatio;
    /// <summary>
    /// Games left before an interstitial is due; CheckForInterstitial counts it down and
    /// ResetInterstitial refills it.
    /// </summary>
    public int mInterstitial;
    public int mAdCount;
    public bool mbInterstitial;
    /// <summary>
    /// Full FILETIME ticks of the last local save, compared with the cloud copy's value in
    /// OnDownloaded.
    /// </summary>
    public long mSaveTime;
    public bool mbContactingCloud;
    public int mRefillCancelCount;
    public bool mbFlee;

    // ============================================= CORE ===============================================

    void Awake()
    {
        // Awake runs before any Start, so other components can reach Instance from their own
        // Start.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Array sizes come from enum counts and other managers' singletons, so those managers must
        // already exist; every load and save loop in this class indexes these arrays and needs
        // them allocated here first.
        mResistance = new float[(int)cDamage.eType.numDamageTypes];
        mInventory = new int[cItemManager.Instance.mItem.Length];
        mGearIndex = new int[(int)cGear.eType.numGearTypes];
        mbMonsterDiscovery = new bool[(int)cMonsterManual.eMonsterType.numMonsterTypes];
        mbNewMonster = new bool[mbMonsterDiscovery.Length];
        mbSpellDiscovery = new bool[cSpellBook.Instance.mSingleSpell.Length + cSpellBook.Instance.mComboSpell.Length];
        mbNewSpell = new bool[mbSpellDiscovery.Length];
        mElementList = new List<cGlyph.eType>();
        mQuestMaterials = new List<cMaterial.eType>();
        mMaterials = new int[(int)cMaterial.eType.numMaterials];
        // One row per gear piece across all slots and one column per attribute.
        mEquipUpgradeState = new int[cGearManager.Instance.mTotalGear, (int)cPlayer.eAttribute.numAttributes];
        mFamiliarLevel = new int[(int)cFamiliar.eType.numFamiliars];
        mFamiliarName = new string[mFamiliarLevel.Length];
        mFamiliarBreak = new float[mFamiliarLevel.Length];
        mCurrentAdventure = -1;
        // Starts with no familiar chosen.
        mFamiliarType = cFamiliar.eType.numFamiliars;
        mChallengeScores = new int[10];

        // Gives the table default scores until LoadChallengeScores overwrites them from the store.
        ResetChallengeScores();

        mLimitBreakHash = Animator.StringToHash("Break");
    }

    void ResetChallengeScores()
    {
        int score = 25000;
        int delta = 5000;

        // Each step lowers the score by delta and then shrinks delta by 250, giving 25000, 20000,
        // 15250, 10750 and so on, so the gaps narrow down the table.
        for (int i = 0; i < mChallengeScores.Length; i++)
        {
            mChallengeScores[i] = score;
            score -= delta;         // 25,000 down to zero
            delta -= 250;           // 5,000 down to 2,750
        }
    }

    void Update()
    {
        // Each press of S starts a full CloudSave upload while this component is active.
        if (Input.GetKeyDown(KeyCode.S))
        {
            Debug.Log("Test creating a dictionary");
            CloudSave();
        }
    }

    /// Creates the player dude in the current ground
    public cDude CreatePlayerObj(cGround zGround = null, bool zbFamiliar = true)
    {
        // create dude
        if (zGround == null)
        {
            // Defaults to the board's ground when the caller gives none; the same ground is then
            // used for the familiar.
            zGround = cBoard.Instance.GetGround(true);
        }
        GameObject obj = Instantiate(mPlayerObj);
        mDude = obj.GetComponent<cDude>();

        mDude.SetGround(zGround);
        // Init receives the player level before the avatar is dressed, so gear stats applied by
        // DressAvatar come after it.
        mDude.Init(mLevel);
        // create familiar
        if (zbFamiliar)
        {
            // The familiar spawned is the stored mFamiliarType, and nothing spawns while that is
            // numFamiliars.
            CreateFamiliar(zGround, mFamiliarType);
        }

        // set appearance
        cAvatar avatar = obj.GetComponent<cAvatar>();
        // The base appearance for the chosen character type is copied first, and worn gear is
        // applied on top of it.
        avatar.CopyAvatar(cAvatarManager.Instance.GetAvatar(mCharacterType));
        DressAvatar(avatar);
        mDude.mName = mName;

        return mDude;
    }

    /// Creates the chosen familiar if one has been chosen
    public void CreateFamiliar(cGround zGround, cFamiliar.eType zType)
    {
        if (mFamiliarType != cFamiliar.eType.numFamiliars)
        {
            mFamiliar = cFamiliarManager.Instance.SpawnFamiliar(mFamiliarType, zGround);
        }
    }

    /// Applies the player's current dress to the avatar
    public void DressAvatar(cAvatar zAvatar)
    {
        // Each worn piece both changes the look and applies its stats; slots holding -1 and pieces
        // GetGear returns null for are skipped.
        for (int i = 0; i < mGearIndex.Length; i++)
        {
            if (mGearIndex[i] != -1)
            {
                cGear gear = cGearManager.Instance.GetGear((cGear.eType)i, mGearIndex[i]);

                if (gear != null)
                {
                    gear.ApplyToAvatar(zAvatar);
                    gear.ApplyStats();
                }
            }
        }
    }

    /// Adds to the player's quest XP
    public void AddQuestXP(float zXP)
    {
        // Mob quests always double the XP; boss quests double it only during the final wave.
        if (cQuestManager.Instance.mQuest.mbMob ||
            (cQuestManager.Instance.mQuest.mbBoss && cQuestManager.Instance.mbFinalWave))
        {
            zXP *= 2.0f;            // double score for defeating a mob or boss!
        }
        mQuestXP += zXP;

        // The message shows XP scaled by 100 and truncated: 0.25 XP in a mob quest becomes 0.5, is
        // added as 0.5 and is shown as +50. Amounts under 0.01 after doubling add XP but show no
        // message.
        int XP = (int)(zXP * 100);

        if (XP > 0)
        {
            cMessageManager.Instance.AddMonsterMessage("+" + XP.ToString() + cText.Instance.Translate("resultsXP"));
        }
    }

    /// Adds to the player's quest gold
    public void AddQuestGold(int zGold)
    {
        // Endless quests give no quest gold at all.
        if (cQuestManager.Instance.mQuest.mbEndless)
        {
            return;
        }
        if (mbCoinDoubler)
        {
            // The multiplied amount is truncated toward zero; if CoinMultiplier were 1.5, 5 gold
            // would add 7.
            mQuestGold += (int)((float)zGold * cConstants.CoinMultiplier);
        }
        else
        {
            mQuestGold += zGold;
        }
    }

    public void AddGems(int zGems)
    {
        mGems += zGems;
        // Negative amounts still change the balance but show no message; only gains show one with
        // the gem icon.
        if (zGems > 0)
        {
            cMessageManager.Instance.AddMonsterMessage("+" + zGems, cItemManager.Instance.mCurrencySprite[(int)cConstants.eCurrency.gems]);
        }
    }

    public void AddGold(int zGold)
    {
        mGold += zGold;
        // As with gems, spending is silent and only gains produce a message with the gold icon.
        if (zGold > 0)
        {
            cMessageManager.Instance.AddMonsterMessage("+" + zGold, cItemManager.Instance.mCurrencySprite[(int)cConstants.eCurrency.gold]);
        }
    }

    /// Initializes the player for a new game
    public void StartGame()
    {
        // Resets per-game counters; it uses the loaded gear for resistances and the loaded level
        // for XP, so player data must be loaded first.
        mQuestXP = 0;
        mQuestGold = 0;
        mSummon = 0;
        mSummonElement = cGlyph.eType.numElementTypes;
        UpdateResistances();
        CalculateXPToNextLevel();
        // spend mana
        if (!mbDemo && !cQuestManager.Instance.mQuest.mbEndless && !cQuestManager.Instance.mQuest.mbDaily)
        {
            // Demo, endless and daily quests cost nothing; otherwise one stored bonus charge is
            // used before regular mana, so a player holding 2 bonus charges plays two games
            // without mMana dropping.
            if (mBonusMana > 0)
            {
                mBonusMana--;
            }
            else
            {
                mMana -= cConstants.ManaCost;
            }
        }
        // Snapshot taken after the cost is paid, so the end-of-game mana reward is measured from
        // the spent value.
        mLastMana = mMana;
        // Stored in full ticks, not the seconds used by the other timers.
        mManaTime = System.DateTime.Now.ToFileTime();
        mbCompletedNewQuest = false;
        mQuestMaterials.Clear();
        mScore = 0;
        mChallengeScoreIndex = -1;
        mBestDamage = 0;
        // Writes the spent mana and bonus charges immediately instead of waiting for the end of
        // the game.
        SaveMana();
    }

    /// Summons a monster
    public void Summon(cGlyph.eType zElement)
    {
        Debug.Log("SUMMONING " + zElement);
        mSummon = 0;
        mSummonElement = zElement;
        // The element indexes the glyph manager's summon prefabs and glyph sprites, so it must be
        // a real element, not numElementTypes.
        mSummonObj = (GameObject)Instantiate(cGlyphManager.Instance.mSummonObj[(int)zElement], cBoard.Instance.mSummonGround.position, Quaternion.identity);
        cMonsterManual.Instance.SetSpriteLayers(mSummonObj, "Monster / Back");
        // Cached here because LimitBreak triggers it after clearing mSummonObj.
        mSummonAnimator = mSummonObj.GetComponentInChildren<Animator>();
        cGame.Instance.mLimitBreakImage.sprite = cGlyphManager.Instance.mGlyphSprite[(int)zElement];
        cGame.Instance.mLimitBrakeImageOverlay.sprite = cGlyphManager.Instance.mGlyphSprite[(int)zElement];
    }

    /// Starts the summon's attack on all monsters
    public void LimitBreak()
    {
        Debug.Log("LIMIT BREAK");
        mSummon = 0;
        // Needs a prior Summon: the element used to pick the limit break prefab and the animator
        // triggered below are the ones Summon stored.
        GameObject obj = Instantiate(cGlyphManager.Instance.mLimitBreakObj[(int)mSummonElement]);
        cAttack attack = obj.GetComponent<cAttack>();
        cMessageManager.Instance.Attack(cText.Instance.Translate(attack.mName));
        // Every current target is added as a defender, so the one attack hits all monsters at
        // once.
        List<cDude> target = cMonsterManual.Instance.GetAllTargets();
        foreach (cDude d in target)
        {
            attack.AddDefender(d);
        }
        mDude.SetAttack(attack);        // just hijacking our existing animation routine
        // The attack plays through the player's normal attack states rather than through the
        // summon object.
        mDude.SetState(cDude.eState.toAttack);
        // Multiplier = spellbook multiplier + rage duration × DamageRage + (level − 1) ×
        // PlayerDamagePerLevel; at level 1 with no rage it equals the spellbook multiplier.
        float multiplier = cSpellBook.Instance.mMultiplier + Instance.mDude.GetStatusDuration(cStatusEffect.eType.rage) * cConstants.DamageRage + (Instance.mLevel - 1) * cConstants.PlayerDamagePerLevel;
        attack.SetMultiplier(multiplier);
        mSummonAnimator.SetTrigger(mLimitBreakHash);
        // delete summon obj from scene
        mSummonElement = cGlyph.eType.numElementTypes;
        mSummonObj = null;
    }

    /// Calculates the player's resistances based on attributes, gear, etc.
    public void UpdateResistances()
    {
        // reset first
        for (int i = 0; i < mResistance.Length; i++)
        {
            // Each type starts at full damage taken (1.0) and gear subtracts from it, so a lower
            // value means more resistance.
            mResistance[i] = 1.0f;
        }
        // calculate player's resistances
        for (int i = 0; i < mGearIndex.Length; i++)
        {
            cGear gear = cGearManager.Instance.GetGear((cGear.eType)i, mGearIndex[i]);
            int level = cGearManager.Instance.GetGearLevel((cGear.eType)i, mGearIndex[i]);
            // check for defenses from gear
            foreach (cDamage.eType defend in gear.mDefend)
            {
                if (defend == cDamage.eType.physical)
                {
                    // Physical defence uses level − 1 and a fifth of GearDefend, while other types
                    // use the full level: gear at level 3 lowers physical by 0.4 × GearDefend and
                    // other types by 3 × GearDefend. Level 1 gear gives no physical defence, and a
                    // type listed twice is subtracted twice.
                    mResistance[(int)defend] -= cConstants.GearDefend * (level - 1) * 0.2f;
                }
                else
                {
                    mResistance[(int)defend] -= cConstants.GearDefend * level;
                }
            }
        }
    }

    /// Calculates the amount of XP the player needs to get to the next level
    public int CalculateXPToNextLevel()
    {
        // Linear growth: level 1 needs LevelUpBase, level 4 needs LevelUpBase + 3 × LevelUpDelta.
        mXPToNextLevel = ((mLevel - 1) * cConstants.LevelUpDelta) + cConstants.LevelUpBase;
        Debug.Log("XP to next level: " + mXPToNextLevel);
        return mXPToNextLevel;
    }

    // ============================================= SAVE / LOAD ===============================================

    /// Loads the player's data
    public void LoadPlayerData()
    {
        // The save counts as new when no quests are recorded or the version is not exactly 1.0;
        // either case rebuilds defaults and overwrites the stored data, otherwise every key is
        // read back.
        float saveVersion = CloudPrefs.GetFloat("saveVersion");
        int quests = CloudPrefs.GetInt("progressQuestsCompleted");
        // first run or save deleted
        if (quests == 0 || saveVersion != 1.0f)
        {
            Debug.Log("Creating Player Data");
            mMana = cConstants.MaxMana;
            mBonusMana = 0;
            mLevel = 1;
            mXP = 0;
            mQuestXP = 0;
            mSpellLength = 3;
            mGold = 500;
            mbComboSpells = false;
            // Fresh arrays replace any in memory, so counts from an earlier profile are dropped.
            mInventory = new int[cItemManager.Instance.mItem.Length];
            mMaterials = new int[(int)cMaterial.eType.numMaterials];
            // Demo players start at a higher level, with five-glyph spells and combo spells
            // enabled.
            if (mbDemo)
            {
                mLevel = 6;
                mSpellLength = 5;
                mbComboSpells = true;
            }
            // familiar
            for (int i = 0; i < mFamiliarLevel.Length; i++)
            {
                mFamiliarLevel[i] = 0;
                mFamiliarBreak[i] = 0.0f;
            }
            mFamiliarType = cFamiliar.eType.numFamiliars;
            // inventory
            mPackSize = 3;
            // numEnvironments stands for no daily environment.
            mDailyEnvironment = cMonsterManual.eMonsterEnvironment.numEnvironments;     // default to none
            mBOHGems = cConstants.BOHGemsBase;
            mBOHGold = cConstants.BOHGoldBase;
            mBOHMaterials = cConstants.BOHMaterialsBase;
            mInterstitial = cConstants.BaseInterstitial;
            // The version is written before saving, so a later load takes the restore path once a
            // quest has also been recorded.
            CloudPrefs.SetFloat("saveVersion", 1.0f);
            SavePlayerData();
        }
        else
        {
            Debug.Log("Restoring Player Data");
            // check if player has a more advanced level than the one we just loaded
            int newLevel = CloudPrefs.GetInt("playerLevel");
            float newXP = CloudPrefs.GetFloat("playerXP");
            // Keeps in-memory progress when it is ahead of the stored copy, for example level 5 in
            // memory against 4 stored, or equal levels with more XP in memory; this early return
            // also skips all the timer setup below.
            if (newLevel < mLevel || (newLevel == mLevel && newXP < mXP))        // do not overwrite the CURRENT level
            {
                return;
            }
            mName = CloudPrefs.GetString("playerName");
            mNumItems = 0;
            mLevel = CloudPrefs.GetInt("playerLevel");
            mXP = CloudPrefs.GetFloat("playerXP");
            mPackSize = CloudPrefs.GetInt("playerPackSize");
            mSpellLength = CloudPrefs.GetInt("playerSpellLength");
            if (CloudPrefs.GetInt("playerComboSpells") == 1)
            {
                mbComboSpells = true;
            }
            else
            {
                mbComboSpells = false;
            }
            mBonusMana = CloudPrefs.GetInt("playerBonusMana");
            // Any bonus charges fill regular mana to the maximum; otherwise mMana is left as it is
            // here and UpdateMana later reads it from its key.
            if (mBonusMana > 0)
            {
                mMana = cConstants.MaxMana;
            }
            string time = CloudPrefs.GetString("playerSaveTime");
            // Convert.ToInt64 throws on an empty string, so the stored time is parsed only when
            // text is present.
            if (time.Length > 0)
            {
                mSaveTime = System.Convert.ToInt64(time);
            }
            for (int i = 0; i < mInventory.Length; i++)
            {
                string key = "playerInventory" + i.ToString("D2");
                mInventory[i] = CloudPrefs.GetInt(key);
                // mNumItems, zeroed above, is rebuilt as the sum of all item counts.
                mNumItems += mInventory[i];
            }
            /*** CharacterType ***/
            mCharacterType = (cAvatarManager.eType)CloudPrefs.GetInt("playerCharacter");
            for (int i = 0; i < mGearIndex.Length; i++)
            {
                string key = "playerGear" + i.ToString("D2");
                mGearIndex[i] = CloudPrefs.GetInt(key);
            }
            // The gear manager loads its own gear levels after the worn indices are restored.
            cGearManager.Instance.LoadInventory();

            /*** QUEST PROGRESS ***/
            for (int i = 0; i < mbMonsterDiscovery.Length; i++)
            {
                int value = CloudPrefs.GetInt("playerMonsterDiscovery" + i.ToString("D3"));
                // Reverses the 0/1/2 encoding SavePlayerData writes; any value other than 0 or 1
                // is treated as discovered and new.
                if (value == 0)
                {
                    mbMonsterDiscovery[i] = false;
                    mbNewMonster[i] = false;
                }
                else if (value == 1)
                {
                    mbMonsterDiscovery[i] = true;
                    mbNewMonster[i] = false;
                }
                else
                {
                    mbMonsterDiscovery[i] = true;
                    mbNewMonster[i] = true;
                }
            }
            for (int i = 0; i < mbSpellDiscovery.Length; i++)
            {
                int value = CloudPrefs.GetInt("playerSpellDiscovery" + i.ToString("D3"));
                if (value == 0)
                {
                    mbSpellDiscovery[i] = false;
                    mbNewSpell[i] = false;
                }
                else if (value == 1)
                {
                    mbSpellDiscovery[i] = true;
                    mbNewSpell[i] = false;
                }
                else
                {
                    mbSpellDiscovery[i] = true;
                    mbNewSpell[i] = true;
                }
            }
            mStamps = CloudPrefs.GetInt("playerStamps");

            /*** UPGRADES ***/
            int numElements = CloudPrefs.GetInt("playerNumElements");
            for (int i = 0; i < mMaterials.Length; i++)
            {
                mMaterials[i] = CloudPrefs.GetInt("playerMaterial" + i.ToString("D2"));
            }

            if (CloudPrefs.GetInt("playerCoinDoubler") == 1)
            {
                mbCoinDoubler = true;
            }
            else
            {
                mbCoinDoubler = false;
            }
            if (CloudPrefs.GetInt("playerLoyaltyCard") == 1)
            {
                mbLoyaltyCard = true;
            }
            else
            {
                mbLoyaltyCard = false;
            }

            mGold = CloudPrefs.GetInt("playerGold");
            mGems = CloudPrefs.GetInt("playerGems");

            mFamiliarType = (cFamiliar.eType)CloudPrefs.GetInt("playerFamiliar");
            for (int i = 0; i < mFamiliarLevel.Length; i++)
            {
                mFamiliarLevel[i] = CloudPrefs.GetInt("playerFamiliarLevel" + i.ToString("D2"));
                mFamiliarBreak[i] = CloudPrefs.GetFloat("playerFamiliarBreak" + i.ToString("D2"));
                mFamiliarName[i] = CloudPrefs.GetString("playerFamiliarName" + i.ToString("D2"));
            }

            if (CloudPrefs.GetInt("playerPatronMode") == 1)
            {
                mbPatronMode = true;
            }
            else
            {
                mbPatronMode = false;
            }


            for (int i = 0; i < cSpellBook.Instance.mUpgradeLevel.Length; i++)
            {
                cSpellBook.Instance.mUpgradeLevel[i] = CloudPrefs.GetInt("playerSpellLevel" + i.ToString("D3"));
            }

            for (int i = 0, j = mEquipUpgradeState.GetLength(0); i < j; i++)
            {
                string EUS = CloudPrefs.GetString("playerEquipUpgradeState" + i.ToString("D3"));
                if (EUS.Length > 0)
                {
                    for (int k = 0; k < (int)cPlayer.eAttribute.numAttributes; k++)
                    {
                        // Each character minus 32 gives one attribute level, so character code 35
                        // yields 3. An empty string leaves that row as it was, and a non-empty one
                        // must hold at least numAttributes characters.
                        mEquipUpgradeState[i, k] = EUS[k] - 32;
                    }
                }
            }

            if (CloudPrefs.GetInt("playerCheatMode") == 1)
            {
                mbCheatMode = true; // once set, stays set
            }

            mDailyEnvironment = (cMonsterManual.eMonsterEnvironment)CloudPrefs.GetInt("playerEnvironment");
            // Stored bag amounts never load below their base values.
            mBOHGems = Mathf.Max(cConstants.BOHGemsBase, CloudPrefs.GetInt("playerBOHGems"));
            mBOHGold = Mathf.Max(cConstants.BOHGoldBase, CloudPrefs.GetInt("playerBOHGold"));
            mBOHMaterials = Mathf.Max(cConstants.BOHMaterialsBase, CloudPrefs.GetInt("playerBOHMaterials"));
            mInterstitial = CloudPrefs.GetInt("playerInterstitial");
            mAdCount = CloudPrefs.GetInt("playerAdCount");
            mRefillCancelCount = CloudPrefs.GetInt("playerRefillCancelCount");

            // load the challenge scores
            LoadChallengeScores();

            // progress is loaded here cause we need gear and other info to do conditions
            cProgressManager.Instance.LoadProgress();


            /*** ANALYTICS ***/
            bool isAndroid = false;
            if (Application.platform == RuntimePlatform.Android)
            {
                isAndroid = true;
            }

            // Each restore sends the character, level and an Android flag as one custom analytics
            // event.
            Analytics.CustomEvent("LoadedPlayerData", new Dictionary<string, object>
            {
                { "Character", mCharacterType.ToString() },
                { "Level", mLevel },
                { "Android", isAndroid },
            });
        }

        /*** DAILY TIMER ***/
        string dailyTime = CloudPrefs.GetString("playerDailyQuestTime");
        // Timers are stored as second counts in strings; with no stored value the start is
        // backdated by a full DailyQuestTime so the daily quest is ready at once.
        if (dailyTime.Length > 0)
        {
            mDailyQuestTime = System.Convert.ToInt64(dailyTime);
        }
        else
        { // first time user has played, start time
            mDailyQuestTime = System.DateTime.Now.ToFileTime() / 10000000 - (long)cConstants.DailyQuestTime;
            mDailyQuestRatio = 1.0f;            // ready at first time playing
        }
        // Turns the start time into the elapsed time and ratio.
        UpdateDailyQuestTime();

        /*** MANA REFRESH TIMER ***/
        string adTime = CloudPrefs.GetString("playerManaAdTime");
        if (adTime.Length > 0)
        {
            mManaAdTime = System.Convert.ToInt64(adTime);
        }
        else
        {
            // Backdated by AdManaTime so the mana ad timer counts as already elapsed on first run.
            mManaAdTime = System.DateTime.Now.ToFileTime() / 10000000 - (long)cConstants.AdManaTime;
        }

        /*** BAG OF HOLDING ***/
        string BOHTime = CloudPrefs.GetString("playerBOHTime");
        if (BOHTime.Length > 0)
        {
            mBOHTime = System.Convert.ToInt64(BOHTime);
        }
        else
        { // first time user has played, start time
            mBOHTime = System.DateTime.Now.ToFileTime() / 10000000 - (long)cConstants.BOHTime;
            mBOHRatio = 1.0f;           // ready at first time playing

        }
        UpdateBOHTime();

        /*** MANA TIMER ***/
        string manaTime = CloudPrefs.GetString("playerFullManaTime");
        if (manaTime.Length > 0)
        {
            mFullManaTime = System.Convert.ToInt64(manaTime);
        }
        else
        {
            // With no stored value the full-mana time starts now rather than being backdated like
            // the other timers.
            mFullManaTime = System.DateTime.Now.ToFileTime() / 10000000;
        }
    }

    /// Saves the player's data
    public void SavePlayerData()
    {
        // Writes the keys LoadPlayerData reads; suffixes use two digits for gear, items, materials
        // and familiars and three for monsters, spells, spell levels and upgrade rows, and load,
        // save and reset must keep the same padding.
        Debug.Log("Saving Player Data");
        CloudPrefs.SetString("playerName", mName);
        CloudPrefs.SetInt("playerLevel", mLevel);
        CloudPrefs.SetFloat("playerXP", mXP);
        CloudPrefs.SetInt("playerPackSize", mPackSize);
        CloudPrefs.SetInt("playerSpellLength", mSpellLength);
        if (mbComboSpells)
        {
            CloudPrefs.SetInt("playerComboSpells", 1);
        }
        else
        {
            CloudPrefs.SetInt("playerComboSpells", 0);
        }
        CloudPrefs.SetInt("playerCharacter", (int)mCharacterType);
        // save gear separately
        for (int i = 0; i < mGearIndex.Length; i++)
        {
            string key = "playerGear" + i.ToString("D2");
            CloudPrefs.SetInt(key, mGearIndex[i]);
        }
        // The gear manager saves its own gear levels.
        cGearManager.Instance.SaveInventory();

        // Gold, gems, items and materials are written by SavePlayerInventory, which also restamps
        // mSaveTime.
        SavePlayerInventory();

        // progress
        for (int i = 0; i < mbMonsterDiscovery.Length; i++)
        {
            string key = "playerMonsterDiscovery" + i.ToString("D3");
            // Packs the discovery pair into one number, the inverse of the load: 0 undiscovered, 2
            // new, 1 seen.
            if (!mbMonsterDiscovery[i])
            {
                CloudPrefs.SetInt(key, 0);      // undiscovered
            }
            else if (mbNewMonster[i])
            {
                CloudPrefs.SetInt(key, 2);      // new
            }
            else
            {
                CloudPrefs.SetInt(key, 1);      // discovered
            }
        }
        for (int i = 0; i < mbSpellDiscovery.Length; i++)
        {
            string key = "playerSpellDiscovery" + i.ToString("D3");
            if (!mbSpellDiscovery[i])
            {
                CloudPrefs.SetInt(key, 0);
            }
            else if (mbNewSpell[i])
            {
                CloudPrefs.SetInt(key, 2);
            }
            else
            {
                CloudPrefs.SetInt(key, 1);
            }
        }

        // upgrades
        if (mbCoinDoubler)
        {
            CloudPrefs.SetInt("playerCoinDoubler", 1);
        }
        else
        {
            CloudPrefs.SetInt("playerCoinDoubler", 0);
        }

        if (mbLoyaltyCard)
        {
            CloudPrefs.SetInt("playerLoyaltyCard", 1);
        }
        else
        {
            CloudPrefs.SetInt("playerLoyaltyCard", 0);
        }

        // familiar
        CloudPrefs.SetInt("playerFamiliar", (int)mFamiliarType);
        for (int i = 0; i < mFamiliarLevel.Length; i++)
        {
            CloudPrefs.SetInt("playerFamiliarLevel" + i.ToString("D2"), mFamiliarLevel[i]);
            CloudPrefs.SetFloat("playerFamiliarBreak" + i.ToString("D2"), mFamiliarBreak[i]);
            CloudPrefs.SetString("playerFamiliarName" + i.ToString("D2"), mFamiliarName[i]);
        }

        if (mbPatronMode)
        {
            CloudPrefs.SetInt("playerPatronMode", 1);
        }
        else
        {
            CloudPrefs.SetInt("playerPatronMode", 0);
        }

        for (int i = 0; i < cSpellBook.Instance.mUpgradeLevel.Length; i++)
        {
            CloudPrefs.SetInt("playerSpellLevel" + i.ToString("D3"), cSpellBook.Instance.mUpgradeLevel[i]);
        }

        for (int i = 0, j = mEquipUpgradeState.GetLength(0); i < j; i++)
        {
            string EUS = string.Empty;
            for (int k = 0; k < (int)cPlayer.eAttribute.numAttributes; k++)
            {
                // Each level is stored as the character 32 above it, so level 0 becomes a space
                // and level 3 becomes character code 35.
                EUS += (char)(mEquipUpgradeState[i, k] + 32);
            }
            CloudPrefs.SetString("playerEquipUpgradeState" + i.ToString("D3"), EUS);
        }

        if (mbCheatMode)
        {
            CloudPrefs.SetInt("playerCheatMode", 1);
        }
        else
        {
            CloudPrefs.SetInt("playerCheatMode", 0);
        }

        CloudPrefs.SetInt("playerEnvironment", (int)mDailyEnvironment);
        CloudPrefs.SetInt("playerInterstitial", mInterstitial);
        CloudPrefs.SetInt("playerAdCount", mAdCount);
        CloudPrefs.SetInt("playerRefillCancelCount", mRefillCancelCount);

        // Mana, challenge scores and progress are written last, and SaveMana restamps mSaveTime
        // after everything above it.
        SaveMana();

        SaveChallengeScores();

        cProgressManager.Instance.SaveProgress();
    }

    /// Saves just the material and gold inventory
    public void SavePlayerInventory()
    {
        CloudPrefs.SetInt("playerGold", mGold);
        CloudPrefs.SetInt("playerGems", mGems);

        // save generic inventory
        for (int i = 0; i < mInventory.Length; i++)
        {
            string key = "playerInventory" + i.ToString("D2");
            CloudPrefs.SetInt(key, mInventory[i]);
        }
        for (int i = 0; i < mMaterials.Length; i++)
        {
            CloudPrefs.SetInt("playerMaterial" + i.ToString("D2"), mMaterials[i]);
        }
        // The save time is taken in full ticks and stored as a string; OnDownloaded compares it
        // with the cloud copy's time.
        mSaveTime = System.DateTime.Now.ToFileTime();
        CloudPrefs.SetString("playerSaveTime", mSaveTime.ToString());
    }

    /// Saves just bag of holding
    public void SaveBagOfHolding()
    {
        CloudPrefs.SetInt("playerBOHGems", mBOHGems);
        CloudPrefs.SetInt("playerBOHGold", mBOHGold);
        CloudPrefs.SetInt("playerBOHMaterials", mBOHMaterials);
        mSaveTime = System.DateTime.Now.ToFileTime();
        CloudPrefs.SetString("playerSaveTime", mSaveTime.ToString());
    }

    /// Saves just the mana status
    public void SaveMana()
    {
        CloudPrefs.SetInt("playerBonusMana", mBonusMana);
        CloudPrefs.SetFloat("playerMana", mMana);
        mSaveTime = System.DateTime.Now.ToFileTime();
        CloudPrefs.SetString("playerSaveTime", mSaveTime.ToString());
    }

    /// Resets all player data
    public void ResetPlayerData()
    {
        // Deletes the per-player keys and then reloads through LoadPlayerData, which picks its
        // branch from saveVersion and progressQuestsCompleted; neither of those two keys is
        // deleted here.
        Debug.Log("Restoring Player Data");
        mNumItems = 0;
        CloudPrefs.DeleteKey("playerName");
        CloudPrefs.DeleteKey("playerLevel");
        CloudPrefs.DeleteKey("playerXP");
        CloudPrefs.DeleteKey("playerSpellLength");
        CloudPrefs.DeleteKey("playerComboSpells");
        CloudPrefs.DeleteKey("playerBonusMana");
        CloudPrefs.DeleteKey("playerMana");
        CloudPrefs.DeleteKey("playerManaTime");
        for (int i = 0; i < mInventory.Length; i++)
        {
            string key = "playerInventory" + i.ToString("D2");
            CloudPrefs.DeleteKey(key);
        }
        CloudPrefs.DeleteKey("playerCharacter");
        for (int i = 0; i < mGearIndex.Length; i++)
        {
            string key = "playerGear" + i.ToString("D2");
            CloudPrefs.DeleteKey(key);
        }
        for (int i = 0; i < mbMonsterDiscovery.Length; i++)
        {
            CloudPrefs.DeleteKey("playerMonsterDiscovery" + i.ToString("D3"));
        }
        for (int i = 0; i < mbSpellDiscovery.Length; i++)
        {
            CloudPrefs.DeleteKey("playerSpellDiscovery" + i.ToString("D3"));
        }
        CloudPrefs.DeleteKey("playerStamps");
        CloudPrefs.DeleteKey("playerNumElements");

        for (int i = 0; i < mMaterials.Length; i++)
        {
            CloudPrefs.DeleteKey("playerMaterial" + i.ToString("D2"));
        }

        CloudPrefs.DeleteKey("playerCoinDoubler");
        CloudPrefs.DeleteKey("playerLoyaltyCard");

        CloudPrefs.DeleteKey("playerGold");
        CloudPrefs.DeleteKey("playerGems");

        CloudPrefs.DeleteKey("playerFamiliar");
        for (int i = 0; i < mFamiliarLevel.Length; i++)
        {
            CloudPrefs.DeleteKey("playerFamiliarLevel" + i.ToString("D2"));
            CloudPrefs.DeleteKey("playerFamiliarBreak" + i.ToString("D2"));
            CloudPrefs.DeleteKey("playerFamiliarName" + i.ToString("D2"));
        }

        CloudPrefs.DeleteKey("playerPatronMode");

        for (int i = 0; i < cSpellBook.Instance.mUpgradeLevel.Length; i++)
        {
            CloudPrefs.DeleteKey("playerSpellLevel" + i.ToString("D3"));
        }

        for (int i = 0, j = mEquipUpgradeState.GetLength(0); i < j; i++)
        {
            CloudPrefs.DeleteKey("playerEquipUpgradeState" + i.ToString("D3"));
        }

        CloudPrefs.DeleteKey("playerRigBoard");
        CloudPrefs.DeleteKey("playerRigBoardCombo");
        CloudPrefs.DeleteKey("playerCheatMode");
        CloudPrefs.DeleteKey("playerRestorePurchases");

        CloudPrefs.DeleteKey("playerEnvironment");
        CloudPrefs.DeleteKey("playerBOHGems");
        CloudPrefs.DeleteKey("playerBOHGold");
        CloudPrefs.DeleteKey("playerBOHMaterials");
        CloudPrefs.DeleteKey("playerInterstitial");

        LoadPlayerData();
    }

    /// Returns mana to maximum
    public void RestoreMana()
    {
        // Changes memory only; SaveMana or SavePlayerData has to follow for it to persist.
        mMana = cConstants.MaxMana;
    }

    // ========================================= DAILY TIMERS ==================================================

    /// Returns mana if the timer is up
    public void UpdateMana()
    {
        // Recomputes mana from the stored value plus the refill for the time since playerManaTime,
        // then restamps that time to now so the next call counts only the new gap.
        mMana = CloudPrefs.GetFloat("playerMana");
        string time = CloudPrefs.GetString("playerManaTime");
        if (time.Length > 0) // just in case a bug creates an empty string, don't want to crash
        {
            long journey = System.Convert.ToInt64(time);
            long now = System.DateTime.Now.ToFileTime();

            journey = journey / 10000000;   // reduce time to seconds to avoid overflow
            now = now / 10000000;

            long deltaTime = now - journey;

            // The refill grows linearly with elapsed seconds: 600 seconds away adds 600 ×
            // ManaGainRate, capped at MaxMana.
            float refillAmount = cConstants.ManaGainRate * deltaTime;

            mMana = Mathf.Min(cConstants.MaxMana, mMana + refillAmount);
        }
        else
        {
            // With no stored time the mana is simply filled.
            mMana = cConstants.MaxMana;
        }

        CloudPrefs.SetFloat("playerMana", mMana);
        // Writes both values back, so each call uses up the elapsed time it has credited.
        CloudPrefs.SetString("playerManaTime", System.DateTime.Now.ToFileTime().ToString());
    }

    /// Checks timer to see if daily quest is ready
    public void UpdateDailyQuestTime()
    {
        // Elapsed seconds since the timer start are divided by DailyQuestTime and clamped to 0..1,
        // so a clock set back gives 0 instead of a negative ratio.
        long current = System.DateTime.Now.ToFileTime() / 10000000;
        long journey = mDailyQuestTime;
        mTimeToDailyQuest = current - journey;
        mDailyQuestRatio = Mathf.Clamp01(mTimeToDailyQuest / cConstants.DailyQuestTime);
    }

    /// Checks timer to see if bag of holding is ready
    public void UpdateBOHTime()
    {
        // Same measure as the daily timer, against BOHTime and the bag's own start time.
        long current = System.DateTime.Now.ToFileTime() / 10000000;
        long journey = mBOHTime;
        mTimeToBOH = current - journey;
        mBOHRatio = Mathf.Clamp01(mTimeToBOH / cConstants.BOHTime);
    }

    /// Gets an item using an index between 0 and total number of items
    public cItem GetItemByIndex(int zIndex)
    {
        // Walks the item counts, subtracting each: with counts [2, 0, 3], index 3 gives 1, then 1,
        // then −2 and returns item type 2; an index of 5 or more runs past the total and returns
        // null.
        for (int i = 0; i < mInventory.Length; i++)
        {
            zIndex -= mInventory[i];
            if (zIndex < 0)
            {
                return cItemManager.Instance.mItem[i];
            }
        }
        return null;
    }

    // ================================================ PROGRESS ====================================================

    /// Marks a monster as discovered
    public bool DiscoverMonster(cMonsterManual.eMonsterType zMonster)
    {
        // Returns true only the first time; later calls leave both flags unchanged.
        if (!mbNewMonster[(int)zMonster] && !mbMonsterDiscovery[(int)zMonster])
        {
            mbNewMonster[(int)zMonster] = true;
            mbMonsterDiscovery[(int)zMonster] = true;
            return true;    // the monster is new
        }
        return false;       // the monster has been discovered before
    }

    /// Marks a monster as reviewed in the monster manual
    public void ReviewMonsterInfo(cMonsterManual.eMonsterType zMonster)
    {
        // Acts only while the monster is flagged new, so the progress manager hears about each
        // review once; the single key is written at once rather than at the next full save.
        if (mbNewMonster[(int)zMonster])
        {
            cProgressManager.Instance.ReviewMonster();
            mbNewMonster[(int)zMonster] = false;
            string key = "playerMonsterDiscovery" + ((int)zMonster).ToString("D3");
            CloudPrefs.SetInt(key, 1);      // 1 = discovered, not new
        }
    }

    /// Checks if monster has been discovered
    public bool IsMonsterDiscovered(cMonsterManual.eMonsterType zMonster)
    {
        return mbMonsterDiscovery[(int)zMonster];
    }

    /// Checks if a monster should be marked as new
    public bool IsMonsterNew(cMonsterManual.eMonsterType zMonster)
    {
        return mbNewMonster[(int)zMonster];
    }

    /// Marks a spell as discovered
    public bool DiscoverSpell(cSpell zSpell)
    {
        // The spell's mIndex selects its flags; only a first discovery reports to the progress
        // manager.
        int index = zSpell.mIndex;
        if (!mbNewSpell[index] && !mbSpellDiscovery[index])
        {
            mbNewSpell[index] = true;
            mbSpellDiscovery[index] = true;
            cProgressManager.Instance.DiscoverSpell();
            return true;    // the spell is new
        }
        return false;       // the spell has been discovered before
    }

    /// Marks a spell as reviewed in the spellbook
    public void ReviewSpellInfo(cSpell zSpell)
    {
        int index = zSpell.mIndex;
        // Clears the new flag and stores 1 for this spell immediately, with no check of the
        // discovery flag.
        mbNewSpell[index] = false;
        string key = "playerSpellDiscovery" + index.ToString("D3");
        CloudPrefs.SetInt(key, 1);
    }

    /// Checks if spell has been discovered
    public bool IsSpellDiscovered(int zSpellIndex)
    {
        return mbSpellDiscovery[zSpellIndex];
    }

    /// Checks if a spell should be marked as new
    public bool IsSpellNew(int zSpellIndex)
    {
        return mbNewSpell[zSpellIndex];
    }

    /// Tells the player how many zones exist, so we can allocate an array
    public void SetNumAdventures(int zAdventures)
    {
        // avoid subesquent allocations when starting new games
        if (mbLoadedAdventures)
        {
            // Only the first call allocates and reads; later calls return at once, keeping the
            // existing arrays.
            return;
        }

        mAdventureComplete = new byte[zAdventures];
        mbAdventureStarted = new bool[zAdventures];

        for (int i = 0; i < zAdventures; i++)
        {
            int value = CloudPrefs.GetInt("playerAdventure" + i.ToString("D3"));
            // The stored bitmask is cast back to a byte.
            mAdventureComplete[i] = (byte)value;
            value = CloudPrefs.GetInt("playerAdventureStarted" + i.ToString("D3"));
            if (value >= 1)
            {
                mbAdventureStarted[i] = true;
            }
        }

        mbLoadedAdventures = true;
    }

    /// Completes a quest in an zone
    public void CompleteQuest(int zAdventure, int zQuest)
    {
        Debug.Log("Completing quest " + zAdventure + "." + zQuest);

        // Quest n maps to bit n: quest 2 gives mask 4, so a state of 3 (quests 0 and 1 done)
        // becomes 7. The state is stored as a byte, so quests 0 to 7 fit.
        int progress = (1 << zQuest);
        int questState = mAdventureComplete[zAdventure];

        // only update status if quest has not been completed yet
        if ((questState & progress) != progress)
        {
            // update status
            questState |= progress;
            mAdventureComplete[zAdventure] = (byte)questState;
            // Writes this adventure's bitmask and the current stamp count to their keys at once.
            CloudPrefs.SetInt("playerAdventure" + zAdventure.ToString("D3"), questState);

            CloudPrefs.SetInt("playerStamps", mStamps);             // quicker to set SetInt then call SavePlayerData in EndGame()
        }

        // Reported on every completion, repeat or not, with the remaining health fraction, the
        // quest level minus the player's level, and the daily flag; this requires mDude to exist.
        cProgressManager.Instance.CompleteQuest(mDude.mHealth / mDude.mMaxHealth, cQuestManager.Instance.mQuest.mLevel - mLevel,
            cQuestManager.Instance.mQuest.mbDaily);
    }

    /// Checks if quest has been completed
    public bool HasCompletedQuest(int zAdventure, int zQuest)
    {
        // True only when that quest's bit is set: a state of 5 (bits 0 and 2) reports quests 0 and
        // 2 as complete.
        int progress = (1 << zQuest);
        int questState = mAdventureComplete[zAdventure];

        // if quest has been completed...
        if ((questState & progress) == progress)
        {
            return true;
        }
        return false;
    }

    /// Flags an adventure as started
    public bool StartAdventure(int zAdventure)
    {
        Debug.Log("Starting adventure " + zAdventure);
        // Returns true and writes the key only the first time an adventure starts.
        if (!mbAdventureStarted[zAdventure])
        {
            mbAdventureStarted[zAdventure] = true;
            CloudPrefs.SetInt("playerAdventureStarted" + zAdventure.ToString("D3"), 1);      // 1 = started
            return true;
        }
        return false;
    }

    /// Returns a byte representing the state of zone progress
    public byte GetAdventureState(int zAdventure)
    {
        // Raw bitmask, available only after SetNumAdventures has run.
        return mAdventureComplete[zAdventure];
    }

    /// Sets up the player's element list at the beginning of the game (did they start with only four elements? etc)
    public void SetElements(cStartingElements zElements)
    {
        // Appends to the list as it stands; SetGlyphPouch is the method that clears it.
        foreach (cGlyph.eType element in zElements.mElement)
        {
            mElementList.Add(element);
        }
    }

    public bool IsCardFull()
    {
        int max = cConstants.MaxStamps;
        // A loyalty card swaps in MaxStampsLoyal as the cap; the card counts as full at or above
        // the cap.
        if (mbLoyaltyCard)
        {
            max = cConstants.MaxStampsLoyal;
        }

        if (mStamps >= max)
        {
            return true;
        }
        return false;
    }

    /// Adds an item to the player's inventory, when the player finds it on a quest
    public void AddItem(cItem.eType zItemType)
    {
        // The item type doubles as the inventory index, and mNumItems stays equal to the sum of
        // all counts.
        mInventory[(int)zItemType]++;
        mNumItems++;
        cItem item = cItemManager.Instance.mItem[(int)zItemType];
        cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate(item.mName) + " " + cText.Instance.Translate("uiGet"), item.mIcon);
    }

    /// Matches the currently proceeding quest's pouch with what the player has in his / her glyph pouch
    public void SetGlyphPouch()
    {
        // The pouch of the worn helm replaces the whole element list.
        cGear gear = cGearManager.Instance.GetGear(cGear.eType.helm, mGearIndex[(int)cGear.eType.helm]);
        mElementList.Clear();
        // Every glyph in the worn helm's pouch is added, duplicates included.
        foreach (cGlyph.eType glyph in gear.mPouch)
        {
            mElementList.Add(glyph);
        }
    }

    /// Check if a gear item is being worn
    public bool IsGearWorn(cGear.eType zType, int zIndex)
    {
        if (mGearIndex[(int)zType] == zIndex)
        {
            return true;
        }
        return false;
    }

    /// Tries to 'wear' a piece of gear
    public bool WearGear(cGear zGear)
    {
        if (cGearManager.Instance.GetGearLevel(zGear.mType, zGear.mIndex) > 0)       // may have gotten downgraded from quest
        {
            // Only the slot index changes here; DressAvatar and UpdateResistances read it when
            // they next run.
            mGearIndex[(int)zGear.mType] = zGear.mIndex;
            return true;
        }
        return false;
    }

    public void LevelUp()
    {
        // Level is capped at 50; at the cap XP is not reset and metrics are not told.
        if (mLevel < 50)
        {
            mLevel++;
            mXP = 0;            // leave extra XP as a gift to the king / queen
            cProgressManager.Instance.LevelUp(mLevel);      // tell metrics
        }

        // NOTE: Level up check is above
        if (mLevel == cConstants.SpellUnlock4)
        {
            // Spell length follows whichever unlock level equals the current level, so reaching
            // SpellUnlock5 sets 5 even if SpellUnlock4 was never matched; levels between unlocks
            // leave it unchanged.
            mSpellLength = 4;
        }
        else if (mLevel == cConstants.SpellUnlock5)
        {
            mSpellLength = 5;
        }
        else if (mLevel == cConstants.SpellUnlock6)
        {
            mSpellLength = 6;
        }

        SavePlayerData();       // do this right away in case player crashes before game ends
    }

    /// Returns the familiar break value needed for a special attack
    public float GetMaxFamiliarBreakValue()
    {
        // Grows by one per level: at level 10 the bar needs MaxFamiliarBreak + 10.
        return cConstants.MaxFamiliarBreak + mLevel;
    }

    /// Plays a special attack when familiar break bar is full
    public void FamiliarBreak(cAttack zAttack)
    {
        mDude.SetAttack(zAttack);
        mDude.SetState(cDude.eState.toAttack);
        cMessageManager.Instance.Attack(cText.Instance.Translate(zAttack.mName));
        // Needs a chosen familiar, because mFamiliarType indexes the break array and numFamiliars
        // is one past its end.
        mFamiliarBreak[(int)mFamiliarType] = 0.0f;
    }

    /// True if player won enough material to show materials screen
    public bool HasQuestMaterials()
    {
        if (mQuestMaterials.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// Counts discovered spells for achievements
    public int SpellsDiscovered()
    {
        int spells = 0;
        for (int i = 0; i < mbSpellDiscovery.Length; i++)
        {
            if (mbSpellDiscovery[i])
            {
                spells++;
            }
        }
        return spells;
    }

    void OnApplicationFocus(bool zbFocus)
    {
        // Regaining focus reapplies the time-based mana refill.
        if (zbFocus)
        {
            // call the function that updates the mana
            UpdateMana();
        }
    }

    // ============================================= CHALLENGES ===============================================
    public void SaveChallengeScores()
    {
        // Keys run leaderboard00 to leaderboard09 and match those used by LoadChallengeScores and
        // CloudSave.
        for (int i = 0; i < mChallengeScores.Length; i++)
        {
            CloudPrefs.SetInt("leaderboard" + i.ToString("D2"), mChallengeScores[i]);
        }
    }

    public void LoadChallengeScores()
    {
        for (int i = 0; i < mChallengeScores.Length; i++)
        {
            // Overwrites the defaults seeded by ResetChallengeScores.
            mChallengeScores[i] = CloudPrefs.GetInt("leaderboard" + i.ToString("D2"));
        }
    }

    public void AddChallengeScore()
    {
        for (int i = 0; i < mChallengeScores.Length; i++)
        {
            // Inserts into the descending table: with rows 25000, 20000, 15250 and a score of
            // 18000, row 1 is the first smaller one, so rows 1 to 8 shift down one, the last row
            // drops out and 18000 takes row 1. A tie does not displace the existing score, so an
            // equal score goes below it.
            if (mScore > mChallengeScores[i])
            {
                for (int j = mChallengeScores.Length - 2; j >= i; j--)
                {
                    mChallengeScores[j + 1] = mChallengeScores[j];
                }
                mChallengeScores[i] = mScore;
                Instance.SaveChallengeScores();
                mChallengeScoreIndex = i;
                return;
            }
        }
        mChallengeScoreIndex = -1;
    }

    public void AddBagOfHolding()
    {
        // Moves the bag's gems and gold into the balances, resets all three bag counters to their
        // base values and saves the bag.
        mGems += Instance.mBOHGems;
        mGold += Instance.mBOHGold;
        mBOHGems = cConstants.BOHGemsBase;
        mBOHGold = cConstants.BOHGoldBase;
        mBOHMaterials = cConstants.BOHMaterialsBase;
        SaveBagOfHolding();
    }

    // ======================================= INTERSTITIAL ============================================

    /// Checks if user passed interstitial threshold after game ends
    public bool CheckForInterstitial()
    {
        if (mbPatronMode || mbCoinDoubler || mbLoyaltyCard)     // premium users do not see ads
        {
            return false;
        }

        // The countdown runs only after the first boss is beaten, and it keeps falling below zero
        // until ResetInterstitial refills it.
        if (HasBeatenFirstBoss())
        {
            mInterstitial--;
            Debug.Log("Checking for Interstitial: " + mInterstitial);
            if (mInterstitial <= 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasBeatenFirstBoss()
    {
        // 0x1F has bits 0 to 4 set, so this matches only when quests 0 to 4 of adventure 0 are
        // complete and no higher quest bit is set.
        if (mAdventureComplete != null && mAdventureComplete[0] == 0x1F)
        {
            return true;
        }
        return false;
    }

    /// If interstitial occured, call right after
    public void ResetInterstitial()
    {
        mbInterstitial = false;
        // Refills the countdown with InterstitialGap rather than the starting BaseInterstitial,
        // counts the ad, then loads the Game scene.
        mInterstitial = cConstants.InterstitialGap;
        mAdCount++;

        cTransitionManager.Instance.LoadLevel("Game");
    }

    // ============================================= CLOUD SAVE ===============================================

    /// Kicks off the cloud up/download process
    public void CloudSave()
    {
        // Builds string dictionaries with the same key names as the local store so OnDownloaded
        // can read them back; the public part holds level, character, worn gear and save time, and
        // the private part holds the rest.
        Debug.Log("Creating dictionaries for cloud save");

        // create the server profile
        cServerProfile data = new cServerProfile();

        // create the public data
        Dictionary<string, string> publicData = new Dictionary<string, string>();
        publicData.Add("playerLevel", mLevel.ToString());
        publicData.Add("playerCharacter", ((int)mCharacterType).ToString());
        for (int i = 0; i < mGearIndex.Length; i++)
        {
            string key = "playerGear" + i.ToString("D2");
            publicData.Add(key, mGearIndex[i].ToString());
        }
        // The save time goes in the public part; OnDownloaded reads it first to decide whether to
        // apply the profile.
        publicData.Add("playerSaveTime", mSaveTime.ToString());

        // create the private data
        Dictionary<string, string> privateData = new Dictionary<string, string>();
        privateData.Add("playerXP", mXP.ToString());
        privateData.Add("playerPackSize", mPackSize.ToString());
        privateData.Add("playerSpellLength", mSpellLength.ToString());
        if (mbComboSpells)
        {
            privateData.Add("playerComboSpells", "1");
        }
        else
        {
            privateData.Add("playerComboSpells", "0");
        }
        privateData.Add("playerCharacter", ((int)mCharacterType).ToString());
        // gear
        for (int i = 0; i < cGearManager.Instance.mHelmLevel.Length; i++)
        {
            // Gear levels are read straight from the gear manager's four level arrays.
            privateData.Add("gearHelmLevel" + i.ToString("D2"), cGearManager.Instance.mHelmLevel[i].ToString());
        }
        for (int i = 0; i < cGearManager.Instance.mRobeLevel.Length; i++)
        {
            privateData.Add("gearRobeLevel" + i.ToString("D2"), cGearManager.Instance.mRobeLevel[i].ToString());
        }
        for (int i = 0; i < cGearManager.Instance.mStaffLevel.Length; i++)
        {
            privateData.Add("gearStaffLevel" + i.ToString("D2"), cGearManager.Instance.mStaffLevel[i].ToString());
        }
        for (int i = 0; i < cGearManager.Instance.mOffhandLevel.Length; i++)
        {
            privateData.Add("gearOffhandLevel" + i.ToString("D2"), cGearManager.Instance.mOffhandLevel[i].ToString());
        }
        privateData.Add("playerGold", mGold.ToString());
        privateData.Add("playerGems", mGems.ToString());
        // inventory
        for (int i = 0; i < mInventory.Length; i++)
        {
            string key = "playerInventory" + i.ToString("D2");
            privateData.Add(key, mInventory[i].ToString());
        }
        for (int i = 0; i < mMaterials.Length; i++)
        {
            privateData.Add("playerMaterial" + i.ToString("D2"), mMaterials[i].ToString());
        }
        privateData.Add("playerStamps", mStamps.ToString());
        // progress
        for (int i = 0; i < mbMonsterDiscovery.Length; i++)
        {
            string key = "playerMonsterDiscovery" + i.ToString("D3");
            if (!mbMonsterDiscovery[i])
            {
                privateData.Add(key, "0");      // undiscovered
            }
            else if (mbNewMonster[i])
            {
                privateData.Add(key, "2");      // new
            }
            else
            {
                privateData.Add(key, "1");      // discovered
            }
        }
        for (int i = 0; i < mbSpellDiscovery.Length; i++)
        {
            string key = "playerSpellDiscovery" + i.ToString("D3");
            if (!mbSpellDiscovery[i])
            {
                privateData.Add(key, "0");      // undiscovered
            }
            else if (mbNewSpell[i])
            {
                privateData.Add(key, "2");      // new
            }
            else
            {
                privateData.Add(key, "1");      // discovered
            }
        }
        // upgrades
        if (mbCoinDoubler)
        {
            privateData.Add("playerCoinDoubler", "1");
        }
        else
        {
            privateData.Add("playerCoinDoubler", "0");
        }
        if (mbLoyaltyCard)
        {
            privateData.Add("playerLoyaltyCard", "1");
        }
        else
        {
            privateData.Add("playerLoyaltyCard", "0");
        }
        // familiar
        privateData.Add("playerFamiliar", ((int)mFamiliarType).ToString());
        for (int i = 0; i < mFamiliarLevel.Length; i++)
        {
            privateData.Add("playerFamiliarLevel" + i.ToString("D2"), mFamiliarLevel[i].ToString());
            privateData.Add("playerFamiliarBreak" + i.ToString("D2"), mFamiliarBreak[i].ToString());
            privateData.Add("playerFamiliarName" + i.ToString("D2"), mFamiliarName[i]);
        }
        // patron mode
        if (mbPatronMode)
        {
            privateData.Add("playerPatronMode", "1");
        }
        else
        {
            privateData.Add("playerPatronMode", "0");
        }
        // spells
        for (int i = 0; i < cSpellBook.Instance.mUpgradeLevel.Length; i++)
        {
            privateData.Add("playerSpellLevel" + i.ToString("D3"), cSpellBook.Instance.mUpgradeLevel[i].ToString());
        }
        // gear
        for (int i = 0, j = mEquipUpgradeState.GetLength(0); i < j; i++)
        {
            string EUS = string.Empty;
            for (int k = 0; k < (int)cPlayer.eAttribute.numAttributes; k++)
            {
                EUS += (char)(mEquipUpgradeState[i, k] + 32);
            }
            privateData.Add("playerEquipUpgradeState" + i.ToString("D3"), EUS);
        }
        // achievement unlock
        if (mbCheatMode)
        {
            privateData.Add("playerCheatMode", "1");
        }
        else
        {
            privateData.Add("playerCheatMode", "0");
        }
        // daily environment
        privateData.Add("playerEnvironment", ((int)mDailyEnvironment).ToString());
        // bag of holding
        privateData.Add("playerBOHGems", mBOHGems.ToString());
        privateData.Add("playerBOHGold", mBOHGold.ToString());
        privateData.Add("playerBOHMaterials", mBOHMaterials.ToString());
        // interstitial
        privateData.Add("playerInterstitial", mInterstitial.ToString());
        privateData.Add("playerAdCount", mAdCount.ToString());
        privateData.Add("playerRefillCancelCount", mRefillCancelCount.ToString());

        // bonus mana
        privateData.Add("playerBonusMana", mBonusMana.ToString());
        privateData.Add("playerMana", mMana.ToString());

        // leaderboard
        for (int i = 0; i < mChallengeScores.Length; i++)
        {
            privateData.Add("leaderboard" + i.ToString("D2"), mChallengeScores[i].ToString());
        }

        data.mPublicProfile = publicData;
        data.mPrivateProfile = privateData;
        cServerProfiles upload = new cServerProfiles();
        // OnUploaded receives the upload result through this callback.
        upload.UploadProfile(data, OnUploaded);
    }

    public void OnUploaded(bool zbUploaded)
    {
        // Only reports the status to the UI; local data is left unchanged.
        if (zbUploaded)
        {
            Debug.Log("Uploaded save to cloud");
            // set the UI status
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.uploadSuccess);
        }
        else
        {
            Debug.Log("Upload failed");
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.uploadFail);
        }
    }

    public void OnDownloaded(cServerProfile zProfile)
    {
        Debug.Log("Download successful");
        long newTime;
        // TryParse leaves 0 when the time is absent or unparsable, and equal times also take the
        // cloud copy. When it is applied, the values are then written locally through
        // SavePlayerData, which also saves mana, scores and progress from memory.
        long.TryParse(zProfile.mPublicProfile["playerSaveTime"], out newTime);
        if (newTime >= mSaveTime)
        {
            Debug.Log("Cloud data is more recent. Replacing local data");
            mSaveTime = newTime;
            // player save data
            int.TryParse(zProfile.mPublicProfile["playerLevel"], out mLevel);
            int character;
            int.TryParse(zProfile.mPublicProfile["playerCharacter"], out character);
            mCharacterType = (cAvatarManager.eType)character;
            for (int i = 0; i < mGearIndex.Length; i++)
            {
                string key = "playerGear" + i.ToString("D2");
                // TryParse writes straight into the fields and arrays, so a value that fails to
                // parse becomes 0 rather than keeping the local one.
                int.TryParse(zProfile.mPublicProfile[key], out mGearIndex[i]);
            }
            mNumItems = 0;
            float.TryParse(zProfile.mPrivateProfile["playerXP"], out mXP);
            int.TryParse(zProfile.mPrivateProfile["playerPackSize"], out mPackSize);
            int.TryParse(zProfile.mPrivateProfile["playerSpellLength"], out mSpellLength);
            int temp;
            int.TryParse(zProfile.mPrivateProfile["playerComboSpells"], out temp);
            if (temp == 1)
            {
                mbComboSpells = true;
            }
            else
            {
                mbComboSpells = false;
            }
            int.TryParse(zProfile.mPrivateProfile["playerBonusMana"], out mBonusMana);
            for (int i = 0; i < mInventory.Length; i++)
            {
                string key = "playerInventory" + i.ToString("D2");
                int.TryParse(zProfile.mPrivateProfile[key], out mInventory[i]);
                mNumItems += mInventory[i];
            }
            for (int i = 0; i < cGearManager.Instance.mHelmLevel.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["gearHelmLevel" + i.ToString("D2")], out cGearManager.Instance.mHelmLevel[i]);
            }
            for (int i = 0; i < cGearManager.Instance.mRobeLevel.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["gearRobeLevel" + i.ToString("D2")], out cGearManager.Instance.mRobeLevel[i]);
            }
            for (int i = 0; i < cGearManager.Instance.mStaffLevel.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["gearStaffLevel" + i.ToString("D2")], out cGearManager.Instance.mStaffLevel[i]);
            }
            for (int i = 0; i < cGearManager.Instance.mOffhandLevel.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["gearOffhandLevel" + i.ToString("D2")], out cGearManager.Instance.mOffhandLevel[i]);
            }
            for (int i = 0; i < mbMonsterDiscovery.Length; i++)
            {
                string key = "playerMonsterDiscovery" + i.ToString("D3");
                int.TryParse(zProfile.mPrivateProfile[key], out temp);
                if (temp == 0)
                {
                    mbMonsterDiscovery[i] = false;
                    mbNewMonster[i] = false;
                }
                else if (temp == 1)
                {
                    mbMonsterDiscovery[i] = true;
                    mbNewMonster[i] = false;
                }
                else
                {
                    mbMonsterDiscovery[i] = true;
                    mbNewMonster[i] = true;
                }
            }
            for (int i = 0; i < mbSpellDiscovery.Length; i++)
            {
                string key = "playerSpellDiscovery" + i.ToString("D3");
                int.TryParse(zProfile.mPrivateProfile[key], out temp);
                if (temp == 0)
                {
                    mbSpellDiscovery[i] = false;
                    mbNewSpell[i] = false;
                }
                else if (temp == 1)
                {
                    mbSpellDiscovery[i] = true;
                    mbNewSpell[i] = false;
                }
                else
                {
                    mbSpellDiscovery[i] = true;
                    mbNewSpell[i] = true;
                }
            }
            int.TryParse(zProfile.mPrivateProfile["playerStamps"], out mStamps);
            for (int i = 0; i < mMaterials.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["playerMaterial" + i.ToString("D2")], out mMaterials[i]);
            }
            int.TryParse(zProfile.mPrivateProfile["playerCoinDoubler"], out temp);
            if (temp == 1)
            {
                mbCoinDoubler = true;
            }
            else
            {
                mbCoinDoubler = false;
            }
            int.TryParse(zProfile.mPrivateProfile["playerLoyaltyCard"], out temp);
            if (temp == 1)
            {
                mbLoyaltyCard = true;
            }
            else
            {
                mbLoyaltyCard = false;
            }
            int.TryParse(zProfile.mPrivateProfile["playerGold"], out mGold);
            int.TryParse(zProfile.mPrivateProfile["playerGems"], out mGems);
            int.TryParse(zProfile.mPrivateProfile["playerFamiliar"], out temp);
            mFamiliarType = (cFamiliar.eType)temp;
            for (int i = 0; i < mFamiliarLevel.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["playerFamiliarLevel" + i.ToString("D2")], out mFamiliarLevel[i]);
                float.TryParse(zProfile.mPrivateProfile["playerFamiliarBreak" + i.ToString("D2")], out mFamiliarBreak[i]);
                mFamiliarName[i] = zProfile.mPrivateProfile["playerFamiliarName" + i.ToString("D2")];
            }
            int.TryParse(zProfile.mPrivateProfile["playerPatronMode"], out temp);
            if (temp == 1)
            {
                mbPatronMode = true;
            }
            else
            {
                mbPatronMode = false;
            }
            for (int i = 0; i < cSpellBook.Instance.mUpgradeLevel.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["playerSpellLevel" + i.ToString("D3")], out cSpellBook.Instance.mUpgradeLevel[i]);
            }
            for (int i = 0, j = mEquipUpgradeState.GetLength(0); i < j; i++)
            {
                string EUS = zProfile.mPrivateProfile["playerEquipUpgradeState" + i.ToString("D3")];
                if (EUS.Length > 0)
                {
                    for (int k = 0; k < (int)cPlayer.eAttribute.numAttributes; k++)
                    {
                        mEquipUpgradeState[i, k] = EUS[k] - 32;
                    }
                }
            }
            int.TryParse(zProfile.mPrivateProfile["playerCheatMode"], out temp);
            if (temp == 1)
            {
                mbCheatMode = true;
            }
            else
            {
                mbCheatMode = false;    // if cloud is overriding local with older data, exploits will be erased
            }
            int.TryParse(zProfile.mPrivateProfile["playerEnvironment"], out temp);
            mDailyEnvironment = (cMonsterManual.eMonsterEnvironment)temp;
            int.TryParse(zProfile.mPrivateProfile["playerBOHGems"], out mBOHGems);
            int.TryParse(zProfile.mPrivateProfile["playerBOHGold"], out mBOHGold);
            int.TryParse(zProfile.mPrivateProfile["playerBOHMaterials"], out mBOHMaterials);
            int.TryParse(zProfile.mPrivateProfile["playerInterstitial"], out mInterstitial);
            int.TryParse(zProfile.mPrivateProfile["playerAdCount"], out mAdCount);
            int.TryParse(zProfile.mPrivateProfile["playerRefillCancelCount"], out mRefillCancelCount);

            // challenge scores
            for (int i = 0; i < mChallengeScores.Length; i++)
            {
                int.TryParse(zProfile.mPrivateProfile["leaderboard" + i.ToString("D2")], out mChallengeScores[i]);
            }

            // save the downloaded data to the local save
            SavePlayerData();

            // set the UI status
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadSuccess);
        }
        else
        {
            Debug.Log("Local data is more recent. Download cancelled");
            // The local copy is kept as it is, and the UI shows the download as failed.
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadFail);
        }

        // The title screen is told the profile has loaded whether or not the cloud copy was
        // applied.
        if (cTitleScreen.Instance != null)
        {
            cTitleScreen.Instance.ProfileLoaded();
        }
    }
}
