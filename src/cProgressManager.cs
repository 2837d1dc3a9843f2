using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Advertisements;
#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.Purchasing;
#endif

public class cProgressManager : MonoBehaviour
{
  public static cProgressManager Instance = null;

  public int mCastTotal;
  public int mCastTwo;
  public int mCastThree;
  public int mCastFour;
  public int mCastFive;
  public int mCastCombo;
  public int mCastSummon;
  public int mCastNull;
  public int[] mUseGlyphs;
  public int mMaxChain;
  public int mChains;
  public int mReversals;
  public int mBackfires;
  public int mPowerUps;
  public int mAftertouch;
  public int mItems;
  public int[] mComboType;
  public int mCharacter;
  public int mFamiliar;
  public int mKills;
  public int mQuestsStarted;
  public int mQuestsCompleted;
  public int mQuestsFailed;
  public int mDailyQuests;
  public int mMaxLevel;
  public int mCrafted;
  public int mUpgraded;
  public int mMaxDamage;
  private bool mbCrafting;
  public int mPokes;
  public int mDiscoveredSpells;
  public int mWavesSurvived;
  public int mPatronMode;
  public int mManaRestore;
  public int mChallengeModeScore;
  public int mCurrentAdventure;
  public int mAugmentation;
  public int mHighestUpgradeLevel;
  public int mHighestAugmentationLevel;
  public int mReviewMonster;
  public int mToTheWire;
  public int mAlchemy;
  public int mFearless;
  public int mTipRat;
  public int mMaxPetLevel;
  public int mNumPets;
  public int[] mAchievement;
  private List<cAchievementPanel> mPanelList;
  private List<cAchievementPanel> mClaimableList;
  private List<cAchievementPanel> mClaimedList;
  public int[] mGemValue;

	void Awake()
	{
		Instance = this;
    mUseGlyphs = new int[cConstants.NumGlyphs];
    mComboType = new int[cSpellBook.Instance.mComboSpell.Length];
    mPanelList = new List<cAchievementPanel>();
    mClaimableList = new List<cAchievementPanel>();
    mClaimedList = new List<cAchievementPanel>();
    mAchievement = new int[(int)eAchievementType.numAchievements];
	}

	// Use this for initialization
	void Start ()
  {
	}
	
	// Update is called once per frame
	void Update ()
  {
	}

  public int UnclaimedAchievements()
  {
    int count = 0;
    for (int ii = 0; ii < mAchievement.Length; ii++)
    {
      if (mAchievement[ii] == 1)
      {
        count++;
      }
    }
    return count;
  }

  public void SaveProgress()
  {
    CloudPrefs.SetInt("progressCastTotal", mCastTotal);
    CloudPrefs.SetInt("progressCastTwo", mCastTwo);
    CloudPrefs.SetInt("progressCastThree", mCastThree);
    CloudPrefs.SetInt("progressCastFour", mCastFour);
    CloudPrefs.SetInt("progressCastFive", mCastFive);
    CloudPrefs.SetInt("progressCastCombo", mCastCombo);
    CloudPrefs.SetInt("progressCastSummon", mCastSummon);
    for (int ii = 0; ii < mUseGlyphs.Length; ii++)
    {
      CloudPrefs.SetInt("progressUseGlyphs" + ii.ToString(), mUseGlyphs[ii]);
    }
    CloudPrefs.SetInt("progressChains", mChains);
    CloudPrefs.SetInt("progressMaxChain", mMaxChain);
    CloudPrefs.SetInt("progressReversals", mReversals);
    CloudPrefs.SetInt("progressBackfires", mBackfires);
    CloudPrefs.SetInt("progressPowerUps", mPowerUps);
    CloudPrefs.SetInt("progressAftertouch", mAftertouch);
    CloudPrefs.SetInt("progressItems", mItems);
    for (int ii = 0; ii < mComboType.Length; ii++)
    {
      CloudPrefs.SetInt("progressComboType" + ii.ToString("D2"), mComboType[ii]);
    }
    CloudPrefs.SetInt("progressKills", mKills);
    CloudPrefs.SetInt("progressQuestsStarted", mQuestsStarted);
    CloudPrefs.SetInt("progressQuestsCompleted", mQuestsCompleted);
    CloudPrefs.SetInt("progressQuestsFailed", mQuestsFailed);
    CloudPrefs.SetInt("progressDailyQuests", mDailyQuests);
    CloudPrefs.SetInt("progressMaxLevel", mMaxLevel);
    CloudPrefs.SetInt("progressCrafted", mCrafted);
    CloudPrefs.SetInt("progressUpgraded", mUpgraded);
    CloudPrefs.SetInt("progressMaxDamage", mMaxDamage);
    CloudPrefs.SetInt("progressPokes", mPokes);
    CloudPrefs.SetInt("progressDiscoverSpells", mDiscoveredSpells);
    CloudPrefs.SetInt("progressWavesSurvived", mWavesSurvived);
    CloudPrefs.SetInt("progressPatronMode", mPatronMode);
    CloudPrefs.SetInt("progressManaRestore", mManaRestore);
    CloudPrefs.SetInt("progressChallengeModeScore", mChallengeModeScore);
    for (int ii = 0; ii < mAchievement.Length; ii++)
    {
      CloudPrefs.SetInt("progressAchievements" + ii.ToString("D2"), mAchievement[ii]);
    }
    CloudPrefs.SetInt("progressCurrentAdventure", mCurrentAdventure);
    CloudPrefs.SetInt("progressAugmentation", mAugmentation);
    CloudPrefs.SetInt("progressHighestUpgradeLevel", mHighestUpgradeLevel);
    CloudPrefs.SetInt("progressHighestAugmentationLevel", mHighestAugmentationLevel);
    CloudPrefs.SetInt("progressReviewedMonsters", mReviewMonster);
    CloudPrefs.SetInt("progressToTheWire", mToTheWire);
    CloudPrefs.SetInt("progressAlchemy", mAlchemy);
    CloudPrefs.SetInt("progressFearless", mFearless);
    CloudPrefs.SetInt("progressTipRat", mTipRat);
    CloudPrefs.SetInt("progressMaxPetLevel", mMaxPetLevel);
    CloudPrefs.SetInt("progressNumPets", mNumPets);
  }

