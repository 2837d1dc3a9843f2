/*
 * Runs the game's overlay UI as a scene-wide singleton. It shows pooled short messages, queued
 * achievement stamps, a paged dialogue queue, a yes/no requester, name entry, a big banner,
 * purchase effects and a cloud status icon, and it routes the Escape key. Dialogue and requester
 * both raise a shared dimming input blocker through BlockInput, and Update fades it in or out.
 * RequesterYes and RequesterNo ask IsPopUp whether another popup still needs the blocker before
 * releasing it. Dialogue pages live in cMessageManager's list, where index 0 is on screen and
 * CloseDialogue consumes it. Animator hashes are set in Awake, which must run before any Add
 * method.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class cMessageDisplay : MonoBehaviour
{

    /// <summary>
    /// Picks the requester's text and icon in AddRequester and the action that RequesterYes or
    /// RequesterNo runs.
    /// </summary>
    public enum eRequesterType
    {
        manaRestore,
        buyGems,
        buyGold,
        confirmChar,
        buyMaterials,
        upsellStarter,
        watchAd,
        connectToAdServer,
    }

    /// <summary>
    /// Set in Awake to the most recently woken instance; other scripts reach the display through
    /// it.
    /// </summary>
    public static cMessageDisplay Instance = null;

    /// <summary>
    /// Fixed pool of message slots; AddMessage fills the first slot that is not active.
    /// </summary>
    public cMessage[] mMessage;

    public Animator mAchievementAnimator = null;
    public Animator mDialogueAnimator = null;
    public Animator mRequesterAnimator = null;
    public Animator mNameEntryAnimator = null;

    public TextMeshProUGUI mAchievementName = null;
    public TextMeshProUGUI mAchievementInfo = null;
    public TextMeshProUGUI mAchievementReward = null;
    public Image mAchievementRewardIcon = null;

    public TextMeshProUGUI mDialogueText = null;

    public GameObject mIconBackground = null;
    public Image mIcon = null;

    /// <summary>
    /// Animator parameter hashes, computed once in Awake and zero until then.
    /// </summary>
    private int mAppearHash = 0;
    private int mNumAchievementsHash = 0;
    private int mDisappearHash = 0;
    private int mAppearMidHash = 0;
    private int mDisappearMidHash = 0;
    private int mNewMessageHash = 0;

    /// <summary>
    /// Parallel queues of achievement names and infos. Index 0 is the stamp on screen, and both
    /// lists are always added to and removed from together so their indexes match.
    /// </summary>
    private List<string> mNameList = null;
    private List<string> mInfoList = null;

    public GameObject mInputBlocker = null;
    private Image mInputBlockerImage = null;
    public bool mbDialogue = false;

    public bool mbRequester = false;
    public TextMeshProUGUI mRequesterText = null;
    public TextMeshProUGUI mRequesterYesText = null;
    public TextMeshProUGUI mRequesterNoText = null;
    public Image mRequesterIcon = null;
    public Image mRequesterCurrencyIcon = null;
    public Sprite mManaIcon = null;
    public Sprite mQuestIcon = null;
    /// <summary>
    /// Kept after the requester is shown so that the Yes and No handlers know which action to take.
    /// </summary>
    eRequesterType mRequesterType = eRequesterType.manaRestore;

    UnityEngine.UI.InputField mNameInputField;

    public TextMeshProUGUI mBigMessageText = null;
    public Animator mBigMessageAnimator = null;

    public TextMeshProUGUI mCharNameText = null;
    public GameObject mCharDetailObj;

    /// <summary>
    /// The blocker colour at full fade. mInputBlockFade blends from 0 to 1, and
    /// mInputBlockFadeDelta is +1 while fading in, -1 while fading out and 0 when still.
    /// </summary>
    Color mInputBlockColour;
    float mInputBlockFade;
    int mInputBlockFadeDelta;
    /// <summary>
    /// Set to 0.25 s each time a dialogue page is shown; CloseDialogue ignores calls until it runs
    /// out, so a single tap cannot skip a page that has just appeared.
    /// </summary>
    float mDialogueTimer = 0.0f;

    /// <summary>
    /// Stays true through the fade-out and is cleared by Update only when the fade reaches zero.
    /// </summary>
    public bool mbBlockInput = false;
    public bool mbBlockInputVisible = false;

    public Transform mCharAnchor = null;

    public cPurchaseEffect mPurchaseItem;
    public cPurchaseEffect mPurchaseResource;
    public cPurchaseEffect mPurchaseSpecial;
    public cPurchaseEffect mPurchaseStarterPack;
    public cPurchaseEffect mPurchaseBagOfHolding;

    public GameObject mPatronModeObj;
    public TextMeshProUGUI mPatronModeText;
    public TextMeshProUGUI mPatronModeThanksText;

    public TextMeshProUGUI mEnterNameText;

    public TextMeshProUGUI mQuestText;

    public Sprite[] mCloudSprite;
    public Image mCloud;
    public Image mCloudFail;
    public Image mCloudSuccess;

    Text mNameInputText;

    void Awake()
    {
        Instance = this;

        mAppearHash = Animator.StringToHash("Appear");
        mDisappearHash = Animator.StringToHash("Disappear");

        mAppearMidHash = Animator.StringToHash("AppearMid");
        mDisappearMidHash = Animator.StringToHash("DisappearMid");

        mNewMessageHash = Animator.StringToHash("NewMessage");

        mNumAchievementsHash = Animator.StringToHash("NumAchievements");

        mNameList = new List<string>();
        mInfoList = new List<string>();

        // Needs an InputField under this object; AddNameInput writes to it and to its text
        // component.
        mNameInputField = GetComponentInChildren<UnityEngine.UI.InputField>();
        mNameInputText = mNameInputField.textComponent;

        // Half-transparent black, the colour the blocker reaches at full fade.
        mInputBlockColour = new Color(0, 0, 0, 0.5f);

        mInputBlockerImage = mInputBlocker.GetComponent<Image>();
    }
    void Start()
    {
        cText.Instance.SetString(mPatronModeText, cText.Instance.Translate("uiPatronMode"));
        cText.Instance.SetString(mPatronModeThanksText, cText.Instance.Translate("uiThanks"));
        cText.Instance.SetString(mEnterNameText, cText.Instance.Translate("uiEnterName"));
        cText.Instance.SetString(mQuestText, cText.Instance.Translate("uiAdventure"));
    }

    void Update()
    {
        // If the block was cleared while the blocker object is still active, this forces a
        // fade-out.
        if(mbBlockInput == false && mInputBlocker.activeSelf == true)
        {
             mInputBlockFadeDelta = -1;
        }
        // Rate of 2 per second, so a full fade takes half a second; at 60 fps each frame moves the
        // blend by about 0.033.
        mInputBlockFade += Time.deltaTime * 2.0f * mInputBlockFadeDelta;
        if(mInputBlockFade > 1.0f)
        {
            mInputBlockFade = 1.0f;
            mInputBlockFadeDelta = 0;
        }
        else if(mInputBlockFade < 0.0f)
        {
            // At zero the blocker is hidden and touch state is reset, so a touch begun under the
            // blocker is not carried into the scene.
            Debug.Log("Input blocker faded out");
            mInputBlockFade = 0.0f;
            mInputBlockFadeDelta = 0;
            mInputBlocker.SetActive(false);
            mbBlockInput = false;

            cTouch.Instance.Reset();
        }
        // Blends from clear to the half-black colour by the current fade value.
        mInputBlockerImage.color = Color.Lerp(Color.clear, mInputBlockColour, mInputBlockFade);

        if (mDialogueTimer > 0.0f)
        {
            mDialogueTimer -= Time.deltaTime;
        }

        // Escape acts on the first match in a fixed priority: an open options screen, then a
        // running game, then an open dialogue, then whichever scene singleton exists.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (cOptionsScreen.Instance.mbActive)
            {
                cOptionsScreen.Instance.Toggle();
            }
            else if (cGame.Instance != null)
            {
                cOptionsScreen.Instance.Toggle();
            }
            else if (mbDialogue)
            {
                CloseDialogue();
            }
            else if (cAcheivementScreen.Instance != null)
            {
                cStatusPanel.Instance.Back();
            }
            else if (cMapScreen.Instance != null)
            {
                cMapScreen.Instance.LeaveMap();
                cTransitionManager.Instance.LoadLevel("Obvitix");
            }
            else if (cStore.Instance != null)
            {
                if (cStore.Instance.mbItemInfo)
                {
                    cStore.Instance.Cancel();
                }
                else
                {
                    cTransitionManager.Instance.LoadLevel("Obvitix");
                }
            }
            else if (cBestiary.Instance != null)
            {
                if (cBestiary.Instance.mbInfo)
                {
                    cBestiary.Instance.Back();
                }
                else
                {
                    cTransitionManager.Instance.LoadLevel("Obvitix");
                }
            }
            else if (cSpellScreen.Instance != null)
            {
                if (cSpellScreen.Instance.mbInfo)
                {
                    cSpellScreen.Instance.Back();
                }
                else
                {
                    cTransitionManager.Instance.LoadLevel("Obvitix");
                }
            }
            else if (cPlayerScreen.Instance != null)
            {
                cPlayerScreen.Instance.BackButton();
            }
            else if (cWorkshop.Instance != null || cMenagerie.Instance != null)
            {
                cTransitionManager.Instance.LoadLevel("Obvitix");
            }
            else if (cCharSelect.Instance != null)
            {
                cTransitionManager.Instance.LoadLevel("Title");
            }
            else if (cObvitix.Instance != null)
            {
                // Leaving the hub scene for the title saves the player data first.
                cPlayer.Instance.SavePlayerData();
                cTransitionManager.Instance.LoadLevel("Title");
            }
        }
    }

    public void AddMessage(cMessageManager.sMessage zMessage)
    {
        // If every slot is active, the message is not shown.
        for (int i = 0; i < mMessage.Length; i++)
        {
            if (mMessage[i].mbActive == false)
            {
                mMessage[i].Init(zMessage);
                break;
            }
        }
    }

    public void AddBigMessage(string zText)
    {
        cText.Instance.SetString(mBigMessageText, zText);
        mBigMessageAnimator.SetTrigger(mAppearHash);
    }

    /// <summary>
    /// Queues an achievement stamp. The animator receives the queue length, and the text is written
    /// only when this entry is the sole one; later entries wait for DoneStamp.
    /// </summary>
    public void AddAchievement(string zName, string zInfo, int zReward)
    {
        mNameList.Add(zName);
        mInfoList.Add(zInfo);

        mAchievementAnimator.SetInteger(mNumAchievementsHash, mNameList.Count);

        if (mNameList.Count == 1)
        {
            cText.Instance.SetString(mAchievementName, mNameList[0]);
            cText.Instance.SetString(mAchievementInfo, string.Copy(mInfoList[0]));
        }

        // A reward of zero or less hides the icon; a positive reward shows it with a label such as
        // "+50" for 50.
        if (zReward > 0)
        {
            mAchievementRewardIcon.gameObject.SetActive(true);
            cText.Instance.SetString(mAchievementReward, "+" + zReward.ToString());
        }
        else
        {
            mAchievementRewardIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes the finished head stamp and shows the next one. The queue must be non-empty, because
    /// RemoveAt on an empty list throws.
    /// </summary>
    public void DoneStamp()
    {
        mNameList.RemoveAt(0);
        mInfoList.RemoveAt(0);

        mAchievementAnimator.SetInteger(mNumAchievementsHash, mNameList.Count);

        if (mNameList.Count > 0)
        {
            cText.Instance.SetString(mAchievementName, string.Copy(mNameList[0]));
            cText.Instance.SetString(mAchievementInfo, string.Copy(mInfoList[0]));
        }
    }

    /// <summary>
    /// Queues a dialogue page. Only the first page in an empty queue opens the panel, blocks input
    /// and plays the sound; later pages wait for CloseDialogue.
    /// </summary>
    public void AddDialogue(cDialogueData zDialogueData)
    {
        mbDialogue = true;
        cMessageManager.Instance.mDialogueList.Add(zDialogueData);

        if (cMessageManager.Instance.mDialogueList.Count == 1)
        {
            BlockInput(true);

            DisplayNextDialogue();
            mDialogueAnimator.SetTrigger(mAppearMidHash);

            cAudio.Instance.PlayClip(cAudio.eSound.menuIn);

            // In the game scene, board glyphs are greyed while the dialogue is open.
            if(cGame.Instance != null)
            {
                cBoard.Instance.GreyOutGlyphs(true);
            }
        }
    }  

    public void CloseDialogue()
    {
        // Debounce: a close arriving within 0.25 s of a page appearing is ignored.
        if(mDialogueTimer > 0.0f)
        {
            return;
        }

        Debug.Log("Closing Dialogue");
        if (cMessageManager.Instance.mDialogueList.Count == 0)
        {
            return;
        }
        else
        {
            // numItemTypes and numTutorials serve as "none" markers. Otherwise the page's item is
            // granted, or its tutorial is completed, when the page is dismissed.
            if(cMessageManager.Instance.mDialogueList[0].mItem != cItem.eType.numItemTypes)
            {
                cPlayer.Instance.AddItem(cMessageManager.Instance.mDialogueList[0].mItem);
            }

            if(cMessageManager.Instance.mDialogueList[0].mTutorial != cTutorial.eType.numTutorials)
            {
                cTutorial.Instance.Complete(cMessageManager.Instance.mDialogueList[0].mTutorial);
            }

            cMessageManager.Instance.mDialogueList.RemoveAt(0);

            // After the last page the blocker fade-out starts, the panel hides and touch is reset.
            // The board or the menagerie menu is then restored, depending on the scene.
            if (cMessageManager.Instance.mDialogueList.Count == 0)
            {
                BlockInput(false);

                mDialogueAnimator.SetTrigger(mDisappearMidHash);

                mbDialogue = false;

                cAudio.Instance.PlayClip(cAudio.eSound.menuOut);

                cTouch.Instance.Reset();

                if (cGame.Instance != null)
                {
                    cBoard.Instance.GreyOutGlyphs(false);
                }
                else if (cMenagerie.Instance != null)
                {
                    cMenagerie.Instance.ShowMenu();
                }
            }
            else
            {
                // Further pages show in place with the NewMessage trigger and a button sound
                // instead of reopening the panel.
                DisplayNextDialogue();
                mDialogueAnimator.SetTrigger(mNewMessageHash);
                cAudio.Instance.PlayClip(cAudio.eSound.button);
            }
        }
    }

    /// <summary>
    /// Shows the head of the dialogue queue, so the list must not be empty.
    /// </summary>
    void DisplayNextDialogue()
    {
        cDialogueData dialogueData = cMessageManager.Instance.mDialogueList[0];

        cText.Instance.SetString(mDialogueText, dialogueData.mText);

        if (mCharAnchor.childCount != 0)
        {
            // Only the first child is removed, and Unity's Destroy takes effect at the end of the
            // frame.
            Destroy(mCharAnchor.GetChild(0).gameObject);
        }

        // A character prefab takes priority over an icon, and when neither is set both the
        // portrait and the icon are hidden.
        if (dialogueData.mCharObj != null)
        {
            mIconBackground.SetActive(false);
            mCharDetailObj.SetActive(true);
            GameObject charObj = Instantiate(dialogueData.mCharObj) as GameObject;
            charObj.transform.SetParent(mCharAnchor, false);
            cMonsterManual.Instance.SetSpriteLayers(charObj, "Super HUD");
            // Scaled 60 times in the anchor's local space after the sprites move to the "Super
            // HUD" layer.
            charObj.transform.localScale = Vector3.one * 60.0f;
            cText.Instance.SetString(mCharNameText, dialogueData.mName);
        }
        else if (dialogueData.mIcon != null)
        {
            mIconBackground.SetActive(true);
            mIcon.sprite = dialogueData.mIcon;
            mCharDetailObj.SetActive(false);
        }
        else
        {
            mIconBackground.SetActive(false);
            mCharDetailObj.SetActive(false);
        }

        mDialogueTimer = 0.25f;
    }

    /// <summary>
    /// Enabling shows the blocker at once and starts the fade-in. Disabling only starts the
    /// fade-out, and Update later hides the object and clears mbBlockInput.
    /// </summary>
    public void BlockInput(bool zbEnable)
    {
        if(zbEnable)
        {
            mbBlockInput = true;

            mInputBlockFadeDelta = 1;
            mInputBlocker.SetActive(true);
        }
        else
        {
            mInputBlockFadeDelta = -1;
        }

    }


    /// <summary>
    /// Only one requester can be up at a time, and a call while one is showing is ignored.
    /// </summary>
    public void AddRequester(eRequesterType zType)
    {
        if (mbRequester)
        {
            return;
        }

        BlockInput(true);

        mRequesterType = zType;

        mbRequester = true;

        mRequesterAnimator.SetTrigger(mAppearMidHash);

        cAudio.Instance.PlayClip(cAudio.eSound.menuIn);

        // Default Yes and No labels are set first, and manaRestore overrides them. Without this
        // reset, a mana requester's price label and red colour would carry over to later requesters.
        cText.Instance.SetString(mRequesterNoText, cText.Instance.Translate("requesterNo"));
        cText.Instance.SetString(mRequesterYesText, cText.Instance.Translate("requesterYes"));
        cText.Instance.SetTextColour(mRequesterYesText, Color.white);

        switch (mRequesterType)
        {
            case eRequesterType.manaRestore:

                cText.Instance.SetString(mRequesterNoText, cText.Instance.Translate("uiCancel"));
                cText.Instance.SetString(mRequesterYesText, cText.Instance.Translate("uiBuy") + "\n" + cConstants.ManaRestoreCost.ToString());
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterMana"));

                // When the player cannot afford the price, the Buy label turns red, but Yes still
                // works and leads to the gem store.
                if (cPlayer.Instance.mGems < cConstants.ManaRestoreCost)
                {
                    cText.Instance.SetTextColour(mRequesterYesText, Color.red);
                }

                mRequesterCurrencyIcon.gameObject.SetActive(true);
                mRequesterIcon.sprite = mManaIcon;
                mRequesterIcon.color = Color.white;
                break;
            case eRequesterType.buyGems:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterGems"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                // The icon comes from the currency sprite array indexed by the eCurrency value.
                mRequesterIcon.sprite = cItemManager.Instance.mCurrencySprite[(int)cConstants.eCurrency.gems];
                mRequesterIcon.color = Color.white;
                break;
            case eRequesterType.buyGold:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterGold"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                mRequesterIcon.sprite = cItemManager.Instance.mCurrencySprite[(int)cConstants.eCurrency.gold];
                mRequesterIcon.color = Color.white;
                break;
            case eRequesterType.confirmChar:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterChar"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                mRequesterIcon.sprite = mQuestIcon;
                // The sprite is set but its colour is cleared, so no icon is visible.
                mRequesterIcon.color = Color.clear;
                break;
            case eRequesterType.buyMaterials:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterMaterials"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                mRequesterIcon.sprite = cItemManager.Instance.mCurrencySprite[6];
                mRequesterIcon.color = Color.white;
                break;
            case eRequesterType.upsellStarter:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterUpsellStarter"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                cItem starterPack = cItemManager.Instance.mPremiumItem[2];
                mRequesterIcon.sprite = starterPack.mIcon;
                mRequesterIcon.color = Color.white;
                break;
            case eRequesterType.watchAd:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterWatchAd"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                // The sprite is left as it was and its colour is cleared, so the previous icon
                // stays hidden.
                mRequesterIcon.color = Color.clear;
                break;
            case eRequesterType.connectToAdServer:
                cText.Instance.SetString(mRequesterText, cText.Instance.Translate("requesterRetryAd"));
                mRequesterCurrencyIcon.gameObject.SetActive(false);
                mRequesterIcon.color = Color.clear;
                break;
        }
    }

    /// <summary>
    /// The requester is closed before its action runs, because the watchAd path can call
    /// AddRequester again and would be ignored while mbRequester is still set. The input blocker
    /// stays while that new requester or a dialogue the action opened is showing.
    /// </summary>
    public void RequesterYes()
    {
        mbRequester = false;

        mRequesterAnimator.SetTrigger(mDisappearMidHash);

        cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
        switch (mRequesterType)
        {
            case eRequesterType.manaRestore:
                // Without enough gems, Yes leads to the gem store. Outside the store it sets a
                // flag and loads the Store scene; inside the store it switches tabs.
                if (cPlayer.Instance.mGems < cConstants.ManaRestoreCost)
                {
                    if (cStore.Instance == null)
                    {
                        cPlayer.Instance.mbToGems = true;
                        cTransitionManager.Instance.LoadLevel("Store");
                    }
                    else
                    {
                        cStore.Instance.ToGems();
                    }
                }
                else
                {
                    // Pays the cost, fills mana to the maximum, resets progress mana and saves
                    // before logging the "RefillMana" event.
                    cPlayer.Instance.mGems -= cConstants.ManaRestoreCost;

                    cPlayer.Instance.mMana = cConstants.MaxMana;

                    cProgressManager.Instance.RestoreMana();

                    if (cMapScreen.Instance != null)
                    {
                        cMapScreen.Instance.SelectAdventure();
                    }

                    cPlayer.Instance.SavePlayerData();

                    var refillManaDictionary = new Dictionary<string, object>();
                    refillManaDictionary.Add("Gems", true);
                    Analytics.CustomEvent("RefillMana", refillManaDictionary);
                }
                break;
            case eRequesterType.buyGems:
                if (cStore.Instance == null)
                {
                    cPlayer.Instance.mbToGems = true;
                    cTransitionManager.Instance.LoadLevel("Store");
                }
                else
                {
                    cStore.Instance.ToGems();
                }
                break;
            case eRequesterType.buyGold:
                if (cStore.Instance == null)
                {
                    cPlayer.Instance.mbToGold = true;
                    cTransitionManager.Instance.LoadLevel("Store");
                }
                else
                {
                    cStore.Instance.ToGold();
                }
                break;
            case eRequesterType.confirmChar:
                cCharSelect.Instance.ConfirmCharacter();
                break;
            case eRequesterType.buyMaterials:
                if (cStore.Instance == null)
                {
                    cPlayer.Instance.mbToMaterials = true;
                    cTransitionManager.Instance.LoadLevel("Store");
                }
                else
                {
                    cStore.Instance.ToMaterials();
                }
                break;
            case eRequesterType.upsellStarter:
                cStore.Instance.SelectStarterPack();
                break;
            case eRequesterType.watchAd:
                // Clears the interstitial flag, logs the choice and shows the ad. The map screen
                // must exist because SelectAdventure is called on it right away.
                cPlayer.Instance.mbInterstitial = false;
                var watchAdDictionary = new Dictionary<string, object>();
                watchAdDictionary.Add("Gems", false);
                watchAdDictionary.Add("WatchAd", true);

                Analytics.CustomEvent("RefillMana", watchAdDictionary);

                cAdManager.Instance.ShowAdPlacement(false);
                cMapScreen.Instance.SelectAdventure();
                break;
            case eRequesterType.connectToAdServer:
                // Starts the ad SDK again on Android or iPhone only; on any other platform this
                // does nothing.
                if (Application.platform == RuntimePlatform.Android)
                {
                    Advertisement.Initialize("YOUR_ANDROID_GAME_ID");
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Advertisement.Initialize("YOUR_IOS_GAME_ID");
                }
                break;
        }

        // The blocker stays if a dialogue or a new requester opened during the action.
        if (!IsPopUp())
        {
            BlockInput(false);
        }
    }

    /// <summary>
    /// No can chain into a new requester, so the mana path offers an ad after the player declines
    /// to buy; the input blocker then stays for it.
    /// </summary>
    public void RequesterNo()
    {
        mbRequester = false;
        mRequesterAnimator.SetTrigger(mDisappearMidHash);

        cAudio.Instance.PlayClip(cAudio.eSound.menuOut);

        switch (mRequesterType)
        {
            case eRequesterType.confirmChar:
                cCharSelect.Instance.CancelConfirmCharacter();
                break;
            case eRequesterType.manaRestore:
                // Each decline raises the count. From the third decline on, the three patron and
                // purchase tutorials are queued again on every decline.
                cPlayer.Instance.mRefillCancelCount++;

                if (cPlayer.Instance.mRefillCancelCount >= 3)
                {
                    cTutorial.Instance.AddTutorial(cTutorial.eType.PatronMode01);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.PatronMode02);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Purchase02);
                }

                var timeStamp = System.DateTime.Now;
                // ToFileTime counts 100 ns ticks, so dividing by 10,000,000 gives whole seconds,
                // and diff subtracts the stored ad time from that.
                long currentTime = timeStamp.ToFileTime() / 10000000;

                long adTime = cPlayer.Instance.mManaAdTime;

                long diff = (currentTime - adTime);

                // AdManaTime is a float, so the multiplier is the share of AdManaTime passed, up to
                // 1, and doubling it halves the wait.
                float multiplier = Mathf.Clamp01(diff / cConstants.AdManaTime);

                // Example: if AdManaTime is 600 and diff is 300, the multiplier is 0.5, which
                // doubles to 1.0 with the doubler or the loyalty card, so an ad is offered.
                if (cPlayer.Instance.mbCoinDoubler || cPlayer.Instance.mbLoyaltyCard)
                {
                    multiplier *= 2.0f;
                }

                if (multiplier >= 1.0f)
                {
                    AddRequester(eRequesterType.watchAd);
                }
                else
                {
                    Debug.Log("Too soon to watch advert");

                    var refillManaDictionary = new Dictionary<string, object>();
                    refillManaDictionary.Add("Gems", false);
                    refillManaDictionary.Add("NoAd", true);

                    Analytics.CustomEvent("RefillMana", refillManaDictionary);
                }

                break;

            case eRequesterType.upsellStarter:
                // Declining the starter upsell calls the store's Buy, so this requester is only
                // valid while the store scene is loaded.
                cStore.Instance.Buy();
                break;
            case eRequesterType.watchAd:
                var watchAdDictionary = new Dictionary<string, object>();
                watchAdDictionary.Add("Gems", false);
                watchAdDictionary.Add("WatchAd", false);

                Analytics.CustomEvent("RefillMana", watchAdDictionary);
                break;
            case eRequesterType.connectToAdServer:
                // Declining the retry only closes the requester.
                break;
        }

        if (!IsPopUp())
        {
            BlockInput(false);
        }
    }

    /// <summary>
    /// Limits the name to 15 characters, sets both the field and its text component, then forces
    /// the label to redraw so the name shows at once.
    /// </summary>
    public void AddNameInput(string zName)
    {
        mNameEntryAnimator.SetTrigger(mAppearMidHash);

        cAudio.Instance.PlayClip(cAudio.eSound.menuIn);

        mNameInputField.characterLimit = 15;

        string name = string.Copy(zName);
        mNameInputField.text = name;
        cText.Instance.SetString(mNameInputText, name);
        mNameInputField.ForceLabelUpdate();
    }
    /// <summary>
    /// Stores whatever the field holds, empty text included, as the player name, then hands control
    /// to character select, which must be loaded.
    /// </summary>
    public void EnterName()
    {
        cPlayer.Instance.mName = mNameInputField.text;

        mNameEntryAnimator.SetTrigger(mDisappearMidHash);

        cAudio.Instance.PlayClip(cAudio.eSound.menuOut);

        cCharSelect.Instance.EnterNameComplete();
    }

    /// <summary>
    /// Only dialogue and requester count; name entry, achievements and the big banner do not keep
    /// the blocker up.
    /// </summary>
    public bool IsPopUp()
    {
        if (mbDialogue == true ||
            mbRequester == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clones the prefab for the given type under this object. crafting and any unmatched type
    /// return null, so callers must check the result.
    /// </summary>
    public cPurchaseEffect PurchaseEffect(cPurchaseEffect.eType zType)
    {
        GameObject effect = null;
        if (zType == cPurchaseEffect.eType.item)
        {
            effect = Instantiate(mPurchaseItem.gameObject) as GameObject;
        }
        else if (zType == cPurchaseEffect.eType.resource)
        {
            effect = Instantiate(mPurchaseResource.gameObject) as GameObject;
        }
        else if (zType == cPurchaseEffect.eType.special)
        {
            effect = Instantiate(mPurchaseSpecial.gameObject) as GameObject;
        }
        else if (zType == cPurchaseEffect.eType.starterPack)
        {
            effect = Instantiate(mPurchaseStarterPack.gameObject) as GameObject;
        }
        else if (zType == cPurchaseEffect.eType.bagOfHolding)
        {
            effect = Instantiate(mPurchaseBagOfHolding.gameObject) as GameObject;
        }

        if (effect != null)
        {
            effect.transform.SetParent(this.transform, false);
            return effect.GetComponent<cPurchaseEffect>();
        }

        return null;
    }

    /// <summary>
    /// Only shows the patron panel; nothing here hides it.
    /// </summary>
    public void PatronMode()
    {
        mPatronModeObj.SetActive(true);
    }

    /// <summary>
    /// mCloudSprite needs at least two entries: index 1 is used for uploads and index 0 otherwise.
    /// A status of 0 hides the cloud; 1 shows it with no marker; 2 adds the success marker; any
    /// other value shows the fail marker.
    /// </summary>
    public void DisplayCloudStatus(int zStatus, bool zbUpload = false)
    {
        if (zbUpload)
        {
            mCloud.sprite = mCloudSprite[1];
        }
        else
        {
            mCloud.sprite = mCloudSprite[0];
        }

        if (zStatus == 0)
        {
            mCloud.gameObject.SetActive(false);
        }
        else
        {
            mCloud.gameObject.SetActive(true);
            if (zStatus == 1)
            {
                mCloudSuccess.gameObject.SetActive(false);
                mCloudFail.gameObject.SetActive(false);
            }
            else if (zStatus == 2)
            {
                mCloudSuccess.gameObject.SetActive(true);
                mCloudFail.gameObject.SetActive(false);
            }
            else
            {
                mCloudSuccess.gameObject.SetActive(false);
                mCloudFail.gameObject.SetActive(true);
            }
        }
    }
}
