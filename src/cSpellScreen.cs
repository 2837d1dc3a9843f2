/*
 * Runs the spellbook screen: it builds a book-spine button for every spell, opens a detail panel
 * for the chosen spell, and lets the player spend gems to upgrade that spell. Start creates the
 * buttons and caches the animator trigger hashes. SelectSpell stores the chosen index and its
 * cost, then calls DisplayInfo, which fills the panel and ends with UpdateSpellLevelIcons.
 * UpgradeSpell takes the gems, raises the stored level and starts a timer, and Update then counts
 * the shown power percentage up to the new target. Back closes the panel and clears the selected
 * spell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cSpellScreen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake so that other scripts can reach the active screen.
    /// </summary>
    public static cSpellScreen Instance;

    /// <summary>
    /// Hashes of the animator trigger names, computed once in Start and then passed to SetTrigger.
    /// </summary>
    private int mAppearHash;
    private int mDisappearHash;
    private int mAttackAppearHash;
    private int mAttackDisappearHash;

    public Animator mInfoAnimator;
    public Animator mMenuAnimator;
    public GameObject mSpellButtonObj;
    public RectTransform mSpellbookMenuBase;
    private List<cSpellButton> mSpellButtonList;
    /// <summary>
    /// Upper bound for the y position of the scrolling spell list, used by ClampButtons;
    /// CreateButtons sets it.
    /// </summary>
    private float mMaxSpellScroll;

    private cSpell mSpell;
    /// <summary>
    /// Indexes both the spell book and mSpellButtonList, because buttons are created in spell-index
    /// order.
    /// </summary>
    private int mSpellIndex;

    public GameObject mSpellGems;
    public TextMeshProUGUI mUpgradeCostText;
    public TextMeshProUGUI mUpgradeText;
    public TextMeshProUGUI mUpgradeMaxText;
    private GameObject mUpgradeAvailableObj;
    private GameObject mUpgradeMaxxedObj;
    /// <summary>
    /// Filled with GetComponentsInChildren, which also returns an Image on mSpellGems itself;
    /// UpdateSpellLevelIcons never toggles element 0.
    /// </summary>
    private Image[] mSpellGem;
    public TextMeshProUGUI mBannerText;
    public TextMeshProUGUI[] mInfoText;
    public Image[] mElementIcon;
    public Image[] mEffectIcon;
    public Sprite[] mBookSpine;

    /// <summary>
    /// True while the detail panel is shown. It gates the count-up in Update and stops DisplayInfo
    /// from replaying the appear animation.
    /// </summary>
    public bool mbInfo;

    public TextMeshProUGUI mSpellText;
    public TextMeshProUGUI mMultiplierText;
    public Button mSpellUpgradeButton;

    /// <summary>
    /// Equals (level + 1) * SpellUpgradeCostPerLevel * spell tier, and is recomputed whenever the
    /// level is read.
    /// </summary>
    private int mGemCost;
    private int mSpellLevel;

    public Sprite mAoESprite;
    public Sprite mHealSprite;

    private int mEffectIconIndex;

    /// <summary>
    /// Countdown in seconds that is positive only after an upgrade; Update reloads it to 0.05 for
    /// each one-percent step.
    /// </summary>
    private float mSpellPowerTick;
    private int mSpellPower;
    private int mTargetPower;

    void Awake()
    {
        Instance = this;

        // If the player singleton does not exist (the scene was started on its own), the bootstrap
        // scene is loaded instead.
        if (cPlayer.Instance == null)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("_Bootstrap");
        }
    }

	// Use this for initialization
	void Start ()
    {
        mAppearHash = Animator.StringToHash("Appear");
        mDisappearHash = Animator.StringToHash("Disappear");
        mAttackAppearHash = Animator.StringToHash("Attack Appear");
        mAttackDisappearHash = Animator.StringToHash("Attack Disappear");

        CreateButtons();
        cText.Instance.SetString(mBannerText, cText.Instance.Translate("screenSpellbook"));

        mSpellGem = mSpellGems.GetComponentsInChildren<Image>();
        cText.Instance.SetString(mUpgradeText, cText.Instance.Translate("playerUpgrade"));
        cText.Instance.SetString(mUpgradeMaxText, cText.Instance.Translate("playerMax"));
        mUpgradeAvailableObj = mUpgradeText.transform.parent.gameObject;
        mUpgradeMaxxedObj = mUpgradeMaxText.transform.parent.gameObject;

        cTutorial.Instance.AddTutorial(cTutorial.eType.Spell01);
        cTutorial.Instance.AddTutorial(cTutorial.eType.Spell02);
        cAudio.Instance.SetInside(true);
    }

    /// <summary>
    /// Counting up: UpgradeSpell sets the tick to 0.1, so the first step comes after 0.1 s and each
    /// later one after 0.05 s. Going from 100% to 120% takes 20 steps, about 1.05 s at frame
    /// granularity.
    /// </summary>
    void Update()
    {
        if (mbInfo && mSpellPowerTick > 0.0f)
        {
            mSpellPowerTick -= Time.deltaTime;
            // Once the power reaches the target, the tick is left at or below zero, so the outer
            // check stops further counting.
            if (mSpellPowerTick <= 0.0f && mSpellPower < mTargetPower)
            {
                mSpellPower++;
                cText.Instance.SetString(mMultiplierText, mSpellPower.ToString() + "%");
                cAudio.Instance.PlayClip(cAudio.eSound.xp, 1.5f);
                mSpellPowerTick = 0.05f;
            }
        }
        
    }

    void FixedUpdate()
    {

    }

    /// <summary>
    /// Creates one button per spell, single spells and combo spells together, and gives each button
    /// its spell index. Undiscovered spells show "???" and cannot be clicked. The header shows the
    /// count as discovered / total.
    /// </summary>
    private void CreateButtons()
    {
        mSpellButtonList = new List<cSpellButton>();
        int LSpellDiscovered = 0;
        int LNumSpells = cSpellBook.Instance.mSingleSpell.Length + cSpellBook.Instance.mComboSpell.Length;

        for (int i = 0; i < LNumSpells; i++)
        {
            GameObject LButton = Instantiate(mSpellButtonObj) as GameObject;
            LButton.transform.SetParent(mSpellbookMenuBase, false);
            cSpellButton LSpellButton = LButton.GetComponent<cSpellButton>();
            LSpellButton.SetIndex(i);
            LSpellButton.SetNew(false);
            mSpellButtonList.Add(LSpellButton);

            cSpell LSpell = cSpellBook.Instance.GetSpell(i);
            TextMeshProUGUI LSpellText = LButton.GetComponentInChildren<TextMeshProUGUI>();
            Button LButtonButton = LButton.GetComponent<Button>();
            // Each button gets a random spine sprite, so the look changes every time the screen is
            // built.
            LButtonButton.image.sprite = mBookSpine[Random.Range(0, mBookSpine.Length)];

            if (cPlayer.Instance.IsSpellDiscovered(i))
            {
                cText.Instance.SetString(LSpellText, cText.Instance.Translate(LSpell.name));
                if (cPlayer.Instance.IsSpellNew(i))
                {
                    LSpellButton.SetNew(true);
                }
                LSpellDiscovered++;
            }
            else
            {
                cText.Instance.SetString(LSpellText, "???");
                LButtonButton.interactable = false;
            }
        }

        // Allows 100 units of scroll for each spell past the first eight; for example, 20 spells
        // give 1200.
        mMaxSpellScroll = (LNumSpells - 8) * 100;
        cText.Instance.SetString(mSpellText, LSpellDiscovered.ToString() + " / " + LNumSpells.ToString());
    }

    /// <summary>
    /// Eases the list back toward the 0..mMaxSpellScroll range by 25% of the gap per call; for
    /// example, y = -40 becomes -30.
    /// </summary>
    private void ClampButtons()
    {
        Vector2 LPosition = mSpellbookMenuBase.anchoredPosition;

        if (LPosition.y < 0.0f)
        {
            LPosition.y = Mathf.Lerp(LPosition.y, 0.0f, 0.25f);
        }
        else if (LPosition.y > mMaxSpellScroll)
        {
            LPosition.y = Mathf.Lerp(LPosition.y, mMaxSpellScroll, 0.25f);
        }

        mSpellbookMenuBase.anchoredPosition = LPosition;
    }

    /// <summary>
    /// Clears the spell's "new" marker on both the player and the button, and hides the menu before
    /// the detail panel appears.
    /// </summary>
    public void SelectSpell(int zIndex)
    {
        Debug.Log("Selecting spell " + zIndex);
        mSpell = cSpellBook.Instance.GetSpell(zIndex);
        cPlayer.Instance.ReviewSpellInfo(mSpell);
        mSpellButtonList[zIndex].SetNew(false);
        mSpellIndex = zIndex;
        mSpellLevel = cSpellBook.Instance.mUpgradeLevel[mSpellIndex];
        // DisplayInfo recomputes this value through UpdateSpellLevelIcons right afterwards.
        mGemCost = (mSpellLevel + 1) * (cConstants.SpellUpgradeCostPerLevel * cSpellBook.Instance.GetSpellTier(mSpellIndex));
        mMenuAnimator.SetTrigger(mDisappearHash);
        DisplayInfo();
    }

    /// <summary>
    /// Fills the detail panel for mSpell. Entry effects (animation, sound, tutorials, hiding the
    /// other button) run only when the panel was closed. After that come element icons, effect
    /// icons, the power value and the gem display.
    /// </summary>
    private void DisplayInfo()
    {
        if (!mbInfo)
        {
            mInfoAnimator.SetTrigger(mAppearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
            mbInfo = true;
            
            cObvitixButton.Instance.Disappear(true);
            cTutorial.Instance.AddTutorial(cTutorial.eType.SpellDetail01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.SpellDetail02);

            // A spell whose first two elements differ is treated as a combo; this check reads two
            // elements, so it assumes there are at least two.
            if (mSpell.mElement[0] != mSpell.mElement[1])
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.SpellComboDetail);
            }
        }
        
        mSpellUpgradeButton.gameObject.SetActive(true);
        
        cText.Instance.SetString(mInfoText[0], cText.Instance.Translate(mSpell.name));
        cText.Instance.SetString(mInfoText[1], cText.Instance.Translate(mSpell.name + "Info"));

        // Element icons fill slots in order, and any surplus slot is hidden and made
        // non-clickable. Tip keys are one-based and padded to two digits, so element 0 gives
        // "tipGlyph01".
        for (int i = 0; i < mElementIcon.Length; i++)
        {
            if (i < mSpell.mElement.Length)
            {
                mElementIcon[i].enabled = true;
                mElementIcon[i].sprite = cGlyphManager.Instance.mGlyphSprite[(int)mSpell.mElement[i]];

                cTapTip LTapTip = mElementIcon[i].GetComponent<cTapTip>();
                LTapTip.mIcon = mElementIcon[i].sprite;
                LTapTip.mName = cText.Instance.Translate("tipGlyph" + ((int)mSpell.mElement[i] + 1).ToString("D2"));

                Button LButton = mElementIcon[i].GetComponent<Button>();
                LButton.interactable = true;
            }
            else
            {
                mElementIcon[i].enabled = false;

                Button LButton = mElementIcon[i].GetComponent<Button>();
                LButton.interactable = false;
            }
        }

        // Reset here so that the AddEffectIcon calls below fill slots starting from 0.
        mEffectIconIndex = 0;

        if (mSpell.mElement[0] != mSpell.mElement[1])
        {
            cAttack LAttack = mSpell.mAttackObj.GetComponent<cAttack>();
            cTapTip LTapTip = null;

            // The order of the slots is defender effects, then attacker effects, then heal, then
            // area. The total must not exceed mEffectIcon.Length, because AddEffectIcon indexes
            // the array without a check.
            foreach(cStatusEffect LEffect in LAttack.mDefenderStatusEffect)
            {
                LTapTip = AddEffectIcon(cStatusEffectManager.Instance.mStatusEffectSprite[((int)LEffect.mType)]);
                LTapTip.mName = cText.Instance.Translate("tipStatus" + ((int)LEffect.mType).ToString("D2"));
            }

            foreach (cStatusEffect LEffect in LAttack.mAttackerStatusEffect)
            {
                LTapTip = AddEffectIcon(cStatusEffectManager.Instance.mStatusEffectSprite[((int)LEffect.mType)]);
                LTapTip.mName = cText.Instance.Translate("tipStatus" + ((int)LEffect.mType).ToString("D2"));
            }

            if (LAttack.mHeal > 0.0f)
            {
                LTapTip = AddEffectIcon(mHealSprite);
                LTapTip.mName = cText.Instance.Translate("tipHeal");
            }

            if (LAttack.mbArea)
            {
                LTapTip = AddEffectIcon(mAoESprite);
                LTapTip.mName = cText.Instance.Translate("tipAoE");
            }

            // Hides the slots that were not used by this spell, so icons left over from a
            // previously viewed spell do not remain.
            for (int i = mEffectIconIndex; i < mEffectIcon.Length; i++)
            {
                mEffectIcon[i].enabled = false;
                Button LButton = mEffectIcon[i].GetComponent<Button>();
                LButton.interactable = false;
            }
        }
        else
        {
            for (int i = 0; i < mEffectIcon.Length; i++)
            {
                mEffectIcon[i].enabled = false;
                Button LButton = mEffectIcon[i].GetComponent<Button>();
                LButton.interactable = false;
            }
        }

        // Starts the shown power at the current level's value, so it does not count up on first
        // view. For example, level 2 with a bonus of 0.1 gives 120.
        mSpellPower = (int)((mSpellLevel * 100.0f * cConstants.SpellGemBonusDamage) + 100.0f);
        UpdateSpellLevelIcons();
    }

    /// <summary>
    /// Fills the next free effect slot, makes it clickable and advances mEffectIconIndex; the
    /// caller sets the tip name on the returned component.
    /// </summary>
    private cTapTip AddEffectIcon(Sprite zSprite)
    {
        mEffectIcon[mEffectIconIndex].enabled = true;
        mEffectIcon[mEffectIconIndex].sprite = zSprite;
        cTapTip LTapTip = mEffectIcon[mEffectIconIndex].GetComponent<cTapTip>();
        LTapTip.mIcon = zSprite;
        Button LButton = mEffectIcon[mEffectIconIndex].GetComponent<Button>();
        LButton.interactable = true;
        mEffectIconIndex++;

        return LTapTip;
    }

    /// <summary>
    /// Animations and sound play only when the panel was open. The selected spell is always cleared
    /// and the blocked flag on the other button is reset.
    /// </summary>
    public void Back()
    {
        if (mbInfo)
        {
            mbInfo = false;
            mInfoAnimator.SetTrigger(mDisappearHash);
            mMenuAnimator.SetTrigger(mAppearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
        }
        mSpell = null;
        cObvitixButton.Instance.mbBlocked = false;
    }

    /// <summary>
    /// There is no level cap here; UpdateSpellLevelIcons disables the button at level 5 instead.
    /// </summary>
    public void UpgradeSpell()
    {
        if (cPlayer.Instance.mGems >= mGemCost)
        {
            cPlayer.Instance.mGems -= mGemCost;
            cSpellBook.Instance.mUpgradeLevel[mSpellIndex]++;
            // This runs before Augment, so mSpellLevel already holds the new level when Augment
            // receives it, and mTargetPower is already raised before the tick starts the count-up.
            UpdateSpellLevelIcons();
            cPlayer.Instance.SavePlayerData();
            cAudio.Instance.PlayClip(cAudio.eSound.create);
            cProgressManager.Instance.Augment(mSpellLevel);

            mSpellPowerTick = 0.1f;
        }
        else
        {
            // When the player cannot afford the upgrade, a buy-gems request is queued instead.
            cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGems);
        }
    }

    /// <summary>
    /// Reloads the level and cost from the spell book, then refreshes the gem pips, the upgrade or
    /// max banner, the cost colour and the target power.
    /// </summary>
    private void UpdateSpellLevelIcons()
    {
        cSpellButton LButton = mSpellButtonList[mSpellIndex];
        LButton.SetIndex(mSpellIndex);
        mSpellLevel = cSpellBook.Instance.mUpgradeLevel[mSpellIndex];
        mGemCost = (mSpellLevel + 1) * (cConstants.SpellUpgradeCostPerLevel * cSpellBook.Instance.GetSpellTier(mSpellIndex));

        // Pip i is shown when i is at most the level; for example, level 3 shows pips 1 to 3.
        for (int i = 1; i < mSpellGem.Length; i++)
        {
            if (i <= mSpellLevel)
            {
                mSpellGem[i].gameObject.SetActive(true);
            }
            else
            {
                mSpellGem[i].gameObject.SetActive(false);
            }
        }

        // Level 5 is the maximum: the upgrade button is disabled and the max banner replaces the
        // cost.
        if (cSpellBook.Instance.mUpgradeLevel[mSpellIndex] == 5)
        {
            mSpellUpgradeButton.interactable = false;
            mUpgradeAvailableObj.SetActive(false);

            mUpgradeMaxxedObj.SetActive(true);
        }
        else
        {
            mSpellUpgradeButton.interactable = true;
            cText.Instance.SetString(mUpgradeCostText, mGemCost.ToString());

            // The cost is drawn in red when the player's gems are fewer than the cost.
            if (mGemCost > cPlayer.Instance.mGems)
            {
                cText.Instance.SetTextColour(mUpgradeCostText, Color.red);
            }
            else
            {
                cText.Instance.SetTextColour(mUpgradeCostText, cText.Instance.mDefaultTextColour);
            }
            mUpgradeAvailableObj.SetActive(true);
            mUpgradeMaxxedObj.SetActive(false);
        }

        mTargetPower = (int)((mSpellLevel * 100.0f * cConstants.SpellGemBonusDamage) + 100.0f);
        // Shows mSpellPower rather than the target, so that Update can count the gap up visibly.
        cText.Instance.SetString(mMultiplierText, mSpellPower.ToString() + "%");
    }
}