  public void LoadProgress()
  {
    mCastTotal = CloudPrefs.GetInt("progressCastTotal");
    mCastTwo = CloudPrefs.GetInt("progressCastTwo");
    mCastThree = CloudPrefs.GetInt("progressCastThree");
    mCastFour = CloudPrefs.GetInt("progressCastFour");
    mCastFive = CloudPrefs.GetInt("progressCastFive");
    mCastCombo = CloudPrefs.GetInt("progressCastCombo");
    mCastSummon = CloudPrefs.GetInt("progressCastSummon");
    for (int ii = 0; ii < mUseGlyphs.Length; ii++)
    {
      mUseGlyphs[ii] = CloudPrefs.GetInt("progressUseGlyphs" + ii.ToString());
    }
    mChains = CloudPrefs.GetInt("progressChains");
    mMaxChain = CloudPrefs.GetInt("progressMaxChain");
    mReversals = CloudPrefs.GetInt("progressReversals");
    mBackfires = CloudPrefs.GetInt("progressBackfires");
    mPowerUps = CloudPrefs.GetInt("progressPowerUps");
    mAftertouch = CloudPrefs.GetInt("progressAftertouch");
    mItems = CloudPrefs.GetInt("progressItems");
    for (int ii = 0; ii < mComboType.Length; ii++)
    {
      mComboType[ii] = CloudPrefs.GetInt("progressComboType" + ii.ToString("D2"));
    }
    mKills = CloudPrefs.GetInt("progressKills");
    mQuestsStarted = CloudPrefs.GetInt("progressQuestsStarted");
    mQuestsCompleted = CloudPrefs.GetInt("progressQuestsCompleted");
    mQuestsFailed = CloudPrefs.GetInt("progressQuestsFailed");
    mDailyQuests = CloudPrefs.GetInt("progressDailyQuests");
    mMaxLevel = CloudPrefs.GetInt("progressMaxLevel");
    mCrafted = CloudPrefs.GetInt("progressCrafted");
    mUpgraded = CloudPrefs.GetInt("progressUpgraded");
    mMaxDamage = CloudPrefs.GetInt("progressMaxDamage");
    mPokes = CloudPrefs.GetInt("progressPokes");
    mDiscoveredSpells = CloudPrefs.GetInt("progressDiscoverSpells");
    mWavesSurvived = CloudPrefs.GetInt("progressWavesSurvived");
    mPatronMode = CloudPrefs.GetInt("progressPatronMode");
    if (mPatronMode >= cConstants.PatronTierPurchases)
    {
      cPlayer.Instance.mbPatronMode = true;
    }
    mManaRestore = CloudPrefs.GetInt("progressManaRestore");
    mChallengeModeScore = CloudPrefs.GetInt("progressChallengeModeScore");
    for (int ii = 0; ii < mAchievement.Length; ii++)
    {
      mAchievement[ii] = CloudPrefs.GetInt("progressAchievements" + ii.ToString("D2"));
    }
    mCurrentAdventure = CloudPrefs.GetInt("progressCurrentAdventure");
    mAugmentation = CloudPrefs.GetInt("progressAugmentation");
    mHighestUpgradeLevel = CloudPrefs.GetInt("progressHighestUpgradeLevel");
    mHighestAugmentationLevel = CloudPrefs.GetInt("progressHighestAugmentationLevel");
    mReviewMonster = CloudPrefs.GetInt("progressReviewedMonsters");
    mToTheWire = CloudPrefs.GetInt("progressToTheWire");
    mAlchemy = CloudPrefs.GetInt("progressAlchemy");
    mFearless = CloudPrefs.GetInt("progressFearless");
    mTipRat = CloudPrefs.GetInt("progressTipRat");
    mMaxPetLevel = CloudPrefs.GetInt("progressMaxPetLevel");
    mNumPets = CloudPrefs.GetInt("progressNumPets");
  }

