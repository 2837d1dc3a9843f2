/*
 * Runs the town hub scene. It shows building signs unlocked by player level, turns taps on signs
 * into scene loads, queues at most one unlock tutorial per visit, shows a rat with random tips,
 * and swaps the Facebook button for a cloud-save button once the Facebook SDK reports a login.
 * Awake falls back to the bootstrap scene when no player exists, and Start and Update return early
 * in that case. Update does the per-frame work: the login buttons, the one-time AddTutorials call,
 * tap raycasts, tip reporting and the tip timer. The To methods clear their building's reminder
 * where one exists and load the scene through the transition manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

using Facebook.Unity;

public class cObvitix : MonoBehaviour
{
    /// <summary>
    /// Set only when a player exists.
    /// </summary>
    public static cObvitix Instance;

    public TextMeshProUGUI          mQuestButtonText;
    private bool                    mbTutorials;

    /// <summary>
    /// The values index mSignObj and cConstants.UnlockQuests, and HitSign receives them as ints.
    /// </summary>
    public enum eIconType
    {
        inn,
        shop,
        bestiary,
        spells,
        crafting,
        menagerie,
        map
    }

    public Sprite[]                 mIconSprite;
    public GameObject[]             mSignObj;
    public Image[]                  mBuildingImage;

    public Animator                 mRatAnimator;
    private int                     mAppearHash;
    /// <summary>
    /// Seconds until the rat next appears: 5 to 10 at start, then topped up by 10 to 30 each time
    /// it runs out.
    /// </summary>
    private float                   mTipTimer;

    public cTapTip                  mRatTip;
    /// <summary>
    /// Set when a tap opens a tap tip; cleared once that tip has been reported.
    /// </summary>
    private bool                    mbTipped;
    public Button                   mFacebookButton;
    public Button                   mCloudSaveButton;
    private void Awake()
    {
        // Instance is left unset when the bootstrap scene is requested.
        if (cPlayer.Instance == null)
        {
            SceneManager.LoadScene("_Bootstrap");
        }
        else
        {
            Instance = this;

            cText.Instance.SetString(mQuestButtonText, cText.Instance.Translate("uiAdventure"));

            // Entering the hub resets the current adventure to -1.
            cPlayer.Instance.mCurrentAdventure = -1;
            mAppearHash = Animator.StringToHash("Appear");
        }
    }

    // Start is called before the first frame update
    void Start()
    {

        // Awake has only asked for the bootstrap scene, which replaces this one.
        if (cPlayer.Instance == null)
            return;
        UpdateShopSigns();
        mTipTimer = Random.Range(5.0f, 10.0f);
        cTouch.Instance.Reset();

        // Reminders are skipped only for patrons at or past MaxStarterPackLevel.
        if (!cPlayer.Instance.mbPatronMode || cPlayer.Instance.mLevel < cConstants.MaxStarterPackLevel)
        {
            cReminder.Instance.CheckReminders();
        }

        

        cAudio.Instance.PlayMusic(cAudio.eMusic.obvitix);
        cAudio.Instance.SetInside(false);



        // Hidden until Update sees a Facebook login.
        mCloudSaveButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each sign shows when the player level reaches its UnlockQuests entry or cheat mode is on;
    /// the shop sign also stays hidden while exactly one quest has been started. UnlockQuests needs
    /// an entry for each sign.
    /// </summary>
    public void UpdateShopSigns()
    {
        for (int i = 0; i < mSignObj.Length; i++)
        {
            if (cPlayer.Instance.mLevel >= cConstants.UnlockQuests[i] || cPlayer.Instance.mbCheatMode)
            {
                if (i == (int)eIconType.shop)
                {
                    if (cProgressManager.Instance.mQuestsStarted == 1)
                    {
                        mSignObj[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        mSignObj[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    mSignObj[i].gameObject.SetActive(true);
                }
            }
            else
            {
                mSignObj[i].gameObject.SetActive(false);
            }
        }

       
    }


    // Update is called once per frame
    void Update()
    {
        if (cPlayer.Instance == null)
            return;
        // The branches are exclusive, so after a login one frame hides the Facebook button and a
        // later frame shows the cloud-save button.
        if (FB.IsLoggedIn && mFacebookButton.gameObject.activeSelf)
        {
            mFacebookButton.gameObject.SetActive(false);
        }
        else if(FB.IsLoggedIn && !mCloudSaveButton.gameObject.activeSelf)
        {
            mCloudSaveButton.gameObject.SetActive(true);
        }

        // Tutorials are queued once per scene load, on the first Update.
        if (!mbTutorials)
        {
            AddTutorials();
        }

        // Taps are ignored while input is blocked; a handled tap is always reset so it acts only
        // once.
        if(cTouch.Instance.mbTap && !cMessageDisplay.Instance.mbBlockInput)
        {
            Ray cRay = Camera.main.ScreenPointToRay(cTouch.Instance.mHoldPos);
            RaycastHit cHit;

            if(Physics.Raycast(cRay, out cHit))
            {
                // A sign on the hit collider takes priority over a tap tip; the tip is also
                // searched in children, and only one tip opens until the report below.
                cObvitixSign cSign = cHit.collider.gameObject.GetComponent<cObvitixSign>();
                
                if(cSign != null)
                {
                    cSign.Hit();
                }
                else
                {
                    cTapTip cTip = cHit.collider.gameObject.GetComponentInChildren<cTapTip>();
                    if(cTip != null && !mbTipped)
                    {
                        cTip.Tap();
                        mbTipped = true;
                    }
                }
            }

            cTouch.Instance.Reset();
        }

        // The tip is reported once no dialogue is showing, which can be the same frame if tapping
        // opened none.
        if(mbTipped && !cMessageDisplay.Instance.mbDialogue)
        {
            cProgressManager.Instance.TipRat();
            mbTipped = false;
        }

        if (mTipTimer > 0.0f)
        {
            mTipTimer -= Time.deltaTime;

            // Adding rather than assigning keeps the overshoot, so -0.02 plus 15 gives 14.98. The
            // integer Random.Range excludes 22, so keys run from tipGeneral01 to tipGeneral21.
            if(mTipTimer <= 0)
            {
                mTipTimer += Random.Range(10.0f, 30.0f);
                mRatAnimator.SetTrigger(mAppearHash);
                mRatTip.mName = cText.Instance.Translate("tipGeneral" + (Random.Range(1, 22).ToString("D2")));
                mRatTip.mObj = cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.tipRatJeff];
            }
        }
    }

    public void HitSign(int zIndex)
    {
        // Maps a sign index to its scene; map and any other value do nothing.
        if(zIndex == (int)eIconType.inn)
        {
            ToPlayerScreen();
        }
        else if(zIndex == (int)eIconType.shop)
        {
            ToShop();
        }
        else if(zIndex == (int)eIconType.bestiary)
        {
            ToBestiary();
        }
        else if(zIndex == (int)eIconType.spells)
        {
            ToSpellScreen();
        }
        else if(zIndex == (int)eIconType.crafting)
        {
            ToCrafting();
        }
        else if(zIndex == (int)eIconType.menagerie)
        {
            ToMenagerie();
        }
    }

    public void ToBestiary()
    {
        cTransitionManager.Instance.LoadLevel("Bestiary");
    }

    public void ToSpellScreen()
    {
        // Buildings that have a reminder clear it before their scene loads.
        cReminder.Instance.ClearReminder(cReminder.eReminderType.MageTower);
        cTransitionManager.Instance.LoadLevel("SpellScreen");
    }

    public void ToShop()
    {
        cReminder.Instance.ClearReminder(cReminder.eReminderType.Shop);
        cTransitionManager.Instance.LoadLevel("Store");
    }

    public void ToMap()
    {
        cAudio.Instance.PlayClip(cAudio.eSound.toMap);
        cTransitionManager.Instance.LoadLevel("Map");
    }

    public void ToPlayerScreen()
    {
        cTransitionManager.Instance.LoadLevel("Player Screen");
    }

    public void ToCrafting()
    {
        cReminder.Instance.ClearReminder(cReminder.eReminderType.Workshop);
        cTransitionManager.Instance.LoadLevel("Workshop");
    }

    public void ToMenagerie()
    {
        cReminder.Instance.ClearReminder(cReminder.eReminderType.Menagerie);
        cTransitionManager.Instance.LoadLevel("Menagerie");
    }

    private void AddTutorials()
    {
        // Set first so this runs once. A failed non-endless quest is handled, then a chain of
        // else-ifs queues at most one later group: the first whose condition holds.
        mbTutorials = true;

        if (cPlayer.Instance.mbLostQuest && !cQuestManager.Instance.mQuest.mbEndless)
        {
            cPlayer.Instance.mbLostQuest = false;

            // Only damage deaths add the defeat tutorials. Death02-04 need more than one failure
            // without fleeing, the spells unlock level (index 3) and an unseen Death02; otherwise
            // Death05-07 need more than four failures and the crafting level (index 4).
            if (cPlayer.Instance.mLastDeathType == cPlayer.eDeathType.damage) // death
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.Defeat);

                if (cProgressManager.Instance.mQuestsFailed > 1 && !cPlayer.Instance.mbFlee && cPlayer.Instance.mLevel >= cConstants.UnlockQuests[3] && !cTutorial.Instance.mbViewed[(int)cTutorial.eType.Death02])
                {
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Death02);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Death03);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Death04);
                }
                else if (cProgressManager.Instance.mQuestsFailed > 4 && !cPlayer.Instance.mbFlee && cPlayer.Instance.mLevel >= cConstants.UnlockQuests[4])
                {
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Death05);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Death06);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.Death07);
                }
            }
        }

        // On the first quest the hub intro wins over every unlock message; Obvitix03 is added only
        // when Map02 has been seen.
        if (cProgressManager.Instance.mQuestsStarted == 1 && !cTutorial.Instance.HasViewed(cTutorial.eType.Obvitix01))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Obvitix01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Obvitix02);

            if (cTutorial.Instance.mbViewed[(int)cTutorial.eType.Map02])
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.Obvitix03);
            }
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockQuests[(int)eIconType.shop] && !cTutorial.Instance.HasViewed(cTutorial.eType.ShopUnlock) &&
            cProgressManager.Instance.mQuestsStarted >= 2)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.ShopUnlock);
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockQuests[(int)eIconType.bestiary] && !cTutorial.Instance.HasViewed(cTutorial.eType.BestiaryUnlock))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.BestiaryUnlock);
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockQuests[(int)eIconType.spells] && !cTutorial.Instance.HasViewed(cTutorial.eType.SpellUnlock))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.SpellUnlock);
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockQuests[(int)eIconType.crafting] && !cTutorial.Instance.HasViewed(cTutorial.eType.CraftingUnlock))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.CraftingUnlock);
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockQuests[(int)eIconType.menagerie] && !cTutorial.Instance.HasViewed(cTutorial.eType.MenagerieUnlock))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.MenagerieUnlock);
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockBagOfHolding && !cTutorial.Instance.HasViewed(cTutorial.eType.BagOfHolding01))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.BagOfHolding01);
        }
        else if (cPlayer.Instance.mLevel >= cConstants.UnlockDelivery && !cTutorial.Instance.HasViewed(cTutorial.eType.Delivery01))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Delivery01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Delivery02);
        }
        else if(cPlayer.Instance.mLevel == cConstants.MaxStarterPackLevel)
        {
            // No viewed flag is checked, so this reminder queues on every visit at exactly
            // MaxStarterPackLevel while the player owns neither the coin doubler nor the loyalty
            // card.
            if (!cPlayer.Instance.mbCoinDoubler && !cPlayer.Instance.mbLoyaltyCard)
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.StarterPackReminder);
            }
        }
        else if (cProgressManager.Instance.mPatronMode > 0 && !cPlayer.Instance.mbPatronMode && !cTutorial.Instance.HasViewed(cTutorial.eType.Purchase01))
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Purchase01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Purchase02);

        }
    }

    public void FacebookButton()
    {
        // Login is handled by the options screen; FacebookLoggedIn and CloudSave move saved
        // preferences through CloudPrefs in opposite directions.
        cOptionsScreen.Instance.FacebookButton();
    }

    public void FacebookLoggedIn()
    {
        CloudPrefs.DownloadFromCloud();
    }

    public void CloudSave()
    {
        CloudPrefs.UploadToCloud();
    }
}
