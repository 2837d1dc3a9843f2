/*
 * Runs the bestiary screen. On wake it builds a vertical stack of book-spine buttons, one per
 * monster in the manual, labelled by name if discovered or "???" and locked if not, and shows an
 * unlocked/total count. Choosing a button spawns that monster on mGround, hides the menu and fills
 * the info panel from the spawned monster's data. The attack and resistance sub-panels are
 * exclusive toggles sharing one pair of animator triggers, and UpdateInfoSliders rebuilds their
 * rows from whichever flag is set. Back closes everything in reverse order, and taps on the ground
 * poke the shown monster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cBestiary : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake before the bootstrap check, so it is set even when the scene is about to
	/// be replaced.
	/// </summary>
	public static cBestiary Instance;

	/// <summary>
	/// Trigger hashes cached in Start; Appear/Disappear are used on both mInfoAnimator and
	/// mBestiaryMenuAnimator, the attack pair only on mInfoAnimator.
	/// </summary>
	int mAppearHash;
	int mDisappearHash;
	int mAttackAppearHash;
	int mAttackDisappearHash;

	public Animator mInfoAnimator;
	public ScrollRect mTabScrollRect;
	public GameObject mMonsterButtonObj;
	public RectTransform mBestiaryMenuBase;
	List<cMonsterButton> mMonsterButtonList;
	List<cSpellButton> mSpellButtonList;
	/// <summary>
	/// Largest anchored y the monster list may settle at, set in CreateButtons and used by
	/// ClampButtons.
	/// </summary>
	float mMaxMonsterScroll;
	float mMaxSpellScroll;
	float mMaxAchievementScroll;

	/// <summary>
	/// Monster currently on display, or null when none is selected; DisplayInfo and the poke logic
	/// do nothing with it while null.
	/// </summary>
	cDude mDude;
	cSpell mSpell;
	int mSpellIndex;

	public cGround mGround;

	public Animator mBestiaryMenuAnimator;
	public TextMeshProUGUI mBannerText;
	public TextMeshProUGUI mMonsterText;
	public TextMeshProUGUI[] mInfoText;
	public Image[] mStrongIcon;
	public Image[] mWeakIcon;
	public Image[] mElementIcon;

	public Sprite[] mBookSpine;

	/// <summary>
	/// True while the info panel is shown, so repeated DisplayInfo calls don't replay the Appear
	/// trigger or menu sound.
	/// </summary>
	public bool mbInfo;
	/// <summary>
	/// At most one of these two flags is true, because each toggle clears the other before flipping
	/// itself.
	/// </summary>
	bool mbAttackInfo;
	bool mbResistInfo;

	public Transform mDropsIcons;
	/// <summary>
	/// Filled in Start from the children of mDropsIcons; DisplayInfo fills the first slots in that
	/// order and hides the rest.
	/// </summary>
	Image[] mDrops;

	public Transform mEnvironmentIcons;
	Image[] mEnvironments;

	public GameObject mPokeEffectObj;

	/// <summary>
	/// Together these count consecutive pokes on the same monster: poking A, A, then B reports 1,
	/// 2, then 1.
	/// </summary>
	cDude mLastPokedDude;
	int mPokes;

	public Button mAttackInfoButton;
	public TextMeshProUGUI[] mAttackInfoText;
	public Transform[] mAttackInfoDetails;
	public GameObject mAttackDetailObj;
	public Button mResistancesButton;
	public Sprite mReinforceSprite;

	/// <summary>
	/// Without a player instance the bootstrap scene is loaded and CreateButtons is skipped,
	/// leaving mMonsterButtonList null.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		// boot if necessary
		if (cPlayer.Instance == null)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("_Bootstrap");
			return;
		}

		CreateButtons();
	}

	void Start()
	{
		mAppearHash = Animator.StringToHash("Appear");
		mDisappearHash = Animator.StringToHash("Disappear");
		mAttackAppearHash = Animator.StringToHash("Attack Appear");
		mAttackDisappearHash = Animator.StringToHash("Attack Disappear");

		// Info texts start empty until a monster is selected.
		cText.Instance.SetString(mBannerText, cText.Instance.Translate("screenBestiary"));

		for (int i = 0; i < mInfoText.Length; i++)
		{
			cText.Instance.SetString(mInfoText[i], string.Empty);
		}

		// GetComponentsInChildren also returns an Image on the container itself, if it has one.
		mDrops = mDropsIcons.GetComponentsInChildren<Image>();
		mEnvironments = mEnvironmentIcons.GetComponentsInChildren<Image>();

		cTutorial.Instance.AddTutorial(cTutorial.eType.Bestiary01);
		cTutorial.Instance.AddTutorial(cTutorial.eType.Bestiary02);

		cAudio.Instance.SetInside(true);
	}

	// Update is called once per frame
	void Update()
	{
		// A tap casts a ray from the hold position; only a hit on a cGround flagged in use, while
		// a monster is shown and idle, counts as a poke.
		if (cTouch.Instance.mbTap)
		{
			RaycastHit hit;
			Ray myRay = Camera.main.ScreenPointToRay(cTouch.Instance.mHoldPos);

			if (Physics.Raycast(myRay, out hit))
			{
				cGround g = hit.collider.gameObject.GetComponent<cGround>();

				if (g != null)
				{
					if (g.mbInUse)
					{
						if (mDude != null)
						{
							if (mDude.mState == cDude.eState.idle)
							{
								// Switching to damaged makes the idle check fail until the monster
								// returns to idle, so rapid taps don't stack pokes.
								mDude.SetState(cDude.eState.damaged);
								Instantiate(mPokeEffectObj, hit.point, Quaternion.identity);

								if (mDude != mLastPokedDude)
								{
									mLastPokedDude = mDude;
									mPokes = 1;
								}
								else
								{
									mPokes++;
								}

								cProgressManager.Instance.Poke(mPokes);
							}
						}
					}
				}
			}

			// Reset runs after every tap, hit or miss, so the same tap isn't handled again next
			// frame.
			cTouch.Instance.Reset();
		}
	}

	void FixedUpdate()
	{

	}

	/// <summary>
	/// Buttons sit 100 units apart going down, so button 3 is at y -300, with a random horizontal
	/// jitter of -20 to 19 since integer Random.Range excludes the maximum.
	/// </summary>
	void CreateButtons()
	{
		// positioning
		int nY = 0;

		mMonsterButtonList = new List<cMonsterButton>();

		int _nUnlocked = 0;

		for (int i = 0; i < cMonsterManual.Instance.mAllMonsters.Count; i++)
		{
			GameObject buttonObj = Instantiate(mMonsterButtonObj);
			buttonObj.transform.SetParent(mBestiaryMenuBase, false);

			RectTransform rt = buttonObj.GetComponent<RectTransform>();
			rt.localPosition = new Vector3(Random.Range(-20, 20), nY, 0.0f);
			nY -= 100;

			cMonsterButton mb = buttonObj.GetComponent<cMonsterButton>();
			// The button index is the same order index SelectMonster later passes to
			// GetMonsterInOrder.
			mb.mIndex = i;
			mb.SetNew(false);
			mMonsterButtonList.Add(mb);

			Button _button = buttonObj.GetComponentInChildren<Button>();
			_button.image.sprite = mBookSpine[Random.Range(0, mBookSpine.Length)];

			TextMeshProUGUI _text = buttonObj.GetComponentInChildren<TextMeshProUGUI>();

			cDudeInfo _info = cMonsterManual.Instance.GetMonsterInOrder(i);

			if (cPlayer.Instance.IsMonsterDiscovered(_info.mMonsterType))
			{
				cText.Instance.SetString(_text, cText.Instance.Translate(_info.mName));

				if (cPlayer.Instance.IsMonsterNew(_info.mMonsterType))
				{
					mb.SetNew(true);
				}

				_nUnlocked++;
			}
			else
			{
				// Undiscovered monsters are made non-interactable, so SelectMonster is never
				// reached for them.
				cText.Instance.SetString(_text, "???");
				_button.interactable = false;
			}
		}

		// Assumes about eight buttons fit on screen: 20 monsters give (20 - 8) * 100 = 1200, while
		// eight or fewer give zero or less.
		mMaxMonsterScroll = (cMonsterManual.Instance.mAllMonsters.Count - 8) * 100;

		cText.Instance.SetString(mMonsterText, _nUnlocked.ToString() + " / " + cMonsterManual.Instance.mAllMonsters.Count);
	}

	/// <summary>
	/// Eases the list back into the range 0 to mMaxMonsterScroll by 25% of the gap per call: a y of
	/// -40 becomes -30, then -22.5.
	/// </summary>
	void ClampButtons()
	{
		Vector2 _vPos = mBestiaryMenuBase.anchoredPosition;

		if (_vPos.y < 0.0f)
		{
			_vPos.y = Mathf.Lerp(_vPos.y, 0.0f, 0.25f);
		}
		else if (_vPos.y > mMaxMonsterScroll)
		{
			_vPos.y = Mathf.Lerp(_vPos.y, mMaxMonsterScroll, 0.25f);
		}

		mBestiaryMenuBase.anchoredPosition = _vPos;
	}

	/// <summary>
	/// Spawns a fresh monster at level 1 for the chosen button, marks it reviewed and clears the
	/// button's new badge before filling the panel.
	/// </summary>
	public void SelectMonster(int zIndex)
	{
		mDude = cMonsterManual.Instance.SpawnMonster(cMonsterManual.Instance.GetMonsterInOrder(zIndex).mMonsterType);
		mDude.SetGround(mGround);
		mDude.Init(1, false, false, false);

		mBestiaryMenuAnimator.SetTrigger(mDisappearHash);

		cPlayer.Instance.ReviewMonsterInfo(mDude.mMonsterType);
		mMonsterButtonList[zIndex].SetNew(false);

		DisplayInfo();
	}

	/// <summary>
	/// The Appear trigger and menu sound fire only when the panel is closed; the fields below are
	/// refilled on every call for the current mDude.
	/// </summary>
	void DisplayInfo()
	{
		if (!mbInfo)
		{
			mInfoAnimator.SetTrigger(mAppearHash);
			mbInfo = true;

			cObvitixButton.Instance.Disappear(true);

			cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
		}

		if (mDude != null)
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterInfo01);

			if ((mDude.mStrong.Count > 0) || (mDude.mWeak.Count > 0))
			{
				cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterInfo02);
			}

			if (mDude.mMaterials.Length > 0)
			{
				cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterInfo03);
			}

			mAttackInfoButton.gameObject.SetActive(true);

			cText.Instance.SetString(mInfoText[0], cText.Instance.Translate(mDude.mName));
			cText.Instance.SetString(mInfoText[1], cText.Instance.Translate(mDude.mName + "Info"));

			// Element icons are hidden on every display and not turned back on anywhere here.
			foreach (Image i in mElementIcon)
			{
				i.gameObject.SetActive(false);
			}

			// display strong against
			if (mDude.mStrong != null)
			{
				// how many
				if (mDude.mStrong.Count > 0)
				{
					cText.Instance.SetString(mInfoText[2], cText.Instance.Translate("uiStrong"));
				}
				else
				{
					cText.Instance.SetString(mInfoText[2], string.Empty);
				}

				// elements
				int _nIndex = 0;
				// Icons fill slot by slot: with two strong glyphs and four slots, two are shown
				// and two hidden; glyphs beyond the slot count are not shown.
				foreach (Image _image in mStrongIcon)
				{
					if (_nIndex < mDude.mStrong.Count)
					{
						// The glyph enum value indexes the glyph sprite array directly.
						_image.sprite = cGlyphManager.Instance.mGlyphSprite[((int)mDude.mStrong[_nIndex])];
						_image.gameObject.SetActive(true);
					}
					else
					{
						_image.gameObject.SetActive(false);
					}

					_nIndex++;
				}
			}
			else
			{
				cText.Instance.SetString(mInfoText[2], string.Empty);

				foreach (Image i in mStrongIcon)
				{
					i.gameObject.SetActive(false);
				}
			}

			// display weak against
			if (mDude.mWeak != null)
			{
				// how many
				if (mDude.mWeak.Count > 0)
				{
					cText.Instance.SetString(mInfoText[3], cText.Instance.Translate("uiWeak"));
				}
				else
				{
					cText.Instance.SetString(mInfoText[3], string.Empty);
				}

				// elements
				int _nIndex = 0;
				foreach (Image _image in mWeakIcon)
				{
					if (_nIndex < mDude.mWeak.Count)
					{
						_image.sprite = cGlyphManager.Instance.mGlyphSprite[((int)mDude.mWeak[_nIndex])];
						_image.gameObject.SetActive(true);
					}
					else
					{
						_image.gameObject.SetActive(false);
					}

					_nIndex++;
				}
			}
			else
			{
				cText.Instance.SetString(mInfoText[3], string.Empty);

				foreach (Image i in mWeakIcon)
				{
					i.gameObject.SetActive(false);
				}
			}

			// item drops
			for (int i = 0; i < mDrops.Length; i++)
			{
				if (mDude.mMaterials.Length > i)
				{
					mDrops[i].sprite = cItemManager.Instance.mMaterialSprite[((int)mDude.mMaterials[i])];
					mDrops[i].gameObject.SetActive(true);
				}
				else
				{
					mDrops[i].gameObject.SetActive(false);
				}
			}

			// level
			cText.Instance.SetString(mInfoText[4], "L" + mDude.mMinLevel + " - " + mDude.mMaxLevel);

			// environments
			for (int i = 0; i < mEnvironments.Length; i++)
			{
				if (mDude.mEnvironment.Length > i)
				{
					// One environment index selects the sprite, the name and the info string, and
					// the tap tip shows name and info on two lines.
					int _nEnvIndex = (int)mDude.mEnvironment[i];

					mEnvironments[i].gameObject.SetActive(true);
					mEnvironments[i].sprite = cMonsterManual.Instance.mEnvironmentSprite[(int)mDude.mEnvironment[i]];
					cTapTip _tip = mEnvironments[i].GetComponent<cTapTip>();
					_tip.mIcon = mEnvironments[i].sprite;
					_tip.mName = cMonsterManual.Instance.mEnvironmentString[_nEnvIndex] + "\n" + cMonsterManual.Instance.mEnvironmentInfoString[_nEnvIndex];
				}
				else
				{
					mEnvironments[i].gameObject.SetActive(false);
				}
			}

			//  trigger to show/hide resistance button
			if (mDude.mStatusResist.Count > 0)
			{
				mResistancesButton.gameObject.SetActive(true);
			}
			else
			{
				mResistancesButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Adds one icon under row zAttackIndex, with the same sprite used for both the icon and its
	/// tap tip.
	/// </summary>
	cTapTip CreateAttackDetail(int zAttackIndex, Sprite zSprite, string zText)
	{
		GameObject _detail = Instantiate(mAttackDetailObj);
		_detail.transform.SetParent(mAttackInfoDetails[zAttackIndex], false);

		Image _image = _detail.GetComponent<Image>();
		_image.sprite = zSprite;

		cTapTip _tip = _detail.GetComponent<cTapTip>();
		_tip.mIcon = zSprite;
		_tip.mName = zText;

		return _tip;
	}

	/// <summary>
	/// Closes in reverse order: the open sub-panel, then the info panel, then the monster is set
	/// dying and the menu reappears. It is harmless with nothing open, but the out sound still
	/// plays.
	/// </summary>
	public void Back()
	{
		if ((mbAttackInfo) || (mbResistInfo))
		{
			mbAttackInfo = false;
			mbResistInfo = false;

			mInfoAnimator.SetTrigger(mAttackDisappearHash);
		}

		if (mbInfo)
		{
			mbInfo = false;
			mInfoAnimator.SetTrigger(mDisappearHash);
		}

		if (mDude != null)
		{
			mDude.SetState(cDude.eState.dying);

			mBestiaryMenuAnimator.SetTrigger(mAppearHash);
		}

		mDude = null;

		cObvitixButton.Instance.mbBlocked = false;

		cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
	}

	/// <summary>
	/// Toggles the attack panel, closing the resistance panel first. Switching directly from
	/// resistances fires Attack Disappear and then Attack Appear on the same animator. Rows are
	/// filled by UpdateInfoSliders, not here.
	/// </summary>
	public void AttackInfo()
	{
		if (mbResistInfo)
		{
			mInfoAnimator.SetTrigger(mAttackDisappearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);

			mbResistInfo = false;
		}

		mbAttackInfo = !mbAttackInfo;

		if (mbAttackInfo)
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterAttacks01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterAttacks02);

			mInfoAnimator.SetTrigger(mAttackAppearHash);
		}
		else
		{
			mInfoAnimator.SetTrigger(mAttackDisappearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
		}
	}

	/// <summary>
	/// Mirror of AttackInfo for the resistance panel, sharing the same triggers.
	/// </summary>
	public void ResistInfo()
	{
		if (mbAttackInfo)
		{
			mInfoAnimator.SetTrigger(mAttackDisappearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);

			mbAttackInfo = false;
		}

		mbResistInfo = !mbResistInfo;

		if (mbResistInfo)
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterResist01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.MonsterResist02);

			mInfoAnimator.SetTrigger(mAttackAppearHash);
		}
		else
		{
			mInfoAnimator.SetTrigger(mAttackDisappearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
		}
	}

	/// <summary>
	/// Rebuilds every row from the current flags and needs mDude set when either flag is on. Row i
	/// pairs mAttackInfoText[i] with mAttackInfoDetails[i]; with both flags off, rows are only
	/// cleared.
	/// </summary>
	public void UpdateInfoSliders()
	{
		cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);

		// clear details
		for (int i = 0; i < mAttackInfoText.Length; i++)
		{
			for (int j = mAttackInfoDetails[i].childCount - 1; j >= 0; j--)
			{
				Transform _child = mAttackInfoDetails[i].GetChild(j);
				// Destroy is deferred to the end of the frame; detaching first removes the old
				// icons from the row at once, so they don't sit beside the new ones.
				_child.SetParent(null);
				Destroy(_child.gameObject);
			}

			if (mbAttackInfo)
			{
				// Rows past the monster's attack count are hidden.
				if (i < mDude.mAttacks.Length)
				{
					cAttack at = mDude.mAttacks[i];

					mAttackInfoText[i].transform.parent.gameObject.SetActive(true);
					string _sName = cText.Instance.Translate(at.mName);

					if (at.mMinLevel > 0)
					{
						// Adds a level suffix, for example a minimum level of 5 gives "(5+)".
						_sName += " (" + at.mMinLevel.ToString() + "+)";
					}

					cText.Instance.SetString(mAttackInfoText[i], _sName);

					// Every element glyph type is checked; each with positive base damage adds
					// one icon, and tip keys are 1-based: glyph 0 uses "tipGlyph01".
					for (int j = 0; j < cConstants.NumGlyphs; j++)
					{
						if (at.mDamageBase[j] > 0.0f)
						{
							Sprite _sprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)j);
							string _sText = cText.Instance.Translate("tipGlyph" + (j + 1).ToString("D2"));

							cTapTip _tip = CreateAttackDetail(i, _sprite, _sText);
						}
					}

					foreach (cStatusEffect _status in at.mDefenderStatusEffect)
					{
						Sprite _sprite = cStatusEffectManager.Instance.mStatusEffectSprite[(int)_status.mType];
						// Status tip keys use the enum value itself, not plus one as with glyphs,
						// so type 3 reads "tipStatus03".
						string _sText = cText.Instance.Translate("tipStatus" + (((int)_status.mType).ToString("D2")));

						cTapTip _tip = CreateAttackDetail(i, _sprite, _sText);
					}

					foreach (cStatusEffect _status in at.mAttackerStatusEffect)
					{
						Sprite _sprite = cStatusEffectManager.Instance.mStatusEffectSprite[(int)_status.mType];
						string _sText = cText.Instance.Translate("tipStatus" + (((int)_status.mType).ToString("D2")));

						cTapTip _tip = CreateAttackDetail(i, _sprite, _sText);
					}

					// One extra reinforce icon is added when the attack's mMaxMonsters is
					// positive.
					if (at.mMaxMonsters > 0)
					{
						cTapTip _tip = CreateAttackDetail(i, mReinforceSprite, cText.Instance.Translate("tipReinforce"));
					}
				}
				else
				{
					mAttackInfoText[i].transform.parent.gameObject.SetActive(false);
				}
			}
			else if (mbResistInfo)
			{
				if (i < mDude.mStatusResist.Count)
				{
					cStatusEffect _status = mDude.mStatusResist[i];

					mAttackInfoText[i].transform.parent.gameObject.SetActive(true);

					// Strength is clamped to 0..1 and truncated, so 0.756 shows 75% and 1.3 shows
					// 100%.
					int _nPercent = (int)(Mathf.Clamp01(_status.mStrength) * 100.0f);
					string _sText = cMessageManager.Instance.mStatusString[(int)_status.mType] + " " + _nPercent + "%";
					cText.Instance.SetString(mAttackInfoText[i], (_sText));

					Sprite _sprite = cStatusEffectManager.Instance.mStatusEffectSprite[(int)_status.mType];
					string _sInfoText = cText.Instance.Translate("tipStatus" + (((int)_status.mType).ToString("D2")));

					cTapTip _tip = CreateAttackDetail(i, _sprite, _sInfoText);
				}
				else
				{
					mAttackInfoText[i].transform.parent.gameObject.SetActive(false);
				}
			}
		}
	}
}