  public void Cast(cSpell zSpell)
  {
    if (zSpell == null)
    {
      mCastNull++;
      return;
    }
    mCastTotal++;
    if (mCastTotal >= 10 && UnlockAchievement(eAchievementType.achievement10Spells))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement10Spells"), cText.Instance.Translate("achievement10SpellsInfo"), mGemValue[(int)eAchievementType.achievement10Spells]);
    }
    else if (mCastTotal >= 100 && UnlockAchievement(eAchievementType.achievement100Spells))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement100Spells"), cText.Instance.Translate("achievement100SpellsInfo"), mGemValue[(int)eAchievementType.achievement100Spells]);
    }
    else if (mCastTotal >= 1000 && UnlockAchievement(eAchievementType.achievement1000Spells))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement1000Spells"), cText.Instance.Translate("achievement1000SpellsInfo"), mGemValue[(int)eAchievementType.achievement1000Spells]);
    }
    else if (mCastTotal >= 10000 && UnlockAchievement(eAchievementType.achievement10000Spells))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement10000Spells"), cText.Instance.Translate("achievement10000SpellsInfo"), mGemValue[(int)eAchievementType.achievement10000Spells]);
    }
    if (zSpell.mElement[0] != zSpell.mElement[1])
    {
      if (UnlockAchievement(eAchievementType.achievementFirstCombo))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstCombo"), cText.Instance.Translate("achievementFirstComboInfo"), mGemValue[(int)eAchievementType.achievementFirstCombo]);
      }
      mCastCombo++;
      if (mCastCombo >= 100 && UnlockAchievement(eAchievementType.achievementCombos))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementCombos"), cText.Instance.Translate("achievementCombosInfo"), mGemValue[(int)eAchievementType.achievementCombos]);
      }
      if (mCastCombo >= 1000 && UnlockAchievement(eAchievementType.achievementCombogeddon))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementCombogeddon"), cText.Instance.Translate("achievementCombogeddonInfo"), mGemValue[(int)eAchievementType.achievementCombogeddon]);
      }
    }
    else if (zSpell.mElement.Length == 2)
    {
      if (UnlockAchievement(eAchievementType.achievementFirstTwo))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstTwo"), cText.Instance.Translate("achievementFirstTwoInfo"), mGemValue[(int)eAchievementType.achievementFirstTwo]);
      }
      mCastTwo++;
      if (mCastTwo >= 100 && UnlockAchievement(eAchievementType.achievement2GlyphSpells))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement2GlyphSpells"), cText.Instance.Translate("achievement2GlyphSpellsInfo"), mGemValue[(int)eAchievementType.achievement2GlyphSpells]);
      }
    }
    else if (zSpell.mElement.Length == 3)
    {
      if (UnlockAchievement(eAchievementType.achievementFirstThree))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstThree"), cText.Instance.Translate("achievementFirstThreeInfo"), mGemValue[(int)eAchievementType.achievementFirstThree]);
      }
      mCastThree++;
      if (mCastThree >= 100 && UnlockAchievement(eAchievementType.achievement3GlyphSpells))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement3GlyphSpells"), cText.Instance.Translate("achievement3GlyphSpellsInfo"), mGemValue[(int)eAchievementType.achievement3GlyphSpells]);
      }
    }
    else if (zSpell.mElement.Length == 4)
    {
      if (UnlockAchievement(eAchievementType.achievementFirstFour))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstFour"), cText.Instance.Translate("achievementFirstFourInfo"), mGemValue[(int)eAchievementType.achievementFirstFour]);
      }
      mCastFour++;
      if (mCastFour >= 100 && UnlockAchievement(eAchievementType.achievement4GlyphSpells))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement4GlyphSpells"), cText.Instance.Translate("achievement4GlyphSpellsInfo"), mGemValue[(int)eAchievementType.achievement4GlyphSpells]);
      }
    }
    else if (zSpell.mElement.Length == 5)
    {
      if (UnlockAchievement(eAchievementType.achievementFirstFive))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstFive"), cText.Instance.Translate("achievementFirstFiveInfo"), mGemValue[(int)eAchievementType.achievementFirstFive]);
      }
      mCastFive++;
      if (mCastFive >= 100 && UnlockAchievement(eAchievementType.achievement5GlyphSpells))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement5GlyphSpells"), cText.Instance.Translate("achievement5GlyphSpellsInfo"), mGemValue[(int)eAchievementType.achievement5GlyphSpells]);
      }
    }
    else if (zSpell.mElement.Length == 6)
    {
      if (UnlockAchievement(eAchievementType.achievementFirstSummon))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstSummon"), cText.Instance.Translate("achievementFirstSummonInfo"), mGemValue[(int)eAchievementType.achievementFirstSummon]);
      }
      mCastSummon++;
      if (mCastSummon >= 100 && UnlockAchievement(eAchievementType.achievementSummons))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementSummons"), cText.Instance.Translate("achievementSummonsInfo"), mGemValue[(int)eAchievementType.achievementSummons]);
      }
    }
  }

  public bool UnlockAchievement(eAchievementType zAchievement)
  {
    if (mAchievement[(int)zAchievement] == 0)
    {
      mAchievement[(int)zAchievement] = 1;
      if (cStatusPanel.Instance != null)
      {
        cStatusPanel.Instance.CheckForAchievements();
      }
      return true;
    }
    return false;
  }

  public void ClaimAchievement(eAchievementType zAchievement)
  {
    mAchievement[(int)zAchievement] = 2;
    if (cStatusPanel.Instance != null)
    {
      cStatusPanel.Instance.CheckForAchievements();
    }
    cPlayer.Instance.AddGems(mGemValue[(int)zAchievement]);
    cPlayer.Instance.SavePlayerData();
  }

  public void ComboType(int zIndex)
  {
    mComboType[zIndex]++;
  }

  public void UseGlyphs(List<cGlyph> zGlyphList)
  {
    foreach (cGlyph glyph in zGlyphList)
    {
      if ((int)glyph.mType < cConstants.NumGlyphs)
      {
        mUseGlyphs[(int)glyph.mType]++;
      }
    }
  }

  public void Chain(int zChain)
  {
    mChains++;
    if (zChain > mMaxChain)
    {
      mMaxChain = zChain;
    }
    if (UnlockAchievement(eAchievementType.achievementFirstChain))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstChain"), cText.Instance.Translate("achievementFirstChainInfo"), mGemValue[(int)eAchievementType.achievementFirstChain]);
    }
    if (mMaxChain >= 10 && UnlockAchievement(eAchievementType.achievementChains))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementChains"),cText.Instance.Translate("achievementChainsInfo"), mGemValue[(int)eAchievementType.achievementChains]);
    }
  }

  public void Reversal()
  {
    mReversals++;
    if (UnlockAchievement(eAchievementType.achievementFirstReversal))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstReversal"), cText.Instance.Translate("achievementFirstReversalInfo"), mGemValue[(int)eAchievementType.achievementFirstReversal]);
    }
    else if (mReversals >= 50 && UnlockAchievement(eAchievementType.achievementReversals))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementReversals"), cText.Instance.Translate("achievementReversalsInfo"), mGemValue[(int)eAchievementType.achievementReversals]);
    }
  }

  public void Backfire()
  {
    mBackfires++;
    if (UnlockAchievement(eAchievementType.achievementWhoops))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementWhoops"), cText.Instance.Translate("achievementWhoopsInfo"), mGemValue[(int)eAchievementType.achievementWhoops]);
    }
  }

  public void CharSelect(int zCharacter, int zFamiliar)
  {
    mCharacter = zCharacter;
    mFamiliar = zFamiliar;
    cPlayer.Instance.SavePlayerData();
  }

  public void Kill()
  {
    mKills++;
    if (mKills >= 100 && UnlockAchievement(eAchievementType.achievement100Kills))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement100Kills"), cText.Instance.Translate("achievement100KillsInfo"), mGemValue[(int)eAchievementType.achievement100Kills]);
    }
    else if (mKills >= 500 && UnlockAchievement(eAchievementType.achievement500Kills))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement500Kills"), cText.Instance.Translate("achievement500KillsInfo"), mGemValue[(int)eAchievementType.achievement500Kills]);
    }
    else if (mKills >= 5000 && UnlockAchievement(eAchievementType.achievement5000Kills))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievement5000Kills"), cText.Instance.Translate("achievement5000KillsInfo"), mGemValue[(int)eAchievementType.achievement5000Kills]);
    }
  }

  public void ReviewMonster()
  {
    mReviewMonster++;
    if (mReviewMonster >= 10 && UnlockAchievement(eAchievementType.achievementBrowser))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementBrowser"), cText.Instance.Translate("achievementBrowserInfo"), mGemValue[(int)eAchievementType.achievementBrowser]);
    }
    else if (mReviewMonster >= 50 && UnlockAchievement(eAchievementType.achievementReviewer))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementReviewer"), cText.Instance.Translate("achievementReviewerInfo"), mGemValue[(int)eAchievementType.achievementReviewer]);
    }
    else if (mReviewMonster >= 100 && UnlockAchievement(eAchievementType.achievementScholar))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementScholar"), cText.Instance.Translate("achievementScholarInfo"), mGemValue[(int)eAchievementType.achievementScholar]);
    }
  }

	public void StartQuest()
	{
		mQuestsStarted++;
	}

	public void CompleteQuest(float zHealth, int zLevelDiff, bool zbDaily = false)
	{
		mQuestsCompleted++;
		if (UnlockAchievement(eAchievementType.achievementFirstQuest))
    {
      cMessageManager.Instance.AddAchievement( cText.Instance.Translate("achievementFirstQuest"), cText.Instance.Translate("achievementFirstQuestInfo"), mGemValue[(int)eAchievementType.achievementFirstQuest]);
    }
    else if (mQuestsCompleted >= 50 && UnlockAchievement(eAchievementType.achievementQuests))
    {
      cMessageManager.Instance.AddAchievement( cText.Instance.Translate("achievementQuests"), cText.Instance.Translate("achievementQuestsInfo"), mGemValue[(int)eAchievementType.achievementQuests]);
    }
    else if (mQuestsCompleted >= 200 && UnlockAchievement(eAchievementType.achievementAdventurer))
    {
      cMessageManager.Instance.AddAchievement( cText.Instance.Translate("achievementAdventurer"), cText.Instance.Translate("achievementAdventurerInfo"), mGemValue[(int)eAchievementType.achievementAdventurer]);
    }
    if (zHealth <= .05f && UnlockAchievement(eAchievementType.achievementToTheWire))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementToTheWire"), cText.Instance.Translate("achievementToTheWireInfo"), mGemValue[(int)eAchievementType.achievementToTheWire]);
      mToTheWire = 1;
    }
    if (zLevelDiff > 0)
    {
      if (zLevelDiff > mFearless)
      {
        mFearless = zLevelDiff;
      }
      if (UnlockAchievement(eAchievementType.achievementFearless))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFearless"), cText.Instance.Translate("achievementFearlessInfo"), mGemValue[(int)eAchievementType.achievementFearless]);
      }
      if (mFearless >= 2 && UnlockAchievement(eAchievementType.achievementReckless))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementReckless"), cText.Instance.Translate("achievementRecklessInfo"), mGemValue[(int)eAchievementType.achievementReckless]);
      }
    }
    if (zbDaily)
    {
      mDailyQuests++;
      if (UnlockAchievement(eAchievementType.achievementDaily))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementDaily"), cText.Instance.Translate("achievementDailyInfo"), mGemValue[(int)eAchievementType.achievementDaily]);
      }
      if (mDailyQuests >= 7 && UnlockAchievement(eAchievementType.achievementWeekly))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementWeekly"), cText.Instance.Translate("achievementWeeklyInfo"), mGemValue[(int)eAchievementType.achievementWeekly]);
      }
    }
	}

	public void FailQuest()
	{
		mQuestsFailed++;
  }

  public void LevelUp(int zLevel)
  {
    if (zLevel > mMaxLevel)
    {
      mMaxLevel = zLevel;
    }
  }

  public void PowerUp(int zPowerUp)
  {
    Debug.Log("Adding " + zPowerUp + " power ups");
    mPowerUps += zPowerUp;
    if (mPowerUps >= 50 && UnlockAchievement(eAchievementType.achievementPowerUps))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementPowerUps"), cText.Instance.Translate("achievementPowerUpsInfo"), mGemValue[(int)eAchievementType.achievementPowerUps]);
    }
  }

  public void Aftertouch(int zAftertouch)
  {
    mAftertouch += zAftertouch;
    if (mAftertouch > 0 && UnlockAchievement(eAchievementType.achievementFirstAftertouch))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstAftertouch"), cText.Instance.Translate("achievementFirstAftertouchInfo"), mGemValue[(int)eAchievementType.achievementFirstAftertouch]);
    }
    if (mAftertouch >= 100 && UnlockAchievement(eAchievementType.achievementAftertouch))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementAftertouch"), cText.Instance.Translate("achievementAftertouchInfo"), mGemValue[(int)eAchievementType.achievementAftertouch]);
    }
  }

  public void UseItem()
  {
    mItems++;
    if (UnlockAchievement(eAchievementType.achievementFirstItem))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstItem"), cText.Instance.Translate("achievementFirstItemInfo"), mGemValue[(int)eAchievementType.achievementFirstItem]);
    }
    if (mItems >= 100 && UnlockAchievement(eAchievementType.achievementItems))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementItems"), cText.Instance.Translate("achievementItemsInfo"), mGemValue[(int)eAchievementType.achievementItems]);
    }
  }

  public void Craft(int zLevel)
  {
    if (zLevel == 1)
    {
      mCrafted++;
    }
    else
    {
      mUpgraded++;
    }
    if (zLevel > mHighestUpgradeLevel)
    {
      mHighestUpgradeLevel = zLevel;
    }
    if (zLevel == 1 && UnlockAchievement(eAchievementType.achievementFirstCraft))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstCraft"), cText.Instance.Translate("achievementFirstCraftInfo"), mGemValue[(int)eAchievementType.achievementFirstCraft]);
    }
    if (zLevel >= 2 && UnlockAchievement(eAchievementType.achievementFirstUpgrade))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstUpgrade"), cText.Instance.Translate("achievementFirstUpgradeInfo"), mGemValue[(int)eAchievementType.achievementFirstUpgrade]);
    }
    if (cGearManager.Instance.HasEverything() && UnlockAchievement(eAchievementType.achievementFullWardrobe))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFullWardrobe"), cText.Instance.Translate("achievementFullWardrobeInfo"), mGemValue[(int)eAchievementType.achievementFullWardrobe]);
    }
    if (zLevel == 5 && UnlockAchievement(eAchievementType.achievementCrafting))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementCrafting"), cText.Instance.Translate("achievementCraftingInfo"), mGemValue[(int)eAchievementType.achievementCrafting]);
    }
  }

  public void Alchemy()
  {
    mAlchemy++;
    if (UnlockAchievement(eAchievementType.achievementTransmute))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementTransmute"), cText.Instance.Translate("achievementTransmuteInfo"), mGemValue[(int)eAchievementType.achievementTransmute]);
    }
    if (mAlchemy >= 25 && UnlockAchievement(eAchievementType.achievementAlchemist))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementAlchemist"), cText.Instance.Translate("achievementAlchemistInfo"), mGemValue[(int)eAchievementType.achievementAlchemist]);
    }
  }

  public void Augment(int zLevel)
  {
    mAugmentation++;
    if (zLevel > mHighestAugmentationLevel)
    {
      mHighestAugmentationLevel = zLevel;
    }
    if (UnlockAchievement(eAchievementType.achievementFirstAugmentation))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstAugmentation"), cText.Instance.Translate("achievementFirstAugmentationInfo"), mGemValue[(int)eAchievementType.achievementFirstAugmentation]);
    }
    if (zLevel == 5 && UnlockAchievement(eAchievementType.achievementMaxAugmentation))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementMaxAugmentation"), cText.Instance.Translate("achievementMaxAugmentationInfo"), mGemValue[(int)eAchievementType.achievementMaxAugmentation]);
    }
  }

  public void Damage(int zDamage)
  {
    if (zDamage > mMaxDamage)
    {
      mMaxDamage = zDamage;
    }
    if (zDamage >= 2000 && UnlockAchievement(eAchievementType.achievementBigHurt))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementBigHurt"), cText.Instance.Translate("achievementBigHurtInfo"), mGemValue[(int)eAchievementType.achievementBigHurt]);
    }
    if (zDamage >= 5000 && UnlockAchievement(eAchievementType.achievementMassiveDamage))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementMassiveDamage"), cText.Instance.Translate("achievementMassiveDamageInfo"), mGemValue[(int)eAchievementType.achievementMassiveDamage]);
    }
    if (zDamage >= 9000 && UnlockAchievement(eAchievementType.achievementOver9000))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementOver9000"), cText.Instance.Translate("achievementOver9000Info"), mGemValue[(int)eAchievementType.achievementOver9000]);
    }
  }

  public void Poke(int zPokes)
  {
    mPokes++;
    if (mPokes >= 10 && UnlockAchievement(eAchievementType.achievementStopPokingMe))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementStopPokingMe"), cText.Instance.Translate("achievementStopPokingMeInfo"), mGemValue[(int)eAchievementType.achievementStopPokingMe]);
    }
  }

  public void DiscoverSpell()
  {
    mDiscoveredSpells = cPlayer.Instance.SpellsDiscovered();
    int discoverable = cSpellBook.Instance.mSingleSpell.Length + cSpellBook.Instance.mComboSpell.Length;
    if (mDiscoveredSpells == discoverable && UnlockAchievement(eAchievementType.achievementDiscoverAllSpells))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementDiscoverAllSpells"), cText.Instance.Translate("achievementDiscoverAllSpellsInfo"), mGemValue[(int)eAchievementType.achievementDiscoverAllSpells]);
    }
  }

  public void EndlessWave(int zWave)
  {
    if (zWave > mWavesSurvived)
    {
      mWavesSurvived = zWave;
    }
    if (mWavesSurvived >= 20 && UnlockAchievement(eAchievementType.achievementWavesSurvived))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementWavesSurvived"), cText.Instance.Translate("achievementWavesSurvivedInfo"), mGemValue[(int)eAchievementType.achievementWavesSurvived]);
    }
  }

  public void PatronMode(int zTiers)
  {
    mPatronMode += zTiers;
    if (mPatronMode >= cConstants.PatronTierPurchases)
    {
      if (UnlockAchievement(eAchievementType.achievementPatronMode))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementPatronMode"), cText.Instance.Translate("achievementPatronModeInfo"), mGemValue[(int)eAchievementType.achievementPatronMode]);
      }
      if (cPlayer.Instance.mbPatronMode == false)
      {
        bool bInstant = false;
        if (zTiers == cConstants.PatronTierPurchases)
        {
          bInstant = true;
        }
        Analytics.CustomEvent("PatronMode", new Dictionary<string, object>()
        {
          { "Instant", bInstant },
        });
        cPlayer.Instance.mbPatronMode = true;
        cPlayer.Instance.mbPatronModeUnlocked = true;
        if (cStatusPanel.Instance != null)
        {
          cStatusPanel.Instance.SetManaText("uiPatronMode");
        }
        cPlayer.Instance.SavePlayerData();
      }
    }
    if ((zTiers * 2) + cConstants.InterstitialGap > cPlayer.Instance.mInterstitial)
    {
      cPlayer.Instance.mInterstitial = (zTiers * 2) + cConstants.InterstitialGap;
    }
  }

  public void SetCurrentAdventure(int zAdventure)
  {
    mCurrentAdventure = zAdventure;
    CloudPrefs.SetInt("progressCurrentAdventure", mCurrentAdventure);
  }

  public void RestoreMana()
  {
    mManaRestore++;
  }

  public void ChallengeMode(int zScore)
  {
    if (zScore > mChallengeModeScore)
    {
      mChallengeModeScore = zScore;
    }
    if (UnlockAchievement(eAchievementType.achievementChallengeMode))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementChallengeMode"), cText.Instance.Translate("achievementChallengeModeInfo"), mGemValue[(int)eAchievementType.achievementChallengeMode]);
    }
    if (zScore > 100000 && UnlockAchievement(eAchievementType.achievementChallengeAccepted))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementChallengeAccepted"), cText.Instance.Translate("achievementChallengeAcceptedInfo"), mGemValue[(int)eAchievementType.achievementChallengeAccepted]);
    }
    if (zScore > 1000000 && UnlockAchievement(eAchievementType.achievementChallengeCompleted))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementChallengeCompleted"), cText.Instance.Translate("achievementChallengeCompletedInfo"), mGemValue[(int)eAchievementType.achievementChallengeCompleted]);
    }
  }

  public void TipRat()
  {
    mTipRat = 1;
    if (UnlockAchievement(eAchievementType.achievementTipRat))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementTipRat"), cText.Instance.Translate("achievementTipRatInfo"), mGemValue[(int)eAchievementType.achievementTipRat]);
    }
  }

  public void UpgradeFamiliar(int zLevel, int zNumPets)
  {
    if (zLevel == 1)
    {
      if (UnlockAchievement(eAchievementType.achievementFirstPet))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementFirstPet"), cText.Instance.Translate("achievementFirstPetInfo"), mGemValue[(int)eAchievementType.achievementFirstPet]);
      }
      mNumPets = zNumPets;
      if (mNumPets == 9 && UnlockAchievement(eAchievementType.achievementAllPets))
      {
        cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementAllPets"), cText.Instance.Translate("achievementAllPetsInfo"), mGemValue[(int)eAchievementType.achievementAllPets]);
      }
    }
    else if (zLevel >= cConstants.MaxFamiliarLevel && UnlockAchievement(eAchievementType.achievementMaxPet))
    {
      cMessageManager.Instance.AddAchievement(cText.Instance.Translate("achievementMaxPet"), cText.Instance.Translate("achievementMaxPetInfo"), mGemValue[(int)eAchievementType.achievementMaxPet]);
    }
    if (zLevel > mMaxPetLevel)
    {
      mMaxPetLevel = zLevel;
    }
  }

  public float CreatePediaInfo(GameObject zPanelObj, RectTransform zParent)
  {
    int nextHeight = 200;
    mPanelList.Clear();
    mClaimableList.Clear();
    mClaimedList.Clear();
    for (int ii = 0; ii < (int)eAchievementType.numAchievements; ii++)
    {
      GameObject achievementObj = Instantiate(zPanelObj);
      RectTransform achievementRT = achievementObj.GetComponent<RectTransform>();

      achievementRT.localPosition = new Vector3(0f, nextHeight, 0f);
      nextHeight -= 300;

      cAchievementPanel achievement = achievementObj.GetComponent<cAchievementPanel>();
      cText.Instance.SetString(achievement.mName, cText.Instance.Translate(((eAchievementType)ii).ToString()));
      cText.Instance.SetString(achievement.mInfo, cText.Instance.Translate(((eAchievementType)ii).ToString() + "Info"));
      achievement.mType = (eAchievementType)ii;

      float percent = 0f;

      bool bComplete = false;
      if (ii == (int)eAchievementType.achievementFirstTwo)
      {
        if (mCastTwo > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstThree)
      {
        if (mCastThree > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstFour)
      {
        if (mCastFour > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstFive)
      {
        if (mCastFive > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstCombo)
      {
        if (mCastCombo > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstSummon)
      {
        if (mCastSummon > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstChain)
      {
        if (mChains > 0)
        {
          bComplete = true;
        }
          achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstReversal)
      {
        if (mReversals > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstCraft)
      {
        if (mCrafted > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstUpgrade)
      {
        if (mUpgraded > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstQuest)
      {
        if (mQuestsCompleted > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstAftertouch)
      {
        if (mAftertouch > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstItem)
      {
        if (mItems > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementWhoops)
      {
        if (mBackfires > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementCrafting)
      {
        percent = (float)mHighestUpgradeLevel / 5f;
      }
      else if (ii == (int)eAchievementType.achievementMaxAugmentation)
      {
        percent = (float)mHighestAugmentationLevel / 5f;
      }
      else if (ii == (int)eAchievementType.achievementFirstAugmentation)
      {
        if (mAugmentation > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementChallengeMode)
      {
        if (mChallengeModeScore > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievement10Spells)
      {
        percent = (float)mCastTotal / 10f;
      }
      else if (ii == (int)eAchievementType.achievement100Spells)
      {
        percent = (float)mCastTotal / 100f;
      }
      else if (ii == (int)eAchievementType.achievement1000Spells)
      {
        percent = (float)mCastTotal / 1000f;
      }
      else if (ii == (int)eAchievementType.achievement10000Spells)
      {
        percent = (float)mCastTotal / 10000f;
      }
      else if (ii == (int)eAchievementType.achievement2GlyphSpells)
      {
        percent = (float)mCastTwo / 100f;
      }
      else if (ii == (int)eAchievementType.achievement3GlyphSpells)
      {
        percent = (float)mCastThree / 100f;
      }
      else if (ii == (int)eAchievementType.achievement4GlyphSpells)
      {
        percent = (float)mCastFour / 100f;
      }
      else if (ii == (int)eAchievementType.achievement5GlyphSpells)
      {
        percent = (float)mCastFive / 100f;
      }
      else if (ii == (int)eAchievementType.achievementSummons)
      {
        percent = (float)mCastSummon / 100f;
      }
      else if (ii == (int)eAchievementType.achievementCombos)
      {
        percent = (float)mCastCombo / 100f;
      }
      else if (ii == (int)eAchievementType.achievementCombogeddon)
      {
        percent = (float)mCastCombo / 1000f;
      }
      else if (ii == (int)eAchievementType.achievementPowerUps)
      {
        percent = (float)mPowerUps / 50f;
      }
      else if (ii == (int)eAchievementType.achievementAftertouch)
      {
        percent = (float)mAftertouch / 100f;
      }
      else if (ii == (int)eAchievementType.achievementItems)
      {
        percent = (float)mItems / 100f;
      }
      else if (ii == (int)eAchievementType.achievementChains)
      {
        percent = (float)mMaxChain / 10f;
      }
      else if (ii == (int)eAchievementType.achievementReversals)
      {
        percent = (float)mReversals / 50f;
      }
      else if (ii == (int)eAchievementType.achievementQuests)
      {
        percent = (float)mQuestsCompleted / 50f;
      }
      else if (ii == (int)eAchievementType.achievementAdventurer)
      {
        percent = (float)mQuestsCompleted / 200f;
      }
      else if (ii == (int)eAchievementType.achievement100Kills)
      {
        percent = (float)mKills / 100f;
      }
      else if (ii == (int)eAchievementType.achievement500Kills)
      {
        percent = (float)mKills / 500f;
      }
      else if (ii == (int)eAchievementType.achievement5000Kills)
      {
        percent = (float)mKills / 5000f;
      }
      else if (ii == (int)eAchievementType.achievementBigHurt)
      {
        percent = (float)mMaxDamage / 2000f;
      }
      else if (ii == (int)eAchievementType.achievementMassiveDamage)
      {
        percent = (float)mMaxDamage / 5000f;
      }
      else if (ii == (int)eAchievementType.achievementOver9000)
      {
        percent = (float)mMaxDamage / 9000f;
      }
      else if (ii == (int)eAchievementType.achievementStopPokingMe)
      {
        percent = (float)mPokes / 10f;
      }
      else if (ii == (int)eAchievementType.achievementDiscoverAllSpells)
      {
        percent = (float)mDiscoveredSpells / (float)(cSpellBook.Instance.mSingleSpell.Length + cSpellBook.Instance.mComboSpell.Length);
      }
      else if (ii == (int)eAchievementType.achievementWavesSurvived)
      {
        percent = (float)mWavesSurvived / 20f;
      }
      else if (ii == (int)eAchievementType.achievementPatronMode)
      {
        percent = Mathf.Clamp01((float)mPatronMode / (float)cConstants.PatronTierPurchases);
      }
      else if (ii == (int)eAchievementType.achievementChallengeAccepted)
      {
        percent = (float)mChallengeModeScore / 100000f;
      }
      else if (ii == (int)eAchievementType.achievementChallengeCompleted)
      {
        percent = (float)mChallengeModeScore / 1000000f;
      }
      else if (ii == (int)eAchievementType.achievementFullWardrobe)
      {
        percent = (float)cGearManager.Instance.GetNumGearItems() / (float)cGearManager.Instance.TotalGear();
      }
      else if (ii == (int)eAchievementType.achievementToTheWire)
      {
        if (mToTheWire > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementBrowser)
      {
        percent = (float)mReviewMonster / 10f;
      }
      else if (ii == (int)eAchievementType.achievementReviewer)
      {
        percent = (float)mReviewMonster / 50f;
      }
      else if (ii == (int)eAchievementType.achievementScholar)
      {
        percent = (float)mReviewMonster / 100f;
      }
      else if (ii == (int)eAchievementType.achievementTransmute)
      {
        if (mAlchemy > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementAlchemist)
      {
        percent = (float)mAlchemy / 25f;
      }
      else if (ii == (int)eAchievementType.achievementFearless)
      {
        if (mFearless > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementReckless)
      {
        if (mFearless >= 2)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementTipRat)
      {
        if (mTipRat > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementFirstPet)
      {
        if (mNumPets > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementAllPets)
      {
        percent = (float)mNumPets / 9f;
      }
      else if (ii == (int)eAchievementType.achievementMaxPet)
      {
        percent = (float)mMaxPetLevel / (float)cConstants.MaxFamiliarLevel;
      }
      else if (ii == (int)eAchievementType.achievementDaily)
      {
        if (mDailyQuests > 0)
        {
          bComplete = true;
        }
        achievement.mBar.gameObject.SetActive(false);
      }
      else if (ii == (int)eAchievementType.achievementWeekly)
      {
        percent = (float)mDailyQuests / 7f;
      }

      achievement.mBar.Init(1f, percent);
      achievement.mRewardIcon.gameObject.SetActive(false);
      if ((percent < 1f && bComplete == false) || mAchievement[ii] == 0)
      {
        achievement.mComplete.SetActive(false);
        if (mGemValue[ii] > 0)
        {
          achievement.mRewardIcon.gameObject.SetActive(true);
          cText.Instance.SetString(achievement.mRewardText, "+" + mGemValue[ii].ToString());
        }
        mPanelList.Add(achievement);
      }
      else
      {
        achievement.mBar.gameObject.SetActive(false);
        if (mAchievement[ii] == 1)
        {
          achievement.mClaimButton.gameObject.SetActive(true);
          achievement.mRewardIcon.gameObject.SetActive(true);
          cText.Instance.SetString(achievement.mRewardText, "+" + mGemValue[ii].ToString());
          mClaimableList.Add(achievement);
        }
        else if (mAchievement[ii] == 2)
        {
          achievement.Darken();
          mClaimedList.Add(achievement);
        }
      }
      
    }

    foreach (cAchievementPanel panel in mClaimableList)
    {
      panel.transform.SetParent(zParent, false);
    }

    foreach (cAchievementPanel panel in mPanelList)
    {
      panel.transform.SetParent(zParent, false);
    }

    foreach (cAchievementPanel panel in mClaimedList)
    {
      panel.transform.SetParent(zParent, false);
    }

    return 18300f;
  }

  public enum eAchievementType
  {
    achievement10Spells,
    achievement100Spells,
    achievement1000Spells,
    achievement10000Spells,
    achievementFirstTwo,
    achievementFirstThree,
    achievementFirstFour,
    achievementFirstFive,
    achievementFirstCombo,
    achievementFirstSummon,
    achievement2GlyphSpells,
    achievement3GlyphSpells,
    achievement4GlyphSpells,
    achievement5GlyphSpells,
    achievementSummons,
    achievementCombos,
    achievementPowerUps,
    achievementFirstAftertouch,
    achievementAftertouch,
    achievementFirstItem,
    achievementItems,
    achievementFirstChain,
    achievementChains,
    achievementFirstReversal,
    achievementReversals,
    achievementFirstCraft,
    achievementCrafting,
    achievementFirstQuest,
    achievementQuests,
    achievementAdventurer,
    achievement100Kills,
    achievement500Kills,
    achievement5000Kills,
    achievementBigHurt,
    achievementMassiveDamage,
    achievementOver9000,
    achievementStopPokingMe,
    achievementDiscoverAllSpells,
    achievementWavesSurvived,
    achievementPatronMode,
    achievementWhoops,
    achievementChallengeMode,
    achievementChallengeAccepted,
    achievementChallengeCompleted,
    achievementFirstUpgrade,
    achievementFullWardrobe,
    achievementFirstAugmentation,
    achievementMaxAugmentation,
    achievementBrowser,
    achievementReviewer,
    achievementScholar,
    achievementToTheWire,
    achievementTransmute,
    achievementAlchemist,
    achievementFearless,
    achievementReckless,
    achievementTipRat,
    achievementCombogeddon,
    achievementFirstPet,
    achievementMaxPet,
    achievementAllPets,
    achievementDaily,
    achievementWeekly,

    numAchievements
  }
}
