/*
 * Drives the familiar menagerie screen. It tracks which familiar is on display and fills the name,
 * info, food, cost and resistance panels from the player's saved levels and materials. It also
 * buys, feeds and selects familiars. SelectFamiliar, Select and Buy all end in
 * DisplayFamiliarInfo, which recomputes mCost and toggles the buy, select and food panels through
 * BuyButton, SelectButton and FoodDisplay; these keep a flag per panel so an animator trigger
 * fires only when that panel's state changes. Start sets a one-second delay during which BuyButton
 * does nothing, after which Update shows the menu and buy button once.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class cMenagerie : MonoBehaviour
{
    /// <summary>
    /// Set in Awake even when the bootstrap scene is being loaded; cNavTab checks it for null to
    /// tell whether this screen is open.
    /// </summary>
    public static cMenagerie Instance;

    public ScrollRect mScrollRect;
    public RectTransform mMenuBase;
    public TextMeshProUGUI mTitleText;
    public TextMeshProUGUI mNameText;
    public TextMeshProUGUI mInfoText;

    public TextMeshProUGUI mFoodText;

    cFamiliar.eType mFamiliarType;
    cFamiliar mFamiliar;

    float mSwipeDist;
    bool mbScrolling = false;

    public Transform mGroundPivot;
    public Transform mTargetOrientation;
    public GameObject mGroundObj;
    float mAngleStep;
    List<cGround> mGroundList;
    Quaternion mTargetPivotOrientation;

    public Transform mStatBase;

    public Image mFeedIcon;

    public Button mBuyButton;
    public Button mSelectButton;
    public TextMeshProUGUI mBuyButtonText;
    public TextMeshProUGUI mCostText;
    public TextMeshProUGUI mSelectText;
    /// <summary>
    /// Price computed by the last DisplayFamiliarInfo call; Buy compares gold against it, so it
    /// must be recomputed whenever the displayed familiar or its level changes.
    /// </summary>
    int mCost;

    bool mbFirstMenagerie;

    cMenagerieButton[] mMenagerieButton;

    public Animator mMenuAnimator;
    public Animator mInfoAnimator;
    int mAppearHash;
    int mDisappearHash;
    int mBuyButtonAppearHash;
    int mBuyButtonDisappearHash;
    int mSelectButtonAppearHash;
    int mSelectButtonDisappearHash;
    int mFoodAppearHash;
    int mFoodDisappearHash;

    /// <summary>
    /// Whether the buy, select and food panels were last told to appear; the toggle methods compare
    /// against these so each Appear or Disappear trigger fires only on a real change.
    /// </summary>
    bool mbBuyButton;
    bool mbSelectButton;
    bool mbFood;

    /// <summary>
    /// Counts down from one second in Update; while above zero BuyButton is ignored, and once the
    /// menu has appeared it is set to -10000 so the appear branch cannot run again.
    /// </summary>
    float mInitialDelay;

    // Use this for initialization
    void Awake()
    {
        // Without a player instance the saved game data is not available, so the bootstrap scene
        // is loaded; Instance is still assigned below.
        if (cPlayer.Instance == null)
            SceneManager.LoadScene("_Bootstrap");

        Instance = this;
    }

    void Start()
    {
        mGroundList = new List<cGround>();
        cText.Instance.SetString(mTitleText, cText.Instance.Translate("screenMenagerie"));
        mSwipeDist = Screen.width / 4;

        mbFirstMenagerie = true;

        mMenagerieButton = mMenuBase.GetComponentsInChildren<cMenagerieButton>();
        for (int a = 0; a < mMenagerieButton.Length; a++)
        {
            // Every button except the player's current familiar is cleared; when none is chosen
            // the type is numFamiliars, one past the last familiar index.
            if (a != (int)cPlayer.Instance.mFamiliarType)
            {
                mMenagerieButton[a].Deselect();
                mMenagerieButton[a].Choose(false);
            }
        }

        mAppearHash = Animator.StringToHash("Appear");
        mDisappearHash = Animator.StringToHash("Disappear");
        mBuyButtonAppearHash = Animator.StringToHash("Buy Button Appear");
        mBuyButtonDisappearHash = Animator.StringToHash("Buy Button Disappear");
        mSelectButtonAppearHash = Animator.StringToHash("Select Button Appear");
        mSelectButtonDisappearHash = Animator.StringToHash("Select Button Disappear");
        mFoodAppearHash = Animator.StringToHash("Food Appear");
        mFoodDisappearHash = Animator.StringToHash("Food Disappear");

        // Set before the selection below so the BuyButton call inside DisplayFamiliarInfo returns
        // early and the buy panel waits for Update.
        mInitialDelay = 1.0f;

        // numFamiliars marks that the player has no chosen familiar; then the first button is
        // selected, otherwise the saved choice is displayed and its button marked as chosen.
        if (cPlayer.Instance.mFamiliarType == cFamiliar.eType.numFamiliars)
            mMenagerieButton[0].Select();
        else
        {
            SelectFamiliar(cPlayer.Instance.mFamiliarType);
            mMenagerieButton[(int)cPlayer.Instance.mFamiliarType].Choose(true);
        }

        // Scrolls the button list in eighths by type index: index 4 gives 0.5 and index 8 gives 1.
        mScrollRect.horizontalNormalizedPosition = (int)mFamiliarType/8f;
    }

    // Update is called once per frame
    void Update()
    {
        // Queues the three menagerie tutorials only if the first has not been viewed;
        // mbFirstMenagerie stops this from repeating on later frames.
        if (!cTutorial.Instance.mbViewed[(int)cTutorial.eType.Menagerie01] && mbFirstMenagerie)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Menagerie01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Menagerie02);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Menagerie03);
            mbFirstMenagerie = false;
        }

        if(mInitialDelay > 0f)
        {
            mInitialDelay -= Time.deltaTime;
        }
        else if(mInitialDelay > -999f && !cMessageDisplay.Instance.mbDialogue)
        {
            mMenuAnimator.SetTrigger(mAppearHash);
            BuyButton(true);
            mInitialDelay = -10000f;
        }
    }

    /// <summary>
    /// Displays the given familiar and deselects every other button; the player's chosen familiar
    /// is left unchanged, which is Select's job.
    /// </summary>
    public void SelectFamiliar(cFamiliar.eType zType)
    {
        mFamiliarType = zType;
        DisplayFamiliarInfo();

        for (int a = 0; a < mMenagerieButton.Length; a++)
        {
            if (a != (int)zType)
            {
                mMenagerieButton[a].Deselect();
            }
        }
    }

    /// <summary>
    /// Steps the displayed familiar by zDelta, wrapping past either end, then turns the target
    /// orientation one angle step per index in the opposite direction; Buy passes 0, which keeps
    /// the type and only replays the sound and recomputes the target.
    /// </summary>
    void NextFamiliar(int zDelta)
    {
        mFamiliarType += zDelta;
        if (mFamiliarType >= cFamiliar.eType.numFamiliars)
            mFamiliarType = cFamiliar.eType.cat;
        else if (mFamiliarType < cFamiliar.eType.cat)
            mFamiliarType = cFamiliar.eType.strix;

        cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh);

        mTargetOrientation.Rotate(Vector3.forward * mAngleStep * -zDelta);
        // The target faces forward with its up axis matching mTargetOrientation; mAngleStep is set
        // by CreateGrounds.
        mTargetPivotOrientation = Quaternion.LookRotation(Vector3.forward, mTargetOrientation.up);
    }

    /// <summary>
    /// Rebuilds every panel for mFamiliarType from the player's level for it, and recomputes mCost.
    /// </summary>
    void DisplayFamiliarInfo()
    {
        Debug.Log("Displaying info for " + mFamiliarType);
        mFamiliar = cFamiliarManager.Instance.mFamiliar[(int)mFamiliarType];
        int zLevel = cPlayer.Instance.mFamiliarLevel[(int)mFamiliarType];

        cText.Instance.SetString(mNameText, cText.Instance.Translate(cFamiliarManager.Instance.mFamiliar[(int)mFamiliarType].mName));
        cText.Instance.SetString(mInfoText, cText.Instance.Translate(cFamiliarManager.Instance.mFamiliar[(int)mFamiliarType].mInfo));

        // Owned familiars offer feeding, which needs twice the current level in the familiar's
        // food; e.g. level 3 with 5 food shows 5/6 in red.
        if (zLevel > 0)
        {
            int zCount = cPlayer.Instance.mMaterials[(int)mFamiliar.mFood];

            if (cPlayer.Instance.mFamiliarLevel[(int)mFamiliarType] < cConstants.MaxFamiliarLevel)
            {
                BuyButton(true);
                FoodDisplay(true);
                mFeedIcon.sprite = cItemManager.Instance.mMaterialSprite[(int)mFamiliar.mFood];
                cText.Instance.SetString(mBuyButtonText, cText.Instance.Translate("playerFeed"));
                cText.Instance.SetString(mFoodText, zCount.ToString() + "/" + (zLevel * 2).ToString());
                if (zCount < zLevel * 2)
                {
                    cText.Instance.SetTextColour(mFoodText, Color.red);
                }
                else
                {
                    cText.Instance.SetTextColour(mFoodText, cText.Instance.mDefaultTextColour);
                }
            }
            else
            {
                // At the maximum level the buy button and food count are hidden.
                cText.Instance.SetString(mBuyButtonText, cText.Instance.Translate("playerMax"));
                BuyButton(false);
                FoodDisplay(false);
            }

            mSelectButton.gameObject.SetActive(true);
            // Select is offered only when this owned familiar is not already the player's choice.
            if (mFamiliarType == cPlayer.Instance.mFamiliarType)
            {
                SelectButton(false);
                cText.Instance.SetString(mSelectText, cText.Instance.Translate("menagerieSelected"));
            }
            else
            {
                SelectButton(true);
                cText.Instance.SetString(mSelectText, cText.Instance.Translate("menagerieSelect"));
            }
        }
        else
        {
            // An unowned familiar shows the purchase label and hides the food count and select
            // button.
            FoodDisplay(false);
            cText.Instance.SetString(mBuyButtonText, cText.Instance.Translate("uiBuy"));
            SelectButton(false);
            cText.Instance.SetString(mSelectText, cText.Instance.Translate("menagerieSelect"));
            BuyButton(true);
        }

        mFamiliar = cFamiliarManager.Instance.mFamiliar[(int)mFamiliarType];
        // Cost grows with the next level and the tier: level 0 at tier 2 costs twice FamiliarCost,
        // level 2 at tier 2 six times.
        mCost = cConstants.FamiliarCost * (zLevel + 1) * mFamiliar.mTier;

        // Red marks a price above the player's gold; equal gold is enough, matching the >= test in
        // Buy.
        if (mCost > cPlayer.Instance.mGold)
        {
            cText.Instance.SetTextColour(mCostText, Color.red);
        }
        else
        {
            cText.Instance.SetTextColour(mCostText, cText.Instance.mDefaultTextColour);
        }

        cText.Instance.SetString(mCostText, mCost.ToString());

        CreateStatIcons();
    }

    void CreateGrounds()
    {
        mGroundList.Clear();

        // Integer division gives a whole-degree step; e.g. 8 familiars give 45.
        mAngleStep = 360 / (int)cFamiliar.eType.numFamiliars;

        for (int a = 0; a < (int)cFamiliar.eType.numFamiliars; a++)
        {
            // Each ground starts 6 units along the pivot's current down axis; rotating the pivot
            // after each spawn places the next one an angle step further round.
            GameObject zInstance = (GameObject)Instantiate(mGroundObj, mGroundPivot.position + mGroundPivot.up * -6f, Quaternion.identity);
            cGround zGround = zInstance.GetComponent<cGround>();
            mGroundList.Add(zGround);
            zGround.Appear();

            cFamiliarManager.Instance.SpawnFamiliar((cFamiliar.eType)a, zGround, true);

            mGroundPivot.Rotate(Vector3.forward * mAngleStep);

        }
        // Parenting waits until all grounds exist so that the pivot rotations in the loop do not
        // carry earlier grounds along.
        foreach (cGround zGround in mGroundList)
        {
            zGround.transform.SetParent(mGroundPivot);
            zGround.mbImmobile = true;
        }
    }

    void CreateStatIcons()
    {
        // Destroy takes effect at the end of the frame, so childCount and the GetChild indices
        // stay stable while the old icons are removed.
        for (int a = 0; a < mStatBase.childCount; a++)
            Destroy(mStatBase.GetChild(a).gameObject);

        foreach (cStatusEffect.eType zType in mFamiliar.mResist)
        {
            Sprite zSprite = cStatusEffectManager.Instance.mStatusEffectSprite[(int)zType];

            // Every resistance shows the same value, level times GearResist; e.g. level 2 with
            // GearResist 0.05 shows 10%, and level 0 shows no label.
            float zValue = cPlayer.Instance.mFamiliarLevel[(int)mFamiliarType] * cConstants.GearResist;
            string zString = string.Empty;
            if (zValue > 0)
                zString = ((int)(zValue * 100f)).ToString() + "%";

            // The tooltip key is tipStatus plus the two-digit effect index, e.g. tipStatus03 for
            // index 3.
            GameObject zEffectObj = cGearManager.Instance.CreateGearStatIcon(zSprite, zString, mStatBase, cText.Instance.Translate("tipStatus" + ((int)zType).ToString("D2")), true);
        }
    }

    public void Buy()
    {
        int zLevel = cPlayer.Instance.mFamiliarLevel[(int)mFamiliarType];
        // A familiar at the maximum level takes no more food, though the buy button shows after
        // the initial delay.
        if (zLevel >= cConstants.MaxFamiliarLevel)
            return;
        // Counts owned familiars before this purchase; a first purchase reports one more so the
        // new familiar is included.
        int zOwned = 0;
        for (int a = 0; a < cPlayer.Instance.mFamiliarLevel.Length; a++)
        {
            if (cPlayer.Instance.mFamiliarLevel[a] > 0)
                zOwned++;
        }

        // Gold is checked first; buying costs only gold, while feeding costs gold plus twice the
        // current level in food, e.g. four food from level 2 to 3.
        if (cPlayer.Instance.mGold >= mCost)
        {
            if (zLevel == 0)
            {
                cPlayer.Instance.mGold -= mCost;
                cPlayer.Instance.mFamiliarLevel[(int)mFamiliarType]++;
                cAudio.Instance.PlayClip(cAudio.eSound.create);
                // With no familiar chosen yet, the new one becomes the player's choice; the level
                // is raised first so the refresh inside Select shows it as owned.
                if (cPlayer.Instance.mFamiliarType == cFamiliar.eType.numFamiliars)
                {
                    Select();
                }

                cProgressManager.Instance.UpgradeFamiliar(1, zOwned + 1);

                mMenagerieButton[(int)mFamiliarType].Upgrade();

                var zParams = new Dictionary<string, object>();
                zParams["Type"] = mFamiliarType.ToString();
                zParams["Upgrade"] = false;
                Analytics.CustomEvent("Familiar", zParams);
            }
            else if (cPlayer.Instance.mMaterials[(int)mFamiliar.mFood] >= zLevel * 2)
            {
                cPlayer.Instance.mGold -= mCost;
                cPlayer.Instance.mMaterials[(int)mFamiliar.mFood] -= zLevel * 2;
                cPlayer.Instance.mFamiliarLevel[(int)mFamiliarType]++;
                cAudio.Instance.PlayClip(cAudio.eSound.create);

                cProgressManager.Instance.UpgradeFamiliar(zLevel + 1, zOwned);

                mMenagerieButton[(int)mFamiliarType].Upgrade();

                var zParams = new Dictionary<string, object>();
                zParams["Type"] = mFamiliarType.ToString();
                zParams["Upgrade"] = true;
                Analytics.CustomEvent("Familiar", zParams);
            }
            else
            {
                // Not enough food: a material request is raised through the message manager and no
                // gold is spent.
                cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyMaterials);
                cAudio.Instance.PlayClip(cAudio.eSound.buttonNope);
            }

            // Refreshes the panels so mCost and the food count match the new level; it is skipped
            // when gold was short.
            DisplayFamiliarInfo();
        }
        else
        {
            cMessageDisplay.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGold);
            cAudio.Instance.PlayClip(cAudio.eSound.buttonNope);
        }

        NextFamiliar(0);

        // Saves on every call, including calls that bought nothing.
        cPlayer.Instance.SavePlayerData();
    }

    public void Select()
    {
        cAudio.Instance.PlayClip(cAudio.eSound.button);
        // The player's choice is stored before the refresh so DisplayFamiliarInfo treats this
        // familiar as selected.
        cPlayer.Instance.mFamiliarType = mFamiliarType;
        SelectButton(false);
        cText.Instance.SetString(mSelectText, cText.Instance.Translate("menagerieSelected"));

        DisplayFamiliarInfo();

        // Marks only the displayed familiar's button as chosen.
        for (int a = 0; a < mMenagerieButton.Length; a++)
        {
            if (a == (int)mFamiliarType)
            {
                mMenagerieButton[a].Choose(true);
            }
            else
            {
                mMenagerieButton[a].Choose(false);
            }
        }

        cPlayer.Instance.SavePlayerData();
    }

    public void ShowMenu()
    {
        mMenuAnimator.SetTrigger(mAppearHash);
        cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
    }

    public void HideMenu()
    {
        mMenuAnimator.SetTrigger(mDisappearHash);
        cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
    }

    /// <summary>
    /// Ignored while the initial delay runs, so no trigger fires and mbBuyButton stays false until
    /// Update shows the panel.
    /// </summary>
    void BuyButton(bool zbEnable)
    {
        if (mInitialDelay > 0f)
            return;

        if (zbEnable && !mbBuyButton)
        {
            mbBuyButton = true;
            mInfoAnimator.SetTrigger(mBuyButtonAppearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
        }
        else if (!zbEnable && mbBuyButton)
        {
            mbBuyButton = false;
            mInfoAnimator.SetTrigger(mBuyButtonDisappearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
        }
    }

    /// <summary>
    /// Same flag-guarded toggle as BuyButton, but with no delay check.
    /// </summary>
    void SelectButton(bool zbEnable)
    {
        if (zbEnable && !mbSelectButton)
        {
            mbSelectButton = true;
            mInfoAnimator.SetTrigger(mSelectButtonAppearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
        }
        else if (!zbEnable && mbSelectButton)
        {
            mbSelectButton = false;
            mInfoAnimator.SetTrigger(mSelectButtonDisappearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
        }
    }

    void FoodDisplay(bool zbEnable)
    {
        if (zbEnable && !mbFood)
        {
            mbFood = true;
            mInfoAnimator.SetTrigger(mFoodAppearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
        }
        else if (!zbEnable && mbFood)
        {
            mbFood = false;
            mInfoAnimator.SetTrigger(mFoodDisappearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
        }
    }
}
