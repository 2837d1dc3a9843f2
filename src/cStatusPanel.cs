/*
 * Drives the status bar UI: gold, gems, level and XP bar, the mana bar with its playable-quest
 * count, an achievements badge and the navigation buttons. A static Instance is set in Awake, and
 * Start picks the mana display (demo label, patron label, or live bars) and the achievements or
 * back button. Update refreshes every value from the player each frame, recomputes mana once a
 * minute and re-enables buttons a short time after an ad. Other screens call the public methods to
 * open the store, the achievements screen or the previous scene.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cStatusPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the panel from Start onward.
    /// </summary>
    public static cStatusPanel Instance = null;

    public TextMeshProUGUI mGoldText;
    public TextMeshProUGUI mGemText;
    public TextMeshProUGUI mLevelText;
    public TextMeshProUGUI mManaBarText;
    public TextMeshProUGUI mNumQuestsText;
    public cBar mXPBar;
    public cBar mManaBar;
    public Button mOptionsButton;
    public Button mAchievementsButton;
    public Button mBackButton;
    public Button mGemsButton;
    public ParticleSystem mManaBarSparks;
    public Image mBarBorder;
    public Image mBarFront;

    public Sprite[] mManaSprite;
    public Image[] mManaPip;
    public ParticleSystem[] mFullPipParticle;
    public ParticleSystem[] mOverloadParticle;

    public GameObject mAchievementsPip;
    public TextMeshProUGUI mAchievementsText;

    public Color mDefaultTextColour;

    /// <summary>
    /// Seconds since mana was last recomputed; Update resets it once it reaches 60.
    /// </summary>
    private float mManaRefreshTimer = 0;
    /// <summary>
    /// Countdown after an ad; while above 0 the options and gems buttons stay disabled.
    /// </summary>
    private float mAdDelayTimer = 0;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        // Demo and patron modes show a translated label instead of setting up the mana and XP
        // bars.
        if (cPlayer.Instance.mbDemo)
        {
            SetManaText("uiDemo");
        }
        else if (cPlayer.Instance.mbPatronMode)
        {
            SetManaText("uiPatronMode");
        }
        else
        {
            cPlayer.Instance.UpdateMana();
            cText.Instance.SetString(mManaBarText, string.Empty);
            mXPBar.Init(cPlayer.Instance.mXPToNextLevel, cPlayer.Instance.mXP);
            mManaBar.Init(cConstants.MaxMana, cPlayer.Instance.mMana);
        }
        // The XP bar's maximum is re-read from mXPToNextLevel every frame in UpdateXP, so this
        // later recalculation still reaches the bar.
        cPlayer.Instance.CalculateXPToNextLevel();

        // When the achievements screen is open, its button is hidden and the back button shown
        // instead of checking for unclaimed achievements.
        if(cAcheivementScreen.Instance != null)
        {
            mAchievementsButton.gameObject.SetActive(false);
            mBackButton.gameObject.SetActive(true);
        }
        else
        {
            CheckForAchievements();
        }
	}

    // Update is called once per frame
    void Update () {
        cText.Instance.SetString(mGoldText, cPlayer.Instance.mGold.ToString());
        cText.Instance.SetString(mGemText, cPlayer.Instance.mGems.ToString());

        UpdateMana();
        UpdateXP();

        if (mAdDelayTimer > 0)
        {
            mAdDelayTimer -= Time.deltaTime;
            if (mAdDelayTimer <= 0)
            {
                mOptionsButton.interactable = true;
                mGemsButton.interactable = true;
            }
        }
	}

    public void CheckForAchievements()
    {
        // The badge is shown with its count only when at least one achievement is unclaimed.
        int nUnclaimed = cProgressManager.Instance.UnclaimedAchievements();
        if (nUnclaimed > 0)
        { 
            mAchievementsPip.SetActive(true);
            cText.Instance.SetString(mAchievementsText, nUnclaimed.ToString());
        }
        else
        {
            mAchievementsPip.SetActive(false);
        }
    }

    public void SetManaText(string zText)
    {
        cText.Instance.SetString(mManaBarText, cText.Instance.Translate(zText));
        mManaBarSparks.Play();
    }

    public void ToGold()
    {
        // Below the level in UnlockQuests[1] the request is ignored.
        if (cPlayer.Instance.mLevel < cConstants.UnlockQuests[1])
        {
            return;
        }

        // Sets the flag before navigating; if the store is already open it switches directly,
        // otherwise the Store scene is loaded.
        cPlayer.Instance.mbToGold = true;
        if (cStore.Instance != null)
        {
            cStore.Instance.ToGold();
        }
        else
        {
            cTransitionManager.Instance.LoadLevel("Store");
        }
    }

    public void ToGems()
    {
        // Uses the same level gate and flag-then-navigate order as ToGold.
        if (cPlayer.Instance.mLevel < cConstants.UnlockQuests[1])
        {
            return;
        }

        cPlayer.Instance.mbToGems = true;
        if (cStore.Instance != null)
        {
            cStore.Instance.ToGems();
        }
        else
        {
            cTransitionManager.Instance.LoadLevel("Store");
        }
    }

    public void ToAchievements()
    {
        cPlayer.Instance.mbToAchievements = true;
        cTransitionManager.Instance.LoadLevel("Achievements");
    }

    private void UpdateMana()
    {
        mManaRefreshTimer += Time.deltaTime;
        // The timer resets to 0 rather than subtracting 60, so overshoot past 60 seconds is
        // dropped.
        if (mManaRefreshTimer >= 60.0f)
        {
            cPlayer.Instance.UpdateMana();
            mManaRefreshTimer = 0;
        }

        // Patron mode shows a full bar and no quest count.
        if (cPlayer.Instance.mbPatronMode)
        {
            cText.Instance.SetString(mNumQuestsText, string.Empty);
            mManaBar.SetValue(cConstants.MaxMana);
        }
        else
        {
            mManaBar.SetValue(cPlayer.Instance.mMana);

            // Mana is truncated before the bonus is added; with 2.7 mana and 1 bonus the count
            // reads 3 in green.
            int nQuests = (int)cPlayer.Instance.mMana + cPlayer.Instance.mBonusMana;
            cText.Instance.SetString(mNumQuestsText, nQuests.ToString());

            if (nQuests > 0)
            {
                if (cPlayer.Instance.mBonusMana > 0)
                {
                    cText.Instance.SetTextColour(mNumQuestsText, Color.green);
                }
                else
                {
                    cText.Instance.SetTextColour(mNumQuestsText, mDefaultTextColour);
                }
            }
            else
            {
                // A count of zero or less is shown in red.
                cText.Instance.SetTextColour(mNumQuestsText, Color.red);
            }
        }
    }

    private void UpdateXP()
    {
        // The maximum is set before the value so the bar scales to the current level's target.
        mXPBar.mMaxValue = cPlayer.Instance.mXPToNextLevel;
        mXPBar.SetValue(cPlayer.Instance.mXP);

        cText.Instance.SetString(mLevelText, cPlayer.Instance.mLevel.ToString());
    }

    public void UpdateText()
    {

    }

    public void Back()
    {
        cTransitionManager.Instance.LoadPrevious();
    }

    public void DisableForAd()
    {
        mOptionsButton.interactable = false;
        mGemsButton.interactable = false;
    }


    public void EnableAfterAd()
    {
        // Buttons come back in Update about half a second later, once the timer reaches zero.
        mAdDelayTimer = 0.5f;
    }
}
