/*
 * Runs the world map scene: it gathers the adventures under mAnchor, shows a quest grid for the
 * chosen adventure, and starts a normal quest, the daily quest or challenge mode. Awake counts
 * completed quests across all adventures, and SelectAdventure uses that count to gate entry, then
 * builds one quest button per quest, taking completion and lock state from the player's
 * per-adventure bit mask. SelectQuest works in two taps: the first previews a quest and shows its
 * mana cost, and a second tap on the same button starts it through StartGame. DailyQuest and
 * ChallengeMode share one special quest panel, each clearing the other, and StartSpecialQuest
 * launches whichever flag is set. Update refreshes the daily quest fill and countdown every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;


public class cMapScreen : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so other objects can reach the map screen once it has woken.
	/// </summary>
	public static cMapScreen	Instance = null;

	int									mLevel;
	cMonsterManual.eMonsterEnvironment	mEnvironment;

	public GameObject					mQuestObj;
	public Transform					mQuestGrid;
	/// <summary>
	/// True while the quest grid is open; SelectAdventure sets it, CancelAdventure clears it, and
	/// Update only refreshes adventure paths while it is false.
	/// </summary>
	public bool							mbQuestGrid;
	Animator							mQuestGridAnimator;
	int									mToggleHash;



	public cAdventure[]					mAdventure;
	cAdventure							mCurrentAdventure;
	/// <summary>
	/// Buttons for the open adventure, indexed by quest number; SelectAdventure destroys and
	/// rebuilds them, and StartGame and DisplayLeaderboard read names from them.
	/// </summary>
	List<cQuestButton>					mQuestButtonList;

	public RectTransform				mAnchor;

	/// <summary>
	/// Index of the selected quest in the open adventure, or -1 when none is selected; a second
	/// SelectQuest with the same index starts that quest.
	/// </summary>
	int									mQuest;
	int									mAdventureIndex;

	GameObject							mFreeQuestObj;

	bool								mbNewQuest = false;

	float			mManaCostTimer;
	Color			mManaCostColour;
	/// <summary>
	/// Written by GetQuestCost and read straight afterwards by SelectQuest and StartSpecialQuest.
	/// </summary>
	bool			mbCanAffordQuest;
	/// <summary>
	/// Set in Start when the player has a current adventure, so the first Update reopens its quest
	/// grid.
	/// </summary>
	bool			mbReturning;

	public GameObject 					mChallengeModeButton;
	public GameObject					mDailyQuestButton;

	/// <summary>
	/// Set once UpdatePath has run over all adventures, so Update and CancelAdventure do not repeat
	/// it.
	/// </summary>
	bool				mbUpdatedPath;


	public ScrollRect					mScrollRect;



	public RectTransform				mInfoIconBase;
	public GameObject					mInfoStatIcon;
	public Animator						mInfoStatAnimator;
	int									mAppearHash;
	int									mDisappearHash;
	bool								mbQuestInfo;

	public cTapTip						mRecommendedTip;

	public Image						mDailyQuestIcon;
	public TextMeshProUGUI				mDailyQuestTimerText;
	/// <summary>
	/// Daily quest and challenge mode share the special quest panel; DailyQuest and ChallengeMode
	/// each clear the other's flag when opening.
	/// </summary>
	bool								mbDailyQuest;
	bool								mbChallengeMode;
	public Animator						mExtraButtonAnimator;

	public Image						mDailyQuestEnvironment;

	/// <summary>
	/// Total of completed quests over every adventure, counted in Awake and compared with each
	/// adventure's mQuestsRequired.
	/// </summary>
	public int							mNumQuestsCompleted;

	public Button						mSpecialQuestButton;
	public Animator						mSpecialQuestAnimator;
	public Image						mSpecialQuestButtonIcon;
	public TextMeshProUGUI				mSpecialQuestText;
	public TextMeshProUGUI				mSpecialQuestStartText;

	public GameObject					mChallengeModeLeaderboardButton;

	public TextMeshProUGUI				mChallengeQuestLockedText;
	public TextMeshProUGUI				mDailyQuestLockedText;

	public Animator						mDailyQuestAnimator;
	int									mReadyHash;



	public TextMeshProUGUI				mDebugText;



	void Awake () {

		Instance = this;


		// Make sure we have done the bootstrap
		if (cPlayer.Instance == null) {
			SceneManager.LoadScene("_Bootstrap");
			// Returning here skips the adventure setup below, which needs cPlayer.
			return;
		}

		// The order found under mAnchor defines the adventure indices that cPlayer and the rest of
		// this class use.
		mAdventure = mAnchor.GetComponentsInChildren<cAdventure>();

		cPlayer.Instance.SetNumAdventures(mAdventure.Length);


		// Determine how many quests the player has successfully completed.
		mNumQuestsCompleted = 0;
		for (int i=0; i<mAdventure.Length; i++) {
			for (int j=0; j<mAdventure[i].mQuests.Length; j++) {
				// Each adventure and quest pair counts once; e.g. two adventures with three
				// completed quests each give 6.
				if (cPlayer.Instance.HasCompletedQuest(i, j)) {
					mNumQuestsCompleted++;
				}
			}
		}
		Debug.Log("** Quests completed: " + mNumQuestsCompleted);
	}

	void Start() {

		for (int i=0; i<mAdventure.Length; i++) {
			Button button = mAdventure[i].GetComponentInChildren<Button>();
		}

		mQuestButtonList = new List<cQuestButton>();

		mQuest = -1;

		// The grid's parent holds the animator that slides the quest grid in and out through the
		// Toggle trigger.
		mQuestGridAnimator						= mQuestGrid.transform.parent.GetComponent<Animator>();
		mToggleHash								= Animator.StringToHash("Toggle");
		mAppearHash								= Animator.StringToHash("Appear");
		mDisappearHash							= Animator.StringToHash("Disappear");

		mReadyHash								= Animator.StringToHash("Ready");

		// A value other than -1 marks an adventure to reopen; the reopening itself waits for
		// Update.
		if (cPlayer.Instance.mCurrentAdventure!=-1) {
			mbReturning = true;
		}


		cTutorial.Instance.AddTutorial(cTutorial.eType.Map01);
		cTutorial.Instance.AddTutorial(cTutorial.eType.Map02);

		// Demo players get challenge mode regardless of level; otherwise the button stays hidden
		// and the locked label shows the unlock level.
		if ((cPlayer.Instance.mLevel >= cConstants.ChallengeModeLevel) || (cPlayer.Instance.mbDemo)) {
			mChallengeModeButton.SetActive(true);

			cTutorial.Instance.AddTutorial(cTutorial.eType.ChallengeMode01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.ChallengeMode02);

			GameObject obj = mChallengeQuestLockedText.transform.parent.gameObject;
			obj.SetActive(false);
		}
		else {
			// The translated text is a format string whose {0} receives the required level.
			string text = string.Format(cText.Instance.Translate("uiUnlockedAtLevel"), cConstants.ChallengeModeLevel.ToString());
			cText.Instance.SetString(mChallengeQuestLockedText, text);
		}

		if ((cPlayer.Instance.mLevel >= cConstants.DailyQuestLevel) || (cPlayer.Instance.mbDemo)) {
			mDailyQuestButton.SetActive(true);

			cTutorial.Instance.AddTutorial(cTutorial.eType.DailyDungeon01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.DailyQuest01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.DailyQuest02);

			GameObject obj = mDailyQuestLockedText.transform.parent.gameObject;
			obj.SetActive(false);
		}
		else {
			string text = string.Format(cText.Instance.Translate("uiUnlockedAtLevel"), cConstants.DailyQuestLevel.ToString());
			cText.Instance.SetString(mDailyQuestLockedText, text);
		}


		// Restores the scroll position that LeaveMap saved.
		mScrollRect.verticalNormalizedPosition				= CloudPrefs.GetFloat("mapPos");


		cAudio.Instance.PlayMusic(cAudio.eMusic.map);

		mRecommendedTip.mName = cText.Instance.Translate("tipRecommended");


		cText.Instance.SetString(mSpecialQuestStartText, cText.Instance.Translate("uiStart"));
	}

	void Update () {

		// Reopening waits for the first Update, after Start has built the button list and animator
		// hashes that SelectAdventure needs.
		if (mbReturning) {
			Debug.Log("Returning to Adventure " + cPlayer.Instance.mCurrentAdventure);
			SelectAdventure(cPlayer.Instance.mCurrentAdventure);
			mbReturning = false;
		}
		else if (!mbUpdatedPath) {
			if (!mbQuestGrid) {
				UpdatePath();
			}
		}


		// Runs every frame so mDailyQuestRatio is current before the icon fill and countdown read
		// it.
		cPlayer.Instance.UpdateDailyQuestTime();

		mDailyQuestIcon.fillAmount = cPlayer.Instance.mDailyQuestRatio;

		// A ratio of 1 or more at or above the unlock level means the daily quest is ready, so the
		// countdown is cleared and Ready is set; below the unlock level the text is simply left
		// empty.
		if ((cPlayer.Instance.mDailyQuestRatio >= 1f) && (cPlayer.Instance.mLevel >= cConstants.DailyQuestLevel)) {
			cText.Instance.SetString(mDailyQuestTimerText, string.Empty);
			mDailyQuestAnimator.SetBool(mReadyHash, true);
		}
		else if (cPlayer.Instance.mLevel < cConstants.DailyQuestLevel) {
			cText.Instance.SetString(mDailyQuestTimerText, string.Empty);
		}
		else {
			// Remaining time is DailyQuestTime minus the elapsed mTimeToDailyQuest, shown as the
			// hours component, then minutes and seconds padded to two digits; e.g. 3725 seconds
			// remaining gives 1:02:05.
			System.TimeSpan t = System.TimeSpan.FromSeconds(cConstants.DailyQuestTime - cPlayer.Instance.mTimeToDailyQuest);


			string answer = string.Format("{0}:{1}:{2}",
				t.Hours,
				t.Minutes.ToString("D2"),
				t.Seconds.ToString("D2"));

			cText.Instance.SetString(mDailyQuestTimerText, answer);
			mDailyQuestAnimator.SetBool(mReadyHash, false);
		}		
	}

	public void StartGame() {

		// Start the Quest from ProgressManager
		cProgressManager.Instance.StartQuest();

		cPlayer.Instance.SetGlyphPouch();

		// Saves the map scroll position before the scene changes.
		LeaveMap();


		// Skipped when mbDailyQuest is set; otherwise the selected quest is embarked with the
		// adventure's boss health multiplier and the name shown on its button.
		if (!mbDailyQuest) {
			cQuestManager.Instance.mBossHealthMultiplier = mCurrentAdventure.mBossHealthMultiplier;
			cQuestButton tQuestButton = mQuestButtonList[mQuest].GetComponent<cQuestButton>();
			cQuestManager.Instance.Embark(mAdventureIndex, mQuest, tQuestButton.mName);
		}


		// When an interstitial is due, the Game scene is not loaded here; the flag is set and the
		// ad placement is shown instead.
		if (!cPlayer.Instance.CheckForInterstitial()) {
			cTransitionManager.Instance.LoadLevel("Game");
		}
		else {
			cPlayer.Instance.mbInterstitial = true;

			cAdManager.Instance.ShowAdPlacement(true);
		}
	}

	public void SelectAdventure() {
		// Reopens the adventure index last stored by the overload below.
		SelectAdventure(mAdventureIndex);
	}

	public void SelectAdventure(int zAdventure) {


		// Clears any daily or challenge selection flags before the grid opens.
		DailyQuest(true);
		ChallengeMode(true);
		cObvitixButton.Instance.Disappear(false);		

		// A locked adventure shows a dialogue with the number of quests still needed and leaves
		// the current grid untouched; e.g. 10 required with 7 completed appends 3 to the
		// translated message. Demo players skip this gate.
		if (mAdventure[zAdventure].mQuestsRequired > mNumQuestsCompleted && !cPlayer.Instance.mbDemo) {
			int remainingQuests = mAdventure[zAdventure].mQuestsRequired - mNumQuestsCompleted;
			cMessageManager.Instance.AddDialogue(new cDialogueData(cText.Instance.Translate("uiQuestsRequired") + remainingQuests, cNPCManager.Instance.mGenericSprite[1]));
			return;
		}
		mAdventureIndex = zAdventure;


		// Old buttons are destroyed before the rebuild, so list indices always match the new
		// adventure's quest indices.
		foreach (cQuestButton tButton in mQuestButtonList) {
			Destroy(tButton.gameObject);
		}
		mQuestButtonList.Clear();




		mCurrentAdventure		= mAdventure[zAdventure];

		// A seed fixed per adventure index makes the UnityEngine.Random draws taken while building
		// these buttons repeat each time this adventure opens; it is replaced from the tick count
		// once the loop ends.
		Random.seed				= 1972 + zAdventure;

		// Bit i of the state marks quest i as completed.
		int tState = cPlayer.Instance.GetAdventureState(mAdventureIndex);
		List<Transform> tTransformList = new List<Transform>();
		for (int i=0; i<mCurrentAdventure.mQuests.Length; i++) {
			GameObject tQuest		= (GameObject)Instantiate(mQuestObj);
			tTransformList.Add(tQuest.transform);
		
			cQuestButton tButton = tQuest.GetComponentInChildren<cQuestButton>();
			mQuestButtonList.Add(tButton);

			// Normal, disabled and highlighted images all use the environment's button sprite;
			// only the pressed state differs.
			tButton.mButton.image.sprite = cMonsterManual.Instance.mEnvironmentButton[(int)mCurrentAdventure.mQuests[i].mEnvironment];

			SpriteState tSpriteState						= tButton.mButton.spriteState;
			tSpriteState.disabledSprite						= tButton.mButton.image.sprite;
			tSpriteState.highlightedSprite					= tButton.mButton.image.sprite;

			tSpriteState.pressedSprite						= cMonsterManual.Instance.mEnvironmentButtonPressed[(int)mCurrentAdventure.mQuests[i].mEnvironment];
			tButton.mButton.spriteState						= tSpriteState;


			string tName = cQuestName.Instance.GetRandomQuestName((cQuestName.eType)mCurrentAdventure.mQuests[i].mEnvironment, mCurrentAdventure.mQuests[i].mLevel);
			tButton.Init(i, mCurrentAdventure.mQuests[i].mLevel, mCurrentAdventure.mQuests[i].mbDoomsday, mCurrentAdventure.mQuests[i].mbBoss, mCurrentAdventure.mQuests[i].mbMob, tName);




			// E.g. state 5, binary 101, shows the complete icon on quests 0 and 2.
			if ((tState & (1 << i)) == (1 << i)) {
				tButton.mCompleteIcon.gameObject.SetActive(true);
			}
			else {
				tButton.mCompleteIcon.gameObject.SetActive(false);
			}

			// A boss quest stays locked while the state is below 15, the value with bits 0 to 3
			// all set; e.g. state 7 locks it and state 15 unlocks it.
			if (mCurrentAdventure.mQuests[i].mbBoss && tState < 15) {
				tButton.mButton.interactable = false;
				tButton.mLockedIcon.gameObject.SetActive(true);
			}

			// hard coding one check
			if (((zAdventure == 0) && (i > 0)) && (i < 5)) {
				// In adventure 0, quests 1 to 4 each stay locked until the quest before them is
				// completed.
				if (!cPlayer.Instance.HasCompletedQuest(0, i-1)) {
					tButton.mButton.interactable = false;
					tButton.mLockedIcon.gameObject.SetActive(true);
				}
			}
		}

		// Parenting in reverse appends the last quest first, so the grid lists quests from highest
		// index to lowest; the scale is reset after reparenting.
		for (int i = tTransformList.Count-1; i>=0; i--) {
			tTransformList[i].SetParent(mQuestGrid);
			tTransformList[i].localScale	= Vector3.one;
		}

		Random.seed				= System.Environment.TickCount;

		mQuestGridAnimator.SetTrigger(mToggleHash);
		mExtraButtonAnimator.SetTrigger(mDisappearHash);

		mbQuestGrid				= true;



		cAudio.Instance.PlayClip(cAudio.eSound.menuIn);


		// StartAdventure's result picks between queuing the opening dialogue and checking the boss
		// completion flag.
		if (cPlayer.Instance.StartAdventure(mAdventureIndex)) {
			if (mAdventure[mAdventureIndex].mbStartText) {
				// Start Text				
				for (int i=0; i<5; i++) {
					string key = "adventure" + (mAdventureIndex + 1).ToString("D3") + "Start" + (i + 1).ToString("D2");

					string text = cText.Instance.Translate(key);								
					if (cText.Instance.mbValidString) {
						cAdventure lAdventure = mAdventure[mAdventureIndex];
						// Lines with a matching entry in mCharacterStart are spoken by that
						// character, using its character object when one exists and its sprite
						// otherwise; extra lines get no speaker.
						if (lAdventure.mCharacterStart.Length > i) {
							string name = cText.Instance.Translate(lAdventure.mCharacterStart[i].ToString());
							int index = (int)lAdventure.mCharacterStart[i];
							if (cNPCManager.Instance.mCharacterObj[index] != null) {
								cMessageManager.Instance.AddDialogue(new cDialogueData(text, name, cNPCManager.Instance.mCharacterObj[index]));
							}
							else {
								cMessageManager.Instance.AddDialogue(new cDialogueData(text, name, cNPCManager.Instance.GetSprite(mAdventure[mAdventureIndex].mCharacterStart[i])));
							}
						}
						else {
							cMessageManager.Instance.AddDialogue(new cDialogueData(text));
						}
					}
					else {
						break;
					}
				}
			}
		}
		else {
			if (mAdventureIndex == cPlayer.Instance.mCurrentAdventure) {
				byte tAdventureState = cPlayer.Instance.GetAdventureState(mAdventureIndex);

				// Bit 4 of the state is quest 4's completion flag.
				int tBossState = tAdventureState & 16;

				Debug.Log(tBossState);

				// When that flag is set and quest 4 is a boss, the adventure's started preference
				// is set to 2, written only if it is not already 2.
				if ((tBossState == 16) && mAdventure[mAdventureIndex].mQuests[4].mbBoss && (CloudPrefs.GetInt("playerAdventureStarted" + zAdventure.ToString("D3")) != 2)) {
					CloudPrefs.SetInt("playerAdventureStarted" + zAdventure.ToString("D3"), 2);
				}
			}
		}
	}

	public void CancelAdventure() {

		// Resetting mQuest means the next SelectQuest is always a preview, never an immediate
		// start.
		mQuest						= -1;
		mQuestGridAnimator.SetTrigger(mToggleHash);
		mbQuestGrid					= false;


		if (!mbUpdatedPath) {
			UpdatePath();
		}

		cObvitixButton.Instance.mbBlocked = false;
		// Clears the cost preview that GetQuestCost put on the mana bar.
		cStatusPanel.Instance.mManaBar.SetCost(0);


		cAudio.Instance.PlayClip(cAudio.eSound.menuOut);

		if (mbQuestInfo) {
			mbQuestInfo			= false;
			mInfoStatAnimator.SetTrigger(mDisappearHash);
		}

		mExtraButtonAnimator.SetTrigger(mAppearHash);
	}

	public void SelectQuest(int zQuest) {
		Debug.Log("Selecting quest " + zQuest);


		// Runs first so mbCanAffordQuest is current for the second-tap check below and the mana
		// bar shows the cost.
		GetQuestCost();

		// A tap on the selected quest starts it when affordable; otherwise the grid closes and the
		// player is sent to mana restore, through the tutorial for players at level 5 or below who
		// have never restored mana, and through a requester otherwise.
		if (mQuest==zQuest) {
			if (mbCanAffordQuest) {
				cPlayer.Instance.mCurrentAdventure = mAdventureIndex;
				cAudio.Instance.PlayClip(cAudio.eSound.toBattle);
				StartGame();
				return;
			}
			else {
				CancelAdventure();

				if (cProgressManager.Instance.mManaRestore == 0 && cPlayer.Instance.mLevel <= 5) {
					cTutorial.Instance.AddTutorial(cTutorial.eType.ManaRestore01);
					cTutorial.Instance.AddTutorial(cTutorial.eType.ManaRestore02);
				}
				else {
					cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.manaRestore);
				}
				return;
			}
		}

		mQuest						= zQuest;



		// Quests above the player's level queue the tough-quest tutorial.
		if (mCurrentAdventure.mQuests[mQuest].mLevel>cPlayer.Instance.mLevel) {
			cTutorial.Instance.AddTutorial(cTutorial.eType.ToughQuest01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.ToughQuest02);		
		}

		for (int i=0; i<mQuestButtonList.Count; i++) {
			if (i!=zQuest) {
				mQuestButtonList[i].Select(false);
			}
			else {
				mQuestButtonList[i].Select(true);
			}
		}

		cAudio.Instance.PlayClip(cAudio.eSound.buttonNope);

		cQuestData tQuestData = mCurrentAdventure.mQuests[mQuest];
		// The quest is built on the preview tap, so its data exists before a second tap embarks
		// it.
		cQuestManager.Instance.CreateQuest(tQuestData.mLevel, tQuestData.mEnvironment, tQuestData.mbDoomsday, tQuestData.mbBoss, tQuestData.mbMob, mCurrentAdventure.mBossType);

		GetQuestDifficulty(tQuestData);
	}

	void GetQuestCost() {
		// Any one of these lets the quest start: mana of at least ManaCost, demo, patron mode, or
		// bonus mana above zero.
		if (cPlayer.Instance.mMana >= cConstants.ManaCost || cPlayer.Instance.mbDemo || cPlayer.Instance.mbPatronMode || cPlayer.Instance.mBonusMana>0) {
			mbCanAffordQuest = true;
		}
		else {
			mbCanAffordQuest =  false;
		}

		// The cost preview only appears when the quest would spend normal mana.
		if (cPlayer.Instance.mBonusMana == 0 && !cPlayer.Instance.mbPatronMode) {
			cStatusPanel.Instance.mManaBar.SetCost(cConstants.ManaCost);
		}
	}

	void GetQuestDifficulty(cQuestData zQuestData) {
		// Each array holds one rarity-weighted total per type.
		float[] tDamageList = new float[(int)cDamage.eType.numDamageTypes];
		float[] tAilmentList = new float[(int)cStatusEffect.eType.numStatusEffects];
		float[] tWeakList = new float[(int)cDamage.eType.numDamageTypes];

		List<cDude> tMonsterList = cMonsterManual.Instance.GetMonsterList(zQuestData.mLevel, zQuestData.mEnvironment);

		Debug.Log("Potential Monsters: " + tMonsterList.Count);
		foreach (cDude tMonster in tMonsterList) {
			foreach (cAttack tAttack in tMonster.mAttacks) {
				for (int i=0; i<tAttack.mDamageBase.Length; i++) {
					// Each attack adds its base damage per type times the monster's rarity; e.g.
					// two attacks dealing 3 of one type from a rarity 2 monster add 12.
					tDamageList[i] += tAttack.mDamageBase[i] * tMonster.mRarity;

				}
				foreach (cStatusEffect tStatusEffect in tAttack.mAttackerStatusEffect) {
					tAilmentList[(int)tStatusEffect.mType] += tMonster.mRarity;
				}
			}
			foreach(cDamage.eType tType in tMonster.mWeak) {
				tWeakList[(int)tType] += tMonster.mRarity;
			}
		}



		// The strict comparison keeps the lowest index on ties, an all-zero list leaves the type
		// at numDamageTypes, and this search covers only the first eight damage types.
		float tHighest = 0;
		cDamage.eType tHighestType = cDamage.eType.numDamageTypes;		
		for (int i=0; i<8; i++) {
			if (tDamageList[i]>tHighest) {
				tHighest = tDamageList[i];
				tHighestType = (cDamage.eType)i;
			}
		}

		float tAilmentHighest = 0;
		cStatusEffect.eType tAilmentHighestType = cStatusEffect.eType.numStatusEffects;		
		for (int i=0; i<tAilmentList.Length; i++) {
			if (tAilmentList[i]>tAilmentHighest) {
				tAilmentHighest = tAilmentList[i];
				tAilmentHighestType = (cStatusEffect.eType)i;
			}
		}

		float tWeakHighest = 0;
		cDamage.eType tWeakHighestType = cDamage.eType.numDamageTypes;		
		for (int i=0; i<tWeakList.Length; i++) {
			if (tWeakList[i]>tWeakHighest) {
				tWeakHighest = tWeakList[i];
				tWeakHighestType = (cDamage.eType)i;
			}
		}		


		// Removes existing info icons from the stat panel, last child first.
		for (int i=mInfoIconBase.childCount-1; i>=0; i--) {
			Destroy(mInfoIconBase.GetChild(i).gameObject);
		}
	}

	public GameObject CreateInfoIcon(Sprite zSprite, string zText, Transform zParent, string zTipName, bool zbPositive = true) {
		GameObject tIconObj = (GameObject)Instantiate(mInfoStatIcon);
		// Passing false keeps the prefab's local layout instead of its world position.
		tIconObj.transform.SetParent(zParent, false);

		Image tImage					= tIconObj.GetComponent<Image>();
		tImage.sprite					= zSprite;


		Text tText						= tIconObj.GetComponentInChildren<Text>();
		tText.text						= zText;
		// Positive stats show green text, negative ones red.
		if (zbPositive) {
			cText.Instance.SetTextColour(tText, Color.green);
		}
		else {
			cText.Instance.SetTextColour(tText, Color.red);
		}

		cTapTip tTapTip							= tIconObj.GetComponent<cTapTip>();
		tTapTip.mIcon							= zSprite;
		tTapTip.mName							= zTipName;

		return tIconObj;
	}



	public void Shop() {
		SceneManager.LoadScene("Shop");
	}


	public void LeaveMap() {
		// Start reads this value back to restore the scroll position next time the scene loads.
		CloudPrefs.SetFloat("mapPos", mScrollRect.verticalNormalizedPosition);
	}


	/// <summary>
	/// Runs each adventure's own UpdatePath once and records that it has done so.
	/// </summary>
	void UpdatePath() {
		foreach (cAdventure tAdventure in mAdventure) {
			tAdventure.UpdatePath();
		}
		mbUpdatedPath = true;
	}






	public void DailyQuest(bool zbCancel = false) {
		// Cancelling only clears the flag; the panel's disappear animation is left to
		// CancelSpecialQuest.
		if (zbCancel) {
			if (mbDailyQuest) {
				mbDailyQuest = false;
			}
			return;
		}
		// Taps are ignored while a dialogue is showing.
		if (!cMessageDisplay.Instance.mbDialogue) {

			// Opens only when the daily ratio is exactly 1; otherwise the nope sound plays.
			if (cPlayer.Instance.mDailyQuestRatio == 1) {
				cText.Instance.SetString(mSpecialQuestText, cText.Instance.Translate("uiDailyQuest"));

				mbDailyQuest = true;
				mbNewQuest = true;

				// The generated environment is stored on the player and drives the sprites and tip
				// text set below.
				cPlayer.Instance.mDailyEnvironment = cQuestManager.Instance.CreateDailyQuest();

				mDailyQuestEnvironment.sprite = cMonsterManual.Instance.mEnvironmentSprite[(int)cPlayer.Instance.mDailyEnvironment];


				mSpecialQuestButtonIcon.sprite			= cMonsterManual.Instance.mEnvironmentButton[(int)cPlayer.Instance.mDailyEnvironment];

				SpriteState tState						= mSpecialQuestButton.spriteState;
				tState.highlightedSprite				= mSpecialQuestButtonIcon.sprite;

				tState.pressedSprite					= cMonsterManual.Instance.mEnvironmentButtonPressed[(int)cPlayer.Instance.mDailyEnvironment];
				mSpecialQuestButton.spriteState			= tState;



				mChallengeModeLeaderboardButton.SetActive(false);
				cTapTip tTapTip							= mDailyQuestEnvironment.GetComponent<cTapTip>();
				tTapTip.mIcon							= mDailyQuestEnvironment.sprite;
				tTapTip.mName							= cMonsterManual.Instance.mEnvironmentString[(int)cPlayer.Instance.mDailyEnvironment] + "\n" + cMonsterManual.Instance.mEnvironmentInfoString[(int)cPlayer.Instance.mDailyEnvironment];

				// Opening this panel closes the quest grid and any challenge mode selection, so
				// only one quest source stays active.
				if (mbQuestGrid) {
					CancelAdventure();
				}
				if (mbChallengeMode) {
					ChallengeMode(true);
				}
				cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
				mSpecialQuestAnimator.SetTrigger(mAppearHash);
			}
			else {
				cAudio.Instance.PlayClip(cAudio.eSound.buttonNope);
			}

		}
	}

	public void ChallengeMode(bool zbCancel = false) {
		if (zbCancel) {
			if (mbChallengeMode) {
				mbChallengeMode = false;
			}
			return;
		}
		if (!cMessageDisplay.Instance.mbDialogue) {
			cText.Instance.SetString(mSpecialQuestText, cText.Instance.Translate("uiChallengeMode"));


			// Challenge mode uses the button sprites at index 4 rather than a quest's environment.
			mSpecialQuestButtonIcon.sprite			= cMonsterManual.Instance.mEnvironmentButton[4];

			SpriteState tState						= mSpecialQuestButton.spriteState;
			tState.highlightedSprite				= mSpecialQuestButtonIcon.sprite;
			tState.pressedSprite					= cMonsterManual.Instance.mEnvironmentButtonPressed[4];
			mSpecialQuestButton.spriteState			= tState;


			mChallengeModeLeaderboardButton.SetActive(true);

			mbChallengeMode = true;

			if (mbQuestGrid) {
				CancelAdventure();
			}

			if (mbDailyQuest) {
				DailyQuest(true);
			}

			cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
			mSpecialQuestAnimator.SetTrigger(mAppearHash);
		}
	}

	public void StartSpecialQuest() {
		if (mbDailyQuest) {
			// Daily quests spend mana like normal quests and follow the same mana restore paths
			// when unaffordable, without the level limit on the tutorial.
			GetQuestCost();

			if (mbCanAffordQuest) {
				// Start the Quest from ProgressManager
				cProgressManager.Instance.StartQuest();

				cPlayer.Instance.SetGlyphPouch();

				LeaveMap();


				cAudio.Instance.PlayClip(cAudio.eSound.button);

				cPlayer.Instance.mDailyEnvironment = cMonsterManual.eMonsterEnvironment.numEnvironments;
				cTransitionManager.Instance.LoadLevel("Game");
			}
			else if (cProgressManager.Instance.mManaRestore == 0) {
				cTutorial.Instance.AddTutorial(cTutorial.eType.ManaRestore01);
				cTutorial.Instance.AddTutorial(cTutorial.eType.ManaRestore02);
			}
			else {
				cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.manaRestore);
			}
		}
		else if (mbChallengeMode) {
			// Challenge mode builds an endless quest and loads the game with no mana check.
			cQuestManager.Instance.CreateEndlessQuest();
			cPlayer.Instance.SetGlyphPouch();
			cTransitionManager.Instance.LoadLevel("Game");
		}
	}

	public void CancelSpecialQuest() {
		// Hides the panel and clears whichever special mode was active.
		cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
		mSpecialQuestAnimator.SetTrigger(mDisappearHash);

		if (mbDailyQuest) {
			DailyQuest(true);
		}

		if (mbChallengeMode) {
			ChallengeMode(true);
		}
	}

	public void ChallengeModeLeaderboard() {
		// Passes -2 for both index arguments, where DisplayLeaderboard passes an adventure index
		// and a quest index.
		cLeaderboard.Instance.Init(-2, -2, cText.Instance.Translate("uiChallengeMode"));
	}

	public void DisplayLeaderboard(int zIndex) {
		Debug.Log("Displaying Leaderboard " + zIndex);
		// zIndex is a quest index into the open adventure's button list.
		cLeaderboard.Instance.Init(mCurrentAdventure.mIndex, zIndex, mQuestButtonList[zIndex].mName);
	}
}
