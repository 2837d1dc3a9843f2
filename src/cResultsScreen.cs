/*
 * Runs the end-of-quest results screen as a phase machine that advances once per frame in Update.
 * Quest XP drains into the player's XP bar, and each level-up pauses for an animated stat
 * breakdown. Then quest gold, collected materials and a loyalty stamp are paid out, and a final
 * tap leaves the scene. SetPhase does each phase's one-time setup and sets its timer, while Update
 * counts mTimer down and moves on when it expires or the player taps. Payouts move values from
 * cPlayer.Instance's quest fields into its permanent totals, so player data is saved on reaching
 * wait and again in Next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Facebook.Unity;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using TMPro;

public class cResultsScreen : MonoBehaviour
{
	public static cResultsScreen Instance;

	private bool mbLevelled = false;

	public GameObject mLoyaltyCardObj;
	public GameObject mLoyaltyCardProObj;
	public Transform mSparkAnchor;
	public cCompoundParticle mXPBarSparks;

	public Image mInfoIcon;
	public TextMeshProUGUI mInfoText;
	public TextMeshProUGUI mInfoTitle;

	public cBar mXPBar;
	public Sprite[] mPhaseIcon;

	private ePhase mPhase;
	private float mTimer;
	public GameObject mDiscoveryStampAnchor;
	public GameObject mDiscoveryStampObj;

	public AudioSource mFullCardAudio;
	public AudioSource mXPAudio;

	public Animator mLevelUpAnimator;
	public Animator mInfoAnimator;
	public Animator mTrumpetAnimator;

	/// <summary>
	/// Animator trigger ids are hashed once in Start so later SetTrigger calls reuse them.
	/// </summary>
	int mAppearHash;
	int mNextHash;
	int mDisappearHash;
	int mToMaterialsHash;
	int mSpellTypeHash;

	int mBonusMana;
	int mXPToNextLevel;

	public ParticleSystem[] mTrumpetSparks;

	/// <summary>
	/// Tap latched for the current phase: Update sets it and every SetPhase clears it, so one tap
	/// advances at most one step.
	/// </summary>
	bool mbNext;

	/// <summary>
	/// One row object per stat name label (the label's parent), revealed one at a time during
	/// levelUpInfo.
	/// </summary>
	GameObject[] mStatsObj;
	public TextMeshProUGUI[] mStatsTextValue;
	public TextMeshProUGUI[] mStatsTextName;
	public TextMeshProUGUI mStatsTextTitle;
	public TextMeshProUGUI mStatsSpellTypeText;

	/// <summary>
	/// Row currently counting in; when it reaches the row count and then one past it, levelUpInfo
	/// runs its last two sub-steps.
	/// </summary>
	int mStatIndex;
	/// <summary>
	/// Displayed value per row (0 damage percent, 1 health, 2 spell length); damage and health are
	/// scaled by 100.
	/// </summary>
	int[] mStat;
	/// <summary>
	/// Amount still to count into each row.
	/// </summary>
	int[] mAddStat;
	int mLevel;
	bool mbDone;

	/// <summary>
	/// Per-tick step for damage and health only; spell length always steps by 1.
	/// </summary>
	int[] mStatStep;

	float mAudioTickTimer;

	/// <summary>
	/// Shown as " x2" or " x4" beside the quest gold; in this class it only affects that label.
	/// </summary>
	int mGoldMultiplier;
	public cStamp mDailyQuestStamp;
	public cStamp mAlchemistStamp;
	bool mbDailyQuestStamp;
	bool mbAlchemistStamp;

	public TextMeshProUGUI mScoreText;

	void Awake()
	{
		// Without the player singleton the bootstrap scene is loaded instead.
		if (cPlayer.Instance == null)
		{
			SceneManager.LoadScene("_Bootstrap");
		}
		Instance = this;
	}

	void Start()
	{
		mXPToNextLevel = cPlayer.Instance.CalculateXPToNextLevel();
		
		cText.Instance.SetString(mInfoTitle,cText.Instance.Translate("uiResults"));

		mAppearHash = Animator.StringToHash("Appear");
		mNextHash = Animator.StringToHash("Next");
		mDisappearHash = Animator.StringToHash("Disappear");
		mToMaterialsHash = Animator.StringToHash("ToMaterials");
		mSpellTypeHash = Animator.StringToHash("Spell Type");

		SetPhase(ePhase.trumpets);

		mStatsObj = new GameObject[mStatsTextName.Length];

		for (int i = 0;i < mStatsTextName.Length;i++)
		{
			mStatsObj[i] = mStatsTextName[i].transform.parent.gameObject;
		}

		mStat = new int[mStatsObj.Length];
		mAddStat = new int[mStatsObj.Length];

		cText.Instance.SetString(mStatsTextName[0],cText.Instance.Translate("resultsAttackName"));
		cText.Instance.SetString(mStatsTextName[1],cText.Instance.Translate("resultsHealthName"));
		cText.Instance.SetString(mStatsTextName[2],cText.Instance.Translate("resultsSpellLengthName"));

		mStatStep = new int[2];
		// The gain in mAddStat is the per-level value times 100 while this step is times 10, so
		// each 0.1 s tick counts in about a tenth of it.
		mStatStep[0] = (int)(cConstants.PlayerDamagePerLevel * 10.0f);
		mStatStep[1] = (int)(cConstants.PlayerHealthPerLevel * 10.0f);

		// Each source adds 2, giving 0, 2 or 4.
		mGoldMultiplier = 0;
		if (cPlayer.Instance.mbCoinDoubler)
		{
			mGoldMultiplier += 2;
		}
		if (cQuestManager.Instance.mQuest.mbDaily)
		{
			mGoldMultiplier += 2;
		}
		
		cAudio.Instance.PlayMusic(cAudio.eMusic.results);

		// Reaching a quest level of 4 or more unlocks combo spells for good; addXP later queues
		// the combo tutorial once.
		if (!cPlayer.Instance.mbComboSpells && cQuestManager.Instance.mQuest.mLevel >= 4)
		{
			cPlayer.Instance.mbComboSpells = true;
		}

		cText.Instance.SetString(mScoreText,cPlayer.Instance.mScore.ToString());
	}

	void Update()
	{
		// Taps are ignored while a dialogue is open, so closing it does not also skip a phase.
		if (cTouch.Instance.mbTap && !cMessageDisplay.Instance.mbDialogue)
		{
			mbNext = true;
		}
		switch(mPhase)
		{
		case ePhase.trumpets:
			mTimer -= Time.deltaTime;
			if (mTimer <= 0.0f)
			{
				Trumpet();

				SetPhase(ePhase.showQuestXP);
			}
			break;
		case ePhase.showQuestXP:
			mTimer -= Time.deltaTime;

			if (mTimer <= 0.0f)
			{
				SetPhase(ePhase.addXP);
			}
			break;
		case ePhase.addXP:
			mAudioTickTimer -= Time.deltaTime;

			
			// XP drains at 2 units per second (200 on the label, which multiplies by 100), never
			// more than what remains.
			float tXPToAdd = Mathf.Min(Time.deltaTime * 2.0f, cPlayer.Instance.mQuestXP);

			if (tXPToAdd > 0.0f)
			{
				// XP is clamped at the level threshold; the leftover stays in mQuestXP and drains
				// after the level-up returns to addXP.
				float tXPToMaxLevel = cPlayer.Instance.mXPToNextLevel - cPlayer.Instance.mXP;
				
				if (tXPToAdd <= tXPToMaxLevel)
				{
					cPlayer.Instance.mXP += tXPToAdd;
					cPlayer.Instance.mQuestXP -= tXPToAdd;
				}
				else
				{
					cPlayer.Instance.mXP += tXPToMaxLevel;
					cPlayer.Instance.mQuestXP -= tXPToMaxLevel;
					
					mXPBarSparks.Stop();

					SetPhase(ePhase.levelUp);
				}

				if (mAudioTickTimer <= 0.0f)
				{
					// Tick pitch rises from 1.0 to 1.4 as the bar fills; adding 0.1 to the tick
					// timer limits ticks to about ten per second.
					float tPercent = Mathf.Clamp01(cPlayer.Instance.mXP / mXPToNextLevel);
					cAudio.Instance.PlayClip(cAudio.eSound.xp,1.0f + (0.4f * tPercent));
					mAudioTickTimer += 0.1f;
				}
			}
			else
			{
				mXPBarSparks.Stop();
				
				if (mbNext)
				{
					cAudio.Instance.PlayClip(cAudio.eSound.button);
					// Once XP is drained, a tap chooses the next step: the combo tutorial if
					// unviewed, else gold, or with no gold the materials or stamps.
					if (cPlayer.Instance.mbComboSpells && !cTutorial.Instance.mbViewed[(int)cTutorial.eType.SpellLengthCombo01])
					{
						cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLengthCombo01);
						cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLengthCombo02);
						SetPhase(ePhase.spellUnlock);
					}
					else if (cPlayer.Instance.mQuestGold == 0)
					{
						SetPhase(cPlayer.Instance.HasQuestMaterials() ? ePhase.addDiscoveries : ePhase.addStamps);
					}
					else
					{
						SetPhase(ePhase.addGold);
					}
				}
			}
			UpdateQuestXP();
			mXPBar.SetValue(cPlayer.Instance.mXP);
			mXPBarSparks.transform.position = mSparkAnchor.transform.position;
			break;
		case ePhase.levelUp:
			mTimer -= Time.deltaTime;

			if (mTimer <= 0.0f)
			{
				SetPhase(ePhase.levelUpInfo);
			}
			break;
		case ePhase.levelUpInfo:
			bool tIncrementStatIndex = false;

			mTimer -= Time.deltaTime;

			if (mTimer <= 0.0f)
			{
				if (mStatIndex < mStatsObj.Length)
				{
					if (!mStatsObj[mStatIndex].activeSelf)
					{
						mStatsObj[mStatIndex].SetActive(true);
					}
				}

				for (int i = 0;i < mAddStat.Length;i++)
				{
					// Only revealed rows (i <= mStatIndex) count in, one step per tick.
					if (i <= mStatIndex && mStatIndex < mAddStat.Length)
					{
						if (mAddStat[i] > 0)
						{
							if (i < mStatStep.Length)
							{
								mStat[i] += Mathf.Min(mAddStat[i],mStatStep[i]);
								mAddStat[i] -= Mathf.Min(mAddStat[i],mStatStep[i]);
							}
							else
							{
								mStat[i] += 1;
								mAddStat[i] -= 1;
							}

							// Finishing the current row sets 1.0 s, and the 0.1 s added below
							// makes a 1.1 s pause before the next row.
							if (mAddStat[i] == 0 && i == mStatIndex)
							{
								tIncrementStatIndex = true;
								mTimer = 1.0f;
							}
							cAudio.Instance.PlayClip(cAudio.eSound.xp,1.0f);
						}
					}
				}
				// A tap finishes the current row at once through the dump of mAddStat below.
				if (mbNext)
				{
					tIncrementStatIndex = true;
				}
				// With three rows, mStatIndex is 3 after rows 0 to 2 finish: this branch shows a
				// summon or combo banner if the next level unlocks one and moves to 4. At 4 the
				// screen waits for a tap to apply the level.
				if (mStatIndex == mAddStat.Length)
				{
					if (mLevel + 1 == cConstants.SpellUnlock6)
					{
						mLevelUpAnimator.SetTrigger(mSpellTypeHash);
						cText.Instance.SetString(mStatsSpellTypeText,cText.Instance.Translate("resultsSummon"));
					}
					else if (mLevel + 1 == cConstants.SpellUnlockCombo)
					{
						mLevelUpAnimator.SetTrigger(mSpellTypeHash);
						cText.Instance.SetString(mStatsSpellTypeText,cText.Instance.Translate("resultsCombo"));
					}
					mStatIndex++;
				}
				else if (mStatIndex > mAddStat.Length)
				{
					if (mbNext)
					{
						mLevelUpAnimator.SetTrigger(mDisappearHash);
						// The level is applied only here, after the breakdown, and the bar
						// restarts at the player's current XP against the new threshold.
						cPlayer.Instance.LevelUp();
						mXPToNextLevel = cPlayer.Instance.CalculateXPToNextLevel();
						mXPBar.Init(mXPToNextLevel, cPlayer.Instance.mXP);

						// A newly reached spell length with an unviewed tutorial goes through
						// spellUnlock; otherwise addXP resumes draining the leftover quest XP.
						if (AddSpellLengthTutorial())
						{
							SetPhase(ePhase.spellUnlock);
						}
						else
						{
							SetPhase(ePhase.addXP);
							cAudio.Instance.PlayClip(cAudio.eSound.menuOut);	
						}
					}
				}
				// Ticks run every 0.1 s, added on top of any pause set above.
				mTimer += 0.10f;
				if (tIncrementStatIndex == true)
				{
					cAudio.Instance.PlayClip(cAudio.eSound.button);	
					// Adds whatever is left of the current row at once, so a tap skips its
					// count-in.
					if (mStatIndex < mStat.Length)
					{
						mStat[mStatIndex] += mAddStat[mStatIndex];
						mAddStat[mStatIndex] = 0;
						if (mStatIndex < mAddStat.Length)
						{
							mStatIndex++;
						}
					}
				}
				UpdateStats();
			}
			break;
		case ePhase.spellUnlock:
			
			mTimer -= Time.deltaTime;
			// Waits at least a second and until any tutorial dialogue has closed.
			if (mTimer <= 0.0f && !cMessageDisplay.Instance.mbDialogue)
			{
				SetPhase(ePhase.addXP);
			}
			break;
		case ePhase.addGold:
			mTimer -= Time.deltaTime;
			mAudioTickTimer -= Time.deltaTime;
			
			bool tbSFX = false;

			if (mTimer <= 0.0f)
			{
				// Before any gold moves, the coin-doubler and daily-quest stamps land one at a
				// time 0.25 s apart; break leaves the switch so each waits for its own tick.
				if (cPlayer.Instance.mbCoinDoubler && !mbAlchemistStamp)
				{
					mbAlchemistStamp = true;
					mAlchemistStamp.Stamp();
					mTimer += 0.25f;
					break;
				}
				if (cQuestManager.Instance.mQuest.mbDaily && !mbDailyQuestStamp)
				{
					mbDailyQuestStamp = true;
					mDailyQuestStamp.Stamp();
					mTimer += 0.25f;
					break;
				}
				if (cPlayer.Instance.mQuestGold == 0 && mbNext)
				{
					if (cPlayer.Instance.HasQuestMaterials())
					{
						SetPhase(ePhase.addDiscoveries);
					}
					else
					{
						SetPhase(ePhase.addStamps);
					}
				}
				else
				{
					mTimer += 0.10f;
				
					// Moves the largest power of ten from 10000 down to 1 that still fits, one
					// transfer per 0.1 s tick; for example 1234 goes as 1000, 100, 100, 10, 10,
					// 10, 1, 1, 1, 1.
					for (int i = 10000;i > 0;i /= 10)
					{
						if (cPlayer.Instance.mQuestGold >= i)
						{
							cPlayer.Instance.mQuestGold -= i;
							cPlayer.Instance.mGold += i;
							UpdateGoldText();
							tbSFX = true;
							break;
						}
					}
				}
			}
			// tbSFX is set only when gold moved; the sound plays at most once per 0.5 s.
			if (mAudioTickTimer <= 0.0f && tbSFX)
			{
				cAudio.Instance.PlayClip(cAudio.eSound.gold);
				mAudioTickTimer += 0.5f;
			}
			break;
		case ePhase.addDiscoveries:
			mTimer -= Time.deltaTime;

			if (mTimer <= 0.0f)
			{
				// One material every 0.2 s is taken from the front of the quest list, stamped
				// under the anchor and added to the player's stock.
				if (cPlayer.Instance.mQuestMaterials.Count > 0)
				{
					mTimer += 0.20f;

					GameObject tObj = Instantiate(mDiscoveryStampObj);
					tObj.transform.SetParent(mDiscoveryStampAnchor.transform);
					cStamp tStamp = tObj.GetComponent<cStamp>();
					Image tImage = tObj.GetComponent<Image>();
					int tIndex = (int)cPlayer.Instance.mQuestMaterials[0];
					tImage.sprite = cItemManager.Instance.mMaterialSprite[tIndex];

					tStamp.mSFX = cItemManager.Instance.mMaterialSound[tIndex];

					cTapTip tTapTip = tObj.GetComponent<cTapTip>();
					// The tip key uses the two-digit material index; index 7 gives
					// "tipMaterial07".
					tTapTip.mName = cText.Instance.Translate("tipMaterial" + tIndex.ToString("D2"));
					tTapTip.mIcon = cItemManager.Instance.mMaterialSprite[tIndex];

					cPlayer.Instance.mMaterials[tIndex]++;
					tStamp.Stamp();
					cPlayer.Instance.mQuestMaterials.RemoveAt(0);
				}
				else
				{
					if (mbNext)
					{
						SetPhase(ePhase.addStamps);
					}
				}
			}
			break;
		case ePhase.addStamps:
			mTimer -= Time.deltaTime;

			if (mTimer <= 0.0f)
			{
				// Without a cLoyaltyCard.Instance, the else branch activates the card object (the
				// pro variant when mbLoyaltyCard is set) and checks again after 1 s.
				if (cLoyaltyCard.Instance != null)
				{
					cLoyaltyCard.Instance.AddStamp();

					if (cPlayer.Instance.mbCompletedNewQuest)
					{
						cPlayer.Instance.mbCompletedNewQuest = false;
					}
					if (cPlayer.Instance.IsCardFull())
					{
						cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("resultsFullCard"));
						if (cOptions.Instance.mbSFX)
						{
							mFullCardAudio.Play();
						}
						SetPhase(ePhase.fullCard);
					}
					else
					{
						SetPhase(ePhase.wait);
						cTutorial.Instance.AddTutorial(cTutorial.eType.Stamp01);
						cTutorial.Instance.AddTutorial(cTutorial.eType.Stamp02);
					}
				}
				else
				{
					if (cPlayer.Instance.mbLoyaltyCard)
					{
						mLoyaltyCardProObj.SetActive(true);
					}
					else
					{
						mLoyaltyCardObj.SetActive(true);
					}
					mTimer = 1.0f;
				}
			}
			break;
		case ePhase.fullCard:
			mTimer -= Time.deltaTime;

			if (mTimer <= 0.0f)
			{
				SetPhase(ePhase.wait);
			}
			break;
		case ePhase.wait:
			if (mbNext)
			{
				// mbNext stays set during wait, so mbDone is what makes Next run only once.
				if (!mbDone)
				{
					Next();
					mbDone = true;
				}
			}
			break;
		}
	}

	void SetPhase(ePhase zPhase)
	{
		// Clearing both the latched tap and cTouch keeps a tap from one phase from carrying into
		// the next.
		mbNext = false;
		cTouch.Instance.Reset();

		switch(zPhase)
		{
			case ePhase.trumpets:
				mTimer = 1.0f;
				break;
			case ePhase.showQuestXP:
				UpdateQuestXP();
				mInfoIcon.sprite = mPhaseIcon[0];
				
				mInfoAnimator.SetTrigger(mAppearHash);
				cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh);
				mTimer = 1.0f;

				cText.Instance.SetString(mInfoTitle,cText.Instance.Translate("resultsXP"));

				// Recomputed each time the XP panel opens; the bar starts at the player's current
				// XP.
				mXPToNextLevel = cPlayer.Instance.CalculateXPToNextLevel();
				mXPBar.Init(mXPToNextLevel,cPlayer.Instance.mXP);
				break;
			case ePhase.addXP:
				mTimer = 0.5f;
				
				mXPBarSparks.transform.position = mSparkAnchor.transform.position;
				mXPBarSparks.Play();
				break;
			case ePhase.levelUp:
				mLevelUpAnimator.SetTrigger(mAppearHash);
				mTimer = 2.0f;

				mLevel = cPlayer.Instance.mLevel;

				cAudio.Instance.PlayClip(cAudio.eSound.fanfare);

				for (int i = 0;i < mStatsObj.Length;i++)
				{
					mStatsObj[i].SetActive(false);
				}

				// Damage is shown as a percent of the multiplier 1 + (level - 1) x per-level; if
				// PlayerDamagePerLevel were 0.1, level 3 would show 120 with +10 to count in.
				mStat[0] = (int)((1.0f + ((cPlayer.Instance.mLevel - 1) * cConstants.PlayerDamagePerLevel)) * 100);
				mAddStat[0] = (int)(cConstants.PlayerDamagePerLevel * 100);
				
				mStat[1] = (int)((cConstants.PlayerHealthBase + ((cPlayer.Instance.mLevel - 1) * cConstants.PlayerHealthPerLevel)) * 100);
				mAddStat[1] = (int)(cConstants.PlayerHealthPerLevel * 100);

				mStat[2] = cPlayer.Instance.mSpellLength;

				// Spell length gains 1 only when the next level is one of the three unlock levels;
				// otherwise the row shows no gain.
				if (mLevel + 1 == cConstants.SpellUnlock4 || mLevel + 1 == cConstants.SpellUnlock5
				 || mLevel + 1 == cConstants.SpellUnlock6)
				{
					mAddStat[2] = 1;
				}
				else
				{
					mAddStat[2] = 0;
				}

				Trumpet();
				break;
			case ePhase.levelUpInfo:
				mStatIndex = 0;
				mTimer = 0.1f;

				// The title shows the level being reached, since LevelUp has not run yet.
				cText.Instance.SetString(mStatsTextTitle,cText.Instance.Translate("uiLevel") + " " + (cPlayer.Instance.mLevel + 1));

				break;
			case ePhase.spellUnlock:
				mTimer = 1.0f;
				break;
			case ePhase.addGold:
				mInfoAnimator.SetTrigger(mNextHash);
				// A long fallback; NextInfo shortens it to 0.5 s when the panel animation swaps to
				// gold.
				mTimer = 5.0f;
				break;
			case ePhase.addDiscoveries:
				mInfoAnimator.SetTrigger(mToMaterialsHash);
				mTimer = 1.0f;
				break;
			case ePhase.addStamps:
				mInfoAnimator.SetTrigger(mDisappearHash);
				mTimer = 1.0f;
				break;
			case ePhase.fullCard:
				Trumpet();

				// Patron mode gets double gems and no bonus mana; in both cases the stamp count is
				// reset locally and in CloudPrefs.
				if (cPlayer.Instance.mbPatronMode)
				{
					cTutorial.Instance.AddTutorial(cTutorial.eType.FullCardPatron01);
					cTutorial.Instance.AddTutorial(cTutorial.eType.FullCardPatron02);
					cPlayer.Instance.AddGems(cConstants.CardFullGems * 2);
				}
				else
				{
					cTutorial.Instance.AddTutorial(cTutorial.eType.FullCard);
					cPlayer.Instance.mBonusMana++;
					cPlayer.Instance.AddGems(cConstants.CardFullGems);
				}
				mTimer = 0.1f;
				cPlayer.Instance.mStamps = 0;
				CloudPrefs.SetInt("playerStamps",0);
				break;
			case ePhase.wait:
				// Saves once all payouts are applied, before waiting for the last tap.
				cPlayer.Instance.SavePlayerData();
                break;
		}
		mPhase = zPhase;
	}

	/// <summary>
	/// Saves again before leaving; debug players go to Title, and everyone else goes through the
	/// transition manager to the named scene.
	/// </summary>
	public void Next()
	{
		cPlayer.Instance.SavePlayerData();
		
		if (cPlayer.Instance.mbDebug)
		{
			SceneManager.LoadScene("Title");
		}
		else
		{
			cTransitionManager.Instance.LoadLevel("Obvitix");
		}
	}

	/// <summary>
	/// Queues the two-part tutorial for spell length 4, 5 or 6 when its first part is unviewed and
	/// returns true; false means nothing was queued.
	/// </summary>
	public bool AddSpellLengthTutorial()
	{
		if (cPlayer.Instance.mSpellLength == 4 && !cTutorial.Instance.mbViewed[(int)cTutorial.eType.SpellLength401])
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLength401);
			cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLength402);
			return true;
		}
		if (cPlayer.Instance.mSpellLength == 5 && !cTutorial.Instance.mbViewed[(int)cTutorial.eType.SpellLength501])
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLength501);
			cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLength502);
			return true;
		}
		if (cPlayer.Instance.mSpellLength == 6 && !cTutorial.Instance.mbViewed[(int)cTutorial.eType.SpellLength601])
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLength601);
			cTutorial.Instance.AddTutorial(cTutorial.eType.SpellLength602);
			return true;
		}
		return false;
	}

	void CalculateXP()
	{

	}

	/// <summary>
	/// Called from the info panel animation when it swaps content for gold or
	/// materials.
	/// </summary>
	public void NextInfo()
	{
		if (mPhase == ePhase.addGold)
		{
			mInfoIcon.sprite = mPhaseIcon[2];
			cText.Instance.SetString(mInfoText,"+" + cPlayer.Instance.mQuestGold);
			cText.Instance.SetString(mInfoTitle,cText.Instance.Translate("resultsGold"));
			// Cuts the 5 s addGold wait so gold starts moving half a second after the swap.
			mTimer = 0.5f;
		}
		else if (mPhase == ePhase.addDiscoveries)
		{
			mInfoIcon.sprite = mPhaseIcon[3];
			cText.Instance.SetString(mInfoTitle,cText.Instance.Translate("resultsMaterials"));
			// Hides the gold-phase stamps once the panel shows materials.
			mAlchemistStamp.gameObject.SetActive(false);
			mDailyQuestStamp.gameObject.SetActive(false);
		}
		cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh);
	}

	public void Trumpet()
	{
		mTrumpetAnimator.SetTrigger(mAppearHash);
	}

	/// <summary>
	/// zIndex must be a valid index into mTrumpetSparks.
	/// </summary>
	public void TrumpetSpark(int zIndex)
	{
		mTrumpetSparks[zIndex].Play();
	}

	void UpdateQuestXP()
	{
		// Quest XP is shown multiplied by 100; 1.5 becomes "+150".
		cText.Instance.SetString(mInfoText,"+" + ((int)(cPlayer.Instance.mQuestXP * 100.0f)).ToString());
	}
	void UpdateGoldText()
	{
		// Shows total gold above the remaining quest gold, for example "350\n+40 x2".
		string tString = cPlayer.Instance.mGold.ToString() + "\n+" + cPlayer.Instance.mQuestGold;
		if (mGoldMultiplier > 0)
		{
			tString += " x" + mGoldMultiplier.ToString();
		}
		cText.Instance.SetString(mInfoText,tString);
	}
	void UpdateStats()
	{
		string tString = mStat[0].ToString() + "%";
		
		if (mAddStat[0] > 0)
		{
			tString += "\n+" + mAddStat[0].ToString();
		}
		cText.Instance.SetString(mStatsTextValue[0],tString);
		
		tString = mStat[1].ToString();
		
		if (mAddStat[1] > 0)
		{
			tString += "\n+" + mAddStat[1].ToString();
		}
		
		cText.Instance.SetString(mStatsTextValue[1],tString);


		tString = mStat[2].ToString();
		if (mAddStat[2] > 0)
		{
			tString += "\n+" + mAddStat[2].ToString();
		}
		else if (mStat[2] == 6)
		{
			tString = cText.Instance.Translate("playerMax");
		}
		cText.Instance.SetString(mStatsTextValue[2],tString);
	}

	/// <summary>
	/// Listed in the order the screen normally runs; levelUp, levelUpInfo and spellUnlock loop back
	/// to addXP, and gold, discoveries and fullCard may be skipped.
	/// </summary>
	enum ePhase
	{
		trumpets,
		showQuestXP,
		addXP,
		levelUp,
		levelUpInfo,
		spellUnlock,

		addGold,
		addDiscoveries,
				
		addStamps,
		fullCard,
		wait
	}
}
