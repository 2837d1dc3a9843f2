/*
 * Runs the workshop screen. One card is built for each gear item, and picking a card opens a craft
 * panel. There the player spends material units one at a time into a saved per-item upgrade state,
 * then pays gold to craft or upgrade the item and can equip it. A separate alchemy panel converts
 * several units of one material into one unit of another for gold. SelectGear loads mGear, which
 * the craft methods after it all read, so the craft actions assume a gear has been selected.
 * Boolean flags mirror the animator states that have been triggered, so each appear trigger is
 * matched by one disappear trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class cWorkshop : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake before the bootstrap check, so it is set even when the scene is about to
    /// be replaced.
    /// </summary>
    public static cWorkshop Instance;
    
    public TextMeshProUGUI      mWorkshopTitleText;
    
    public TextMeshProUGUI      mGearNameText;
    public TextMeshProUGUI      mGearLevelText;
    
    public GameObject           mGearCardBase;
    public GameObject           mGearCardObj;
    /// <summary>
    /// Filled by CreateGearCards in row order helm, robe, staff, offhand; UpdateGearCards and
    /// EnableGearCards walk it.
    /// </summary>
    private List<cGearCard>     mCard;
    
    public cGearCard            mCurrentCard;
    
    public Image                mIcon;
    public GameObject           mUpgradeButtonBase;
    /// <summary>
    /// Index i is a material slot that lines up with mGear.mMaterials[i], mUpgradeIcon[i],
    /// mMaterialText[i], mMaterialReqText[i] and mMaterialsInTransit[i].
    /// </summary>
    private Button[]            mUpgradeButton;
    public Image[]              mUpgradeIcon;
    public GameObject[]         mUpgradeStatusIconsBase;
    
    public Animator             mCraftPanelAnimator;
    public Animator             mAlchemyPanelAnimator;
    
    /// <summary>
    /// Trigger names are hashed once in Awake, so each SetTrigger call passes an int instead of a
    /// string.
    /// </summary>
    private int                 mAppearHash;
    private int                 mDisappearHash;
    private int                 mCraftButtonAppearHash;
    private int                 mCraftButtonDisappearHash;
    private int                 mCraftHash;
    private int                 mBuyMatsAppearHash;
    private int                 mBuyMatsDisappearHash;
    private int                 mCancelAppearHash;
    private int                 mCancelDisappearHash;
    
    /// <summary>
    /// Each flag records whether the matching appear trigger is the last one fired, so
    /// UpdateMaterials and CloseCraftPanel fire a trigger only when the state actually changes.
    /// </summary>
    private bool                mbCraftPanel;
    private bool                mbUpgradeButton;
    private bool                mbAlchemyPanel;
    private bool                mbBuyMats;
    private bool                mbCancel;
    
    private cGear               mGear;
    /// <summary>
    /// mGearGoldCost is written by UpdateGearCost and is the amount UpgradeGear deducts.
    /// mbCanUpgrade means every slot's deposit has reached its requirement, and mbStartedUpgrade
    /// means at least one slot holds a deposit.
    /// </summary>
    private int                 mGearLevel;
    private int                 mGearGoldCost;
    private bool                mbCanUpgrade;
    private bool                mbStartedUpgrade;
    
    public  Button              mUpgradeGearButton;
    public  Button              mEquipGearButton;
    
    public  TextMeshProUGUI     mUpgradeText;
    public  TextMeshProUGUI     mUpgradeGoldCostText;
    public  TextMeshProUGUI     mEquipText;
    
    public  TextMeshProUGUI     mBuyMatsCostText;
    public  TextMeshProUGUI     mBuyMatsText;
    public  TextMeshProUGUI     mCancelText;
    
    public  GameObject          mMaterialCraftObj;
    public  GameObject          mMaterialTransmuteObj;
    
    public  TextMeshProUGUI[]   mMaterialText;
    public  TextMeshProUGUI[]   mMaterialReqText;
    /// <summary>
    /// Counts units per slot that UseMaterial has already taken from inventory and AddMaterial has
    /// not yet credited. It is sized to three slots in Start.
    /// </summary>
    private int[]               mMaterialsInTransit;
    
    public  GameObject          mGearStatIconObj;
    
    /// <summary>
    /// Lets Update queue the crafting tutorials once per scene load.
    /// </summary>
    private bool                mbFirstWorkshop;
    
    public  GameObject          mMaterialSelectButtonObj;
    
    public RectTransform        mMaterialSelectContent;
    public RectTransform        mMaterialTargetContent;
    public Button               mTransmuteButton;
    public TextMeshProUGUI      mTransmuteText;
    public TextMeshProUGUI      mTransmuteCostText;
    public TextMeshProUGUI      mAlchemyText;
    public Image                mSelectedMaterial;
    public Image                mSelectedTargetMaterial;
    /// <summary>
    /// -1 means nothing is chosen. The transmute button needs both indices set and different from
    /// each other.
    /// </summary>
    private int                 mSelectedMaterialIndex;
    private int                 mTargetMaterialIndex;
    
    public  RectTransform       mMaterialTransformEffectAnchor;
    
    public  Sprite              mAlchemySprite;
    
    private cMaterialSelectButton[] mMaterialSelectButton;
    private cMaterialSelectButton[] mMaterialTargetButton;
    
    public Image                mGearStatIcon;
    public Transform            mGearStatBase;
    
    public Sprite[]             mGearStatSprite;
    
    private cTapTip             mGearStatTapTip;
    
    public Image[]              mElementIcon;
    
    public TextMeshProUGUI      mAlchemyButtonText;
    
    /// <summary>
    /// Sum over all slots of requirement minus deposited minus in transit. BuyMissingMaterials
    /// charges one gem per unit. Example: requirements 6 and 4, with deposits 2 (plus 1 in transit)
    /// and 4, give 3 + 0 = 3.
    /// </summary>
    private int                 mMissingMats;
    
    public Animator             mAvatarAnimator;
    public cAvatar              mAvatar;
    
    /// <summary>
    /// Gear waiting to be applied to the avatar. UpgradeGear or Equip sets it, and UpdateAvatar
    /// uses it and then clears it.
    /// </summary>
    private cGear               mSwapGear;
    public TextMeshProUGUI      mAvatarText;
    public TextMeshProUGUI[]    mBannerText;

    /// <summary>
    /// Rows 0 to 3 are helm, robe, staff and offhand. Rows 1 to 3 stay hidden until an item of the
    /// row before them has been crafted.
    /// </summary>
    public Transform[]          mCardParent;

    /// <summary>
    /// Tip i stands in for row i + 1 while that row is locked.
    /// </summary>
    public cTapTip[]            mLockTip;

    public TextMeshProUGUI      mMaterialMultiplierText;
    public TextMeshProUGUI      mTargetMaterialText;

    public GameObject           mCraftPanelObj;

    public TextMeshProUGUI      mMaxText;

    /// <summary>
    /// Without a player instance, the bootstrap scene is loaded and the rest of the setup is
    /// skipped.
    /// </summary>
    void Awake()
    {
        Instance = this;

        if (cPlayer.Instance == null)
        {
            SceneManager.LoadScene("_Bootstrap");
        }

        else
        {
            // Only buttons on active child objects are collected, in hierarchy order, so slot
            // numbers follow the child order under mUpgradeButtonBase.
            mUpgradeButton = mUpgradeButtonBase.GetComponentsInChildren<Button>();

            mAppearHash                  = Animator.StringToHash("Appear");
            mDisappearHash               = Animator.StringToHash("Disappear");
            mCraftButtonAppearHash       = Animator.StringToHash("Craft Button Appear");
            mCraftButtonDisappearHash    = Animator.StringToHash("Craft Button Disappear");
            mBuyMatsAppearHash           = Animator.StringToHash("Buy Mats Appear");
            mBuyMatsDisappearHash        = Animator.StringToHash("Buy Mats Disappear");
            mCancelAppearHash            = Animator.StringToHash("Cancel Appear");
            mCancelDisappearHash         = Animator.StringToHash("Cancel Disappear");
            mCraftHash                   = Animator.StringToHash("Craft");

            mbFirstWorkshop = true;

            mGearStatTapTip = mGearStatIcon.GetComponent<cTapTip>();
        }
    }

    /// <summary>
    /// Localises the fixed labels, clears the alchemy selection, builds the gear cards and material
    /// buttons, and dresses the preview avatar in the player's gear.
    /// </summary>
    void Start()
    {
        cText.Instance.SetString(mUpgradeText,cText.Instance.Translate("playerUpgrade"));
        cText.Instance.SetString(mAlchemyText,cText.Instance.Translate("storeAlchemy"));
        cText.Instance.SetString(mWorkshopTitleText,cText.Instance.Translate("screenWorkshop"));
        cText.Instance.SetString(mTransmuteText,cText.Instance.Translate("uiTransmute"));
        cText.Instance.SetString(mAlchemyButtonText,cText.Instance.Translate("storeAlchemy"));
        cText.Instance.SetString(mBuyMatsText, cText.Instance.Translate("uiBuyMaterials"));
        cText.Instance.SetString(mCancelText, cText.Instance.Translate("uiCancel"));

        cText.Instance.SetString(mTransmuteCostText,cConstants.TransmuteCost.ToString());
        
        cText.Instance.SetString(mBannerText[0],cText.Instance.Translate("gearHelm"));
        cText.Instance.SetString(mBannerText[1],cText.Instance.Translate("gearRobes"));
        cText.Instance.SetString(mBannerText[2],cText.Instance.Translate("gearStaff"));
        cText.Instance.SetString(mBannerText[3],cText.Instance.Translate("gearOffhand"));
        cText.Instance.SetString(mMaterialMultiplierText, "x3");
        cText.Instance.SetString(mTargetMaterialText, string.Empty);

        cText.Instance.SetString(mMaxText, cText.Instance.Translate("playerMax"));

        mSelectedMaterial.enabled = mSelectedTargetMaterial.enabled = false;
        mTransmuteButton.interactable = false;
        // Neither the source nor the target material is chosen yet, which keeps the transmute
        // button disabled.
        mSelectedMaterialIndex = mTargetMaterialIndex = -1;

        CreateGearCards();
        CreateMaterialButtons();

        mMaterialsInTransit = new int[3];

        cAudio.Instance.SetInside(true);

        mAvatar.CopyAvatar(cAvatarManager.Instance.GetAvatar(cPlayer.Instance.mCharacterType));
        cPlayer.Instance.DressAvatar(mAvatar);

        // Each tip names the gear type whose first craft unlocks the next row, so tip 0 names the
        // helm because crafting a helm unlocks the robes row.
        mLockTip[0].mName = string.Format(cText.Instance.Translate("uiCraftUnlock"), cText.Instance.Translate("gearHelm"));
        mLockTip[1].mName = string.Format(cText.Instance.Translate("uiCraftUnlock"), cText.Instance.Translate("gearRobes"));
        mLockTip[2].mName = string.Format(cText.Instance.Translate("uiCraftUnlock"), cText.Instance.Translate("gearStaff"));
    }

    void Update()
    {
        // The crafting tutorials are queued only while the last of them is unviewed, and
        // mbFirstWorkshop limits this to the first frame.
        if (!cTutorial.Instance.mbViewed[(int)cTutorial.eType.Crafting04] && mbFirstWorkshop)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Crafting01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Crafting02);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Crafting03);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Crafting04);

            mbFirstWorkshop = false;
        }
    }

    /// <summary>
    /// Creates one card per entry of each gear array, under that type's row, then lets
    /// UpdateGearCards set icons, levels and which rows are locked.
    /// </summary>
    private void CreateGearCards()
    {
        mCard = new List<cGearCard>();
        
        for (int i = 0; i < cGearManager.Instance.mHelm.Length; i++)
        {
            CreateGearCard(cGear.eType.helm,i,mCardParent[0]);
        }
        
        for (int i = 0; i < cGearManager.Instance.mRobes.Length; i++)
        {
            CreateGearCard(cGear.eType.robe,i,mCardParent[1]);
        }
        
        for (int i = 0; i < cGearManager.Instance.mStaff.Length; i++)
        {
            CreateGearCard(cGear.eType.staff,i,mCardParent[2]);
        }
        
        for (int i = 0; i < cGearManager.Instance.mOffhand.Length; i++)
        {
            CreateGearCard(cGear.eType.offhand,i,mCardParent[3]);
        }
        
        UpdateGearCards();
    }
    
    private void CreateGearCard(cGear.eType zType,int zIndex, Transform zParent)
    {
        GameObject newCard = (GameObject)Instantiate(mGearCardObj);
        cGearCard card = newCard.GetComponent<cGearCard>();
        // The card keeps its type and index, which UpdateGearCards later uses to look up the gear.
        // SetParent with false makes the card take the row's layout instead of keeping its world
        // position.
        card.Init(zType,zIndex);
        newCard.transform.SetParent(zParent,false);
        
        mCard.Add(card);       
    }
    
    /// <summary>
    /// Does nothing when the panel is closed. The craft button is hidden first, if shown, so its
    /// flag stays in step with the animator. The cards are then re-enabled and refreshed, because a
    /// craft may have changed levels or unlocked a row.
    /// </summary>
    public void CloseCraftPanel()
    {
        if (mbCraftPanel)
        {
            if (mbUpgradeButton)
            {
                mCraftPanelAnimator.SetTrigger(mCraftButtonDisappearHash);
                mbUpgradeButton = false;
            }
            
            mbCraftPanel = false;

            mCraftPanelAnimator.SetTrigger(mDisappearHash);
            EnableGearCards(true);
            cObvitixButton.Instance.mbBlocked = false;

            cAudio.Instance.PlayClip(cAudio.eSound.menuOut,false);

            UpdateGearCards();
        }
    }
    
    /// <summary>
    /// Each card's craftable icon follows CanCraft, its affordable icon is always hidden, and its
    /// level is redrawn. Then each row from robes onward is shown only once the type before it has
    /// been crafted, and its lock tip is hidden at the same time.
    /// </summary>
    private void UpdateGearCards()
    {
        for (int i = 0; i < mCard.Count; i++)
        {
            cGearCard card = mCard[i];
            cGear gear = cGearManager.Instance.GetGear(card.mType,card.mIndex);
            
            if (cGearManager.Instance.CanCraft(gear))
            {
                card.mCraftableIcon.gameObject.SetActive(true);
            }
            
            else
            {
                card.mCraftableIcon.gameObject.SetActive(false);
            }
            
            card.mAffordableIcon.gameObject.SetActive(false);
            
            int gearLevel = cGearManager.Instance.GetGearLevel(card.mType,card.mIndex);
            card.SetLevel(gearLevel);
        }

        if (cGearManager.Instance.HasCraftedType(cGear.eType.helm))
        {
            mCardParent[1].gameObject.SetActive(true);
            mLockTip[0].gameObject.SetActive(false);
        }

        else
        {
            mCardParent[1].gameObject.SetActive(false);
            mLockTip[0].gameObject.SetActive(true);
        }

        if (cGearManager.Instance.HasCraftedType(cGear.eType.robe))
        {
            mCardParent[2].gameObject.SetActive(true);
            mLockTip[1].gameObject.SetActive(false);
        }

        else
        {
            mCardParent[2].gameObject.SetActive(false);
            mLockTip[1].gameObject.SetActive(true);
        }

        if (cGearManager.Instance.HasCraftedType(cGear.eType.staff))
        {
            mCardParent[3].gameObject.SetActive(true);
            mLockTip[2].gameObject.SetActive(false);
        }

        else
        {
            mCardParent[3].gameObject.SetActive(false);
            mLockTip[2].gameObject.SetActive(true);
        }
    }
    
    private void EnableGearCards(bool zbEnable)
    {
        foreach (cGearCard card in mCard)
        {
            card.mButton.interactable = zbEnable;
        }
    }
    
    /// <summary>
    /// Ignored while either panel is open. Otherwise it opens the craft panel and disables every
    /// card so no other item can be picked until CloseCraftPanel.
    /// </summary>
    public void SelectGear(cGear.eType zType, int zIndex)
    {
        if (mbCraftPanel || mbAlchemyPanel)
        {
            return;
        }
        
        mbCraftPanel = true;
        mCraftPanelAnimator.SetTrigger(mAppearHash);
        EnableGearCards(false);

        mGear = cGearManager.Instance.GetGear(zType,zIndex);
        
        mIcon.sprite = cGearManager.Instance.GetGearIcon(zType,zIndex);
        
        // Must run before the checks below, because it sets mbCanUpgrade and mbStartedUpgrade for
        // the new gear.
        UpdateMaterials();
        
        int gearLevel = cGearManager.Instance.GetGearLevel(mGear.mType,mGear.mIndex);

        // Level 5 is the cap: the craft controls are hidden from level 5 on, which matches the
        // bound UpdateGearCost uses on mCraftCost.
        if (gearLevel < 5)
        {
            mCraftPanelObj.SetActive(true);
        }

        else
        {
            mCraftPanelObj.SetActive(false);
        }

        if (mbCanUpgrade)
        {   
            // An uncrafted item, at level 0, labels the button as craft; every other level labels
            // it as upgrade.
            if (gearLevel == 0)
            {
                cText.Instance.SetString(mUpgradeText,cText.Instance.Translate("playerCraft"));
            }
            
            else
            {
                cText.Instance.SetString(mUpgradeText,cText.Instance.Translate("playerUpgrade"));
            }
        }

        else if (mbStartedUpgrade)
        {
            mCraftPanelAnimator.SetTrigger(mCancelAppearHash);
        }

        cText.Instance.SetString(mGearNameText,cText.Instance.Translate(mGear.mName));
        
        UpdateGearCost();
        
        cText.Instance.SetString(mGearLevelText,gearLevel.ToString());

        CreateStatIcons();

        // The equip button exists only for crafted gear. It is disabled and shows "equipped" when
        // the player's gear index for this type already equals zIndex.
        if (cGearManager.Instance.GetGearLevel(zType,zIndex) > 0)
        {
            mEquipGearButton.gameObject.SetActive(true);

            if (cPlayer.Instance.mGearIndex[(int)zType] == zIndex)
            {
                mEquipGearButton.interactable = false;
                cText.Instance.SetString(mEquipText,cText.Instance.Translate("playerEquipped"));
            }
            
            else
            {
                mEquipGearButton.interactable = true;
                cText.Instance.SetString(mEquipText,cText.Instance.Translate("playerEquip"));
            }
        }
        
        else
        {
            mEquipGearButton.gameObject.SetActive(false);
        }
        
        cTutorial.Instance.AddTutorial(cTutorial.eType.Crafting05);
		cTutorial.Instance.AddTutorial(cTutorial.eType.Crafting06);
        cObvitixButton.Instance.Disappear(true);

        cAudio.Instance.PlayClip(cAudio.eSound.menuIn,false);
    }
    
    /// <summary>
    /// Rebuilds every slot from player inventory and from mEquipUpgradeState[mGear.mGlobalIndex,
    /// slot], then syncs the craft, cancel, equip and buy buttons. Slots beyond the gear's material
    /// count are hidden.
    /// </summary>
    private void UpdateMaterials()
    {
        mbCanUpgrade = true;
        mbStartedUpgrade = false;
        mMissingMats = 0;

        for (int i = 0; i < mUpgradeButton.Length; i++)
        {
            if (i < mGear.mMaterials.Length)
            {
                mUpgradeButton[i].gameObject.SetActive(true);
                
                cMaterial.eType materialType = mGear.mMaterials[i].mMaterial;
                
                mUpgradeIcon[i].sprite = cItemManager.Instance.mMaterialSprite[(int)materialType];
                cText.Instance.SetString(mMaterialText[i],cPlayer.Instance.mMaterials[(int)materialType].ToString());
                
                // The owned count turns red only when the player holds none of that material.
                if (cPlayer.Instance.mMaterials[(int)materialType] > 0)
                {
                    cText.Instance.SetTextColour(mMaterialText[i],cText.Instance.mDefaultTextColour);
                }
                
                else
                {
                    cText.Instance.SetTextColour(mMaterialText[i],Color.red);
                }
                
                // Requirement = per-material amount × the gear's upgrade material cost. Example:
                // amount 2 × cost 3 shows as "deposited/6".
                int materialCount = mGear.mMaterials[i].mAmount * cGearManager.Instance.GetGearUpgradeMaterialCost(mGear.mType,mGear.mIndex);

                cText.Instance.SetString(mMaterialReqText[i], cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] + "/" + (materialCount).ToString());
                
                // Units still in transit count as supplied, so a unit already on its way is not
                // charged for again. Example: requirement 6, deposited 2, in transit 1 gives 3
                // missing.
                int missingMats = (materialCount) - (cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] + mMaterialsInTransit[i]);
                mMissingMats += missingMats;
                
                // Readiness uses deposits alone, so the craft button appears only after every unit
                // in transit has landed.
                if (cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] >= (materialCount))
                {
                    cText.Instance.SetTextColour(mMaterialReqText[i],Color.green);
                }
                
                else
                {
                    cText.Instance.SetTextColour(mMaterialReqText[i],cText.Instance.mDefaultTextColour);
                    mbCanUpgrade = false;
                }

                if (cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] > 0)
                {
                    mbStartedUpgrade = true;
                }
            }
            
            else
            {
                mUpgradeButton[i].gameObject.SetActive(false);
            }
        }
        
        // Triggers fire only on flag changes. When the upgrade becomes possible, the cancel button
        // is withdrawn and the craft button is brought in.
        if (mbCanUpgrade)
        {
            if (mbCancel)
            {
                mbCancel = false;
                mCraftPanelAnimator.SetTrigger(mCancelDisappearHash);
            }

            if (!mbUpgradeButton)
            {
                mCraftPanelAnimator.SetTrigger(mCraftButtonAppearHash);
                mbUpgradeButton = true;
            }
        }
        
        else
        {
            if (mbUpgradeButton)
            {
                mCraftPanelAnimator.SetTrigger(mCraftButtonDisappearHash);
                mbUpgradeButton = false;
            }

            // Cancel is offered only when the upgrade is incomplete and something has already been
            // deposited.
            if (mbStartedUpgrade && !mbCancel)
            {
                mbCancel = true;
                mCraftPanelAnimator.SetTrigger(mCancelAppearHash);
            }
        }
        
        // An uncrafted item leaves the equip button disabled; a crafted one is disabled only while
        // it is worn.
        if (cGearManager.Instance.GetGearLevel(mGear.mType,mGear.mIndex) > 0)
        {
            if (cPlayer.Instance.IsGearWorn(mGear.mType,mGear.mIndex))
            {
                cText.Instance.SetString(mEquipText,cText.Instance.Translate("playerEquipped"));
                mEquipGearButton.interactable = false;
            }
            
            else
            {
                cText.Instance.SetString(mEquipText,cText.Instance.Translate("playerEquip"));
                mEquipGearButton.interactable = true;
            }
        }
        
        else
        {
            mEquipGearButton.interactable = false;
        }

        // The buy button shows the gem cost, one per missing unit, in red when the player has
        // fewer gems than that.
        if (mMissingMats > 0)
        {
            if (!mbBuyMats)
            {
                mbBuyMats = true;
                mCraftPanelAnimator.SetTrigger(mBuyMatsAppearHash);
            }
            
            cText.Instance.SetString(mBuyMatsCostText,mMissingMats.ToString());
            
            if (mMissingMats > cPlayer.Instance.mGems)
            {
                cText.Instance.SetTextColour(mBuyMatsCostText, Color.red);
            }
            
            else
            {
                cText.Instance.SetTextColour(mBuyMatsCostText, cText.Instance.mDefaultTextColour);
            }
        }
        
        else
        {
            if (mbBuyMats)
            {
                mbBuyMats = false;
                mCraftPanelAnimator.SetTrigger(mBuyMatsDisappearHash);
            }
        }
    }
    
    /// <summary>
    /// mCraftCost is indexed by the current level, so levels 0 to 4 each have a gold cost and level
    /// 5 shows an empty cost. The text turns red when the player's gold is below the cost.
    /// </summary>
    private void UpdateGearCost()
    {
        mGearLevel = cGearManager.Instance.GetGearLevel(mGear.mType,mGear.mIndex);

        if (mGearLevel < 5)
        {
            mGearGoldCost = cConstants.mCraftCost[mGearLevel];
            cText.Instance.SetString(mUpgradeGoldCostText,mGearGoldCost.ToString());

            if (mGearGoldCost <= cPlayer.Instance.mGold)
            {
                cText.Instance.SetTextColour(mUpgradeGoldCostText, cText.Instance.mDefaultTextColour);
            }
            
            else
            {
                cText.Instance.SetTextColour(mUpgradeGoldCostText, Color.red);
            }
        }
        
        else
        {
            cText.Instance.SetString(mUpgradeGoldCostText,string.Empty);
        }
    }
    
    /// <summary>
    /// Moves one unit of slot zIndex from in transit to the saved deposit, then redraws, which can
    /// make the craft button appear.
    /// </summary>
    public void AddMaterial(int zIndex)
    {
        // A unit that Cancel already refunded lands with nothing left in transit and adds nothing.
        if (mMaterialsInTransit[zIndex] <= 0)
            return;
        cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,zIndex] ++;
        mMaterialsInTransit[zIndex] --;
        UpdateMaterials();

        cAudio.Instance.PlayClip(cAudio.eSound.button,false);
    }
    
    /// <summary>
    /// Takes a unit from inventory at once, marks it in transit and spawns a cMaterialCraft under
    /// the slot's button. The deposit is credited later through AddMaterial.
    /// </summary>
    public void UseMaterial(int zIndex)
    {
        cMaterial.eType materialType = mGear.mMaterials[zIndex].mMaterial;

        int materialCount = mGear.mMaterials[zIndex].mAmount * cGearManager.Instance.GetGearUpgradeMaterialCost(mGear.mType,mGear.mIndex);

        // Deposit plus transit is capped at the requirement, so taps beyond it do nothing. An
        // empty inventory raises the buy-materials request instead.
        if (cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,zIndex] + mMaterialsInTransit[zIndex] < materialCount)
        {
            if (cPlayer.Instance.mMaterials[(int)materialType] > 0)
            {
                cPlayer.Instance.mMaterials[(int)materialType] --;
                mMaterialsInTransit[zIndex] ++;
            
                GameObject newMaterialDrag = (GameObject)Instantiate(mMaterialCraftObj);

                cMaterialCraft material = newMaterialDrag.GetComponent<cMaterialCraft>();
                material.Init(materialType,zIndex);

                newMaterialDrag.transform.SetParent(mUpgradeButton[zIndex].transform,false);
            
                UpdateMaterials();

                cAudio.Instance.PlayClip(cItemManager.Instance.mMaterialSound[(int)materialType],false);
            }

            else
            {
                cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyMaterials);
            }
        }
    }
    
    /// <summary>
    /// Checks gold first. With enough gold but incomplete materials, nothing happens; with too
    /// little gold, the buy-gold request is raised.
    /// </summary>
    public void UpgradeGear()
    {
        if (cPlayer.Instance.mGold >= mGearGoldCost)
        {
            if (mbCanUpgrade)
            {
                mCraftPanelAnimator.SetTrigger(mCraftHash);
            
                cPlayer.Instance.mGold -= mGearGoldCost;
                cPlayer.Instance.DressAvatar(mAvatar);
            
                // Set before Craft so the pending swap refers to the gear just crafted;
                // UpdateAvatar applies it later.
                mSwapGear = mGear;
                
                cGearManager.Instance.Craft(mGear.mType,mGear.mIndex);
                
                UpdateMaterials();
                UpdateGearCost();
                UpdateGearCards();

                // Read after Craft, so it is the new level that drives the labels, stat icons and
                // milestone checks below.
                int gearLevel = cGearManager.Instance.GetGearLevel(mGear.mType,mGear.mIndex);
                                
                cText.Instance.SetString(mGearLevelText,gearLevel.ToString());
                CreateStatIcons();
            
                cPlayer.Instance.SavePlayerData();

                cAudio.Instance.PlayClip(cAudio.eSound.create,false);

                mAvatarAnimator.SetTrigger(mAppearHash);

                // A new level of 1 is a first craft. Levels 3 and 5 change the gear's icon, and
                // level 5 also hides the craft controls, matching the cap in SelectGear.
                if (gearLevel == 1)
                {
                    cText.Instance.SetString(mAvatarText,cText.Instance.Translate("playerCrafted"));
                }

                else if (gearLevel == 3 || gearLevel == 5)
                {
                    cText.Instance.SetString(mAvatarText,cText.Instance.Translate("playerStyleUp"));

                    // Uses mCurrentCard, which this class does not assign, to refresh the card's
                    // icon together with the panel's.
                    mCurrentCard.mIcon.sprite = cGearManager.Instance.GetGearIcon(mGear.mType,mGear.mIndex);
                    mIcon.sprite = mCurrentCard.mIcon.sprite;

                    if (gearLevel == 5)
                    {
                        mCraftPanelObj.SetActive(false);
                    }
                }

                else
                {
                    cText.Instance.SetString(mAvatarText,cText.Instance.Translate("playerUpgraded"));
                }
            }
        }        
        
        else
        {
            cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGold);
        }
    }
    
    /// <summary>
    /// Does nothing when no swap is pending. Otherwise it applies the gear to the preview avatar,
    /// plays a fanfare on the icon-changing levels 3 and 5, makes the player wear it, and shows the
    /// equip button as equipped. Clearing mSwapGear stops a repeat call from wearing it again.
    /// </summary>
    public void UpdateAvatar()
    {
        if (mSwapGear != null)
        {
            mSwapGear.ApplyToAvatar(mAvatar);
            
            int gearLevel = cGearManager.Instance.GetGearLevel(mSwapGear.mType,mSwapGear.mIndex);

            if (gearLevel == 3 || gearLevel == 5)
            {
                cAudio.Instance.PlayClip(cAudio.eSound.fanfare,false);
            }

            else
            {
                cAudio.Instance.PlayClip(cAudio.eSound.create,false);
            }

            mEquipGearButton.gameObject.SetActive(true);

            cPlayer.Instance.WearGear(mSwapGear);
        
            mEquipGearButton.gameObject.SetActive(true);
            mEquipGearButton.interactable = false;
            cText.Instance.SetString(mEquipText,cText.Instance.Translate("playerEquipped"));
            cText.Instance.SetString(mAvatarText,cText.Instance.Translate("playerEquipped"));

            mSwapGear = null;
        }
    }
    
    /// <summary>
    /// Only queues the gear and starts the avatar animation; the gear is worn when UpdateAvatar
    /// runs.
    /// </summary>
    public void Equip()
    {
        mSwapGear = mGear;
        mAvatarAnimator.SetTrigger(mAppearHash);
    }

    private void OnGUI()
    {
    }
    
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children stay in place while the loop
    /// runs and indexing by i visits each one.
    /// </summary>
    private void ClearStatIcons()
    {
        for (int i = 0; i < mGearStatBase.childCount; i++)
        {
            Destroy(mGearStatBase.GetChild(i).gameObject);
        }
    }
    
    /// <summary>
    /// Rebuilds the stat row from the current level. The statModifier is level + 1, so at level 2
    /// each attack glyph shows +6, its opposite −3, and each defend glyph +3.
    /// </summary>
    private void CreateStatIcons()
    {
        ClearStatIcons();

        int statModifier = cGearManager.Instance.GetGearLevel(mGear.mType,mGear.mIndex) + 1;
        
        for (int i = 0; i < mGear.mAttack.Length; i++)
        {
            Sprite iconSprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)mGear.mAttack[i]);

            int glyphType = (int)mGear.mAttack[i];
            
            // Tip keys count glyph types from one with two digits, so glyph 0 reads "tipGlyph01".
            GameObject gearStatIconObj =  cGearManager.Instance.CreateGearStatIcon(iconSprite,"+" + (statModifier*2), mGearStatBase, cText.Instance.Translate("tipGlyph" + (glyphType + 1).ToString("D2")), true);
            // Only the first eight attack entries get an opposite-glyph penalty icon.
            if (i < 8)
            {
                cGlyph.eType oppositeGlyphType = cGlyphManager.Instance.GetOppositeType((cGlyph.eType)mGear.mAttack[i]);
                iconSprite = cGlyphManager.Instance.GetSprite(oppositeGlyphType);
                gearStatIconObj = cGearManager.Instance.CreateGearStatIcon(iconSprite,"-" + statModifier,mGearStatBase, cText.Instance.Translate("tipGlyph" + ((int)oppositeGlyphType + 1).ToString("D2")), false);
            }
        }
        
        for (int i = 0; i < mGear.mDefend.Length; i++)
        {
            Sprite iconSprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)mGear.mDefend[i]);

            int glyphType = (int)mGear.mDefend[i];

            GameObject gearStatIconObj =  cGearManager.Instance.CreateGearStatIcon(iconSprite,"+"+statModifier, mGearStatBase, cText.Instance.Translate("tipGlyph" + (glyphType + 1).ToString("D2")), true);
        }

        for (int i = 0; i < mGear.mResist.Length; i++)
        {
            Sprite iconSprite = cStatusEffectManager.Instance.mStatusEffectSprite[(int)mGear.mResist[i].mType];

            // Resist is statModifier × 100 × GearResist, truncated to an int. With a GearResist of
            // 0.05 at level 1, that is 2 × 5 = 10%. Status tip keys use the type number as is,
            // without adding one.
            GameObject gearStatIconObj =  cGearManager.Instance.CreateGearStatIcon(iconSprite,((int)(statModifier * 100.0f * cConstants.GearResist)).ToString() + "%", mGearStatBase, cText.Instance.Translate("tipStatus" + ((int)mGear.mResist[i].mType).ToString("D2")), true);
        }

        // Helm and robe use the defence header sprite 1, staff the attack sprite 0 and offhand the
        // status sprite 2. Every case then refreshes the element icons.
        switch (mGear.mType)
        {
            case cGear.eType.helm:
            {       
                mGearStatIcon.sprite = mGearStatSprite[1];
                mGearStatTapTip.mName = cText.Instance.Translate("tipDefence");
                
                DisplayElementIcons();
                break;
            }
            
            case cGear.eType.robe:
            {        
                mGearStatIcon.sprite = mGearStatSprite[1];
                mGearStatTapTip.mName = cText.Instance.Translate("tipDefence");
                
                DisplayElementIcons();
                break;
            }
            
            case cGear.eType.staff:
            {         
                mGearStatIcon.sprite = mGearStatSprite[0];
                mGearStatTapTip.mName = cText.Instance.Translate("tipAttack");

                DisplayElementIcons();
                break;
            }
            
            case cGear.eType.offhand:
            {          
                mGearStatIcon.sprite = mGearStatSprite[2];
                mGearStatTapTip.mName = cText.Instance.Translate("tipStatus");

                DisplayElementIcons();
                break;
            }
        }
    }
    
    /// <summary>
    /// Only helms show element icons, one per mPouch entry, so a helm's mPouch needs at least as
    /// many entries as mElementIcon. All other types hide them.
    /// </summary>
    private void DisplayElementIcons()
    {
        if (mGear.mType == cGear.eType.helm)
        {
            for (int i = 0; i < mElementIcon.Length; i++)
            {
                mElementIcon[i].gameObject.SetActive(true);
                mElementIcon[i].sprite = cGlyphManager.Instance.GetSprite(mGear.mPouch[i]);
            }
        }
        
        else
        {
            for (int i = 0; i < mElementIcon.Length; i++)
            {
                mElementIcon[i].gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Opening alchemy closes the craft panel if it is open, and SelectGear refuses while alchemy
    /// is open, so the two panels are never open together. Quantities and the transmute button are
    /// refreshed on every opening.
    /// </summary>
    public void AlchemyPanel()
    {
        if (!mbAlchemyPanel)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Alchemy01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Alchemy02);

            mAlchemyPanelAnimator.SetTrigger(mAppearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuIn,false);

            if (mbCraftPanel)
            {
                CloseCraftPanel();
            }

            mbAlchemyPanel = true;

            UpdateMaterialButtons();
            UpdateTransmuteButton();
        }
    }
    
    /// <summary>
    /// Does nothing when the panel is already closed.
    /// </summary>
    public void CloseAlchemyPanel()
    {
        if (mbAlchemyPanel)
        {
            mAlchemyPanelAnimator.SetTrigger(mDisappearHash);
            cAudio.Instance.PlayClip(cAudio.eSound.menuOut,false);
            mbAlchemyPanel = false;
        }
    }
    
    private void CreateMaterialButtons()
    {
        // One button per material type. The types are cast from the index, so the order follows
        // cMaterial.eType.
        mMaterialSelectButton = new cMaterialSelectButton[(int)cMaterial.eType.numMaterials];
        mMaterialTargetButton = new cMaterialSelectButton[(int)cMaterial.eType.numMaterials];
        
        for (int i = 0; i < mMaterialSelectButton.Length; i++)
        {
            mMaterialSelectButton[i] = CreateMaterialButton((cMaterial.eType)i,mMaterialSelectContent);
            mMaterialTargetButton[i] = CreateMaterialButton((cMaterial.eType)i,mMaterialTargetContent,true);
        }
        
        UpdateMaterialButtons();
    }
    
    /// <summary>
    /// Only the source list has its counts refreshed; the target list's quantity is shown through
    /// mTargetMaterialText instead.
    /// </summary>
    private void UpdateMaterialButtons()
    {
        for (int i = 0; i < mMaterialSelectButton.Length; i++)
        {
            mMaterialSelectButton[i].UpdateQuantity();
        }
    }
    
    /// <summary>
    /// zbTarget tells the new button which list it belongs to; Init receives it along with the
    /// material type.
    /// </summary>
    private cMaterialSelectButton CreateMaterialButton(cMaterial.eType zType, RectTransform zParent, bool zbTarget = false)
    {
        GameObject newButton = (GameObject)Instantiate(mMaterialSelectButtonObj);
        cMaterialSelectButton button = newButton.GetComponent<cMaterialSelectButton>();
        button.Init(zType,zbTarget);
        newButton.transform.SetParent(zParent,false);
        return button;
    }
    
    /// <summary>
    /// Works like a radio group within one list: only the button for zType is selected and the rest
    /// are cleared. Choosing a target also shows how many units of it the player owns.
    /// </summary>
    public void SelectMaterial(cMaterial.eType zType, bool zbTarget)
    {
        if (zbTarget)
        {
            for (int i = 0; i < mMaterialTargetButton.Length; i++)
            {
                if (i == (int)zType)
                {
                    mMaterialTargetButton[i].Select(true);
                    mSelectedTargetMaterial.enabled = true;
                    mSelectedTargetMaterial.sprite = cItemManager.Instance.mMaterialSprite[i];
                    mTargetMaterialIndex = i;
                    int quantity = cPlayer.Instance.mMaterials[i];
                    cText.Instance.SetString(mTargetMaterialText, quantity.ToString());

                    cAudio.Instance.PlayClip(cAudio.eSound.button,false);
                }
            
                else
                {
                    mMaterialTargetButton[i].Select(false);
                }
            }
        }
        
        else
        {
            for (int i = 0; i < mMaterialSelectButton.Length; i++)
            {
                if (i == (int)zType)
                {
                    mMaterialSelectButton[i].Select(true);
                    mSelectedMaterial.enabled = true;
                    mSelectedMaterial.sprite = cItemManager.Instance.mMaterialSprite[i];
                    mSelectedMaterialIndex = i;

                    cAudio.Instance.PlayClip(cAudio.eSound.button,false);
                }
            
                else
                {
                    mMaterialSelectButton[i].Select(false);
                }
            }
        }
        
        UpdateTransmuteButton();
    }
    
    /// <summary>
    /// The button's interactable state depends only on the selection. Gold only changes the cost
    /// colour, and Transmute itself raises the buy-gold request.
    /// </summary>
    private void UpdateTransmuteButton()
    {
        if (mTargetMaterialIndex == -1 || mSelectedMaterialIndex == -1 || (mTargetMaterialIndex == mSelectedMaterialIndex))
        {
            mTransmuteButton.interactable = false;
        }
        
        else
        {
            mTransmuteButton.interactable = true;
        }
        
        if (cPlayer.Instance.mGold >= cConstants.TransmuteCost)
        {
            cText.Instance.SetTextColour(mTransmuteCostText, cText.Instance.mDefaultTextColour);
        }
        
        else
        {
            cText.Instance.SetTextColour(mTransmuteCostText, Color.red);
        }
    }
    
    /// <summary>
    /// Spends TransmuteAmount of the source and TransmuteCost gold for one unit of the target. With
    /// an amount of 3, five source units become two and the target gains one.
    /// </summary>
    public void Transmute()
    {
        if (cPlayer.Instance.mGold >= cConstants.TransmuteCost)
        {
            if (cPlayer.Instance.mMaterials[mSelectedMaterialIndex] >= cConstants.TransmuteAmount)
            {
                cPlayer.Instance.mMaterials[mTargetMaterialIndex] ++;
                cPlayer.Instance.mMaterials[mSelectedMaterialIndex] -= cConstants.TransmuteAmount;
                cPlayer.Instance.mGold -= cConstants.TransmuteCost;

                cAudio.Instance.PlayClip(cAudio.eSound.button,false);
    
                GameObject newMaterialEffect = (GameObject)Instantiate(mMaterialTransmuteObj);

                cMaterialCraft material = newMaterialEffect.GetComponent<cMaterialCraft>();
                // Slot -1 marks the effect as not belonging to any craft slot.
                material.Init((cMaterial.eType)mSelectedMaterialIndex, -1);

                newMaterialEffect.transform.SetParent(mMaterialTransformEffectAnchor, false);
                
                // Gear cards are refreshed because their craftable icons depend on inventory. The
                // inventory is saved after the counts change.
                UpdateGearCards();
                UpdateMaterialButtons();
                UpdateTransmuteButton();
                cPlayer.Instance.SavePlayerInventory();
                
                cProgressManager.Instance.Alchemy();
                
                Analytics.CustomEvent("Transmute",new Dictionary<string,object>{{"Material",((cMaterial.eType)mTargetMaterialIndex).ToString()}});
            }
            
            else
            {
                cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyMaterials);
            }
        }
        
        else
        {
            cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGold);
        }
    }
    
    /// <summary>
    /// Assumes a target has been chosen, since an index of -1 would be out of range.
    /// </summary>
    public void UpdateTargetMaterialAmount()
    {
        cText.Instance.SetString(mTargetMaterialText, cPlayer.Instance.mMaterials[mTargetMaterialIndex].ToString());
    }
    
    /// <summary>
    /// Charges one gem per missing unit, fills every slot's deposit straight to its requirement,
    /// and leaves the player's inventory untouched.
    /// </summary>
    public void BuyMissingMaterials()
    {
        if (cPlayer.Instance.mGems >= mMissingMats)
        {
            cPlayer.Instance.mGems -= mMissingMats;
            cAudio.Instance.PlayClip(cAudio.eSound.gems,false);
            
            for (int i = 0; i < mGear.mMaterials.Length; i++)
            {
                cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] = mGear.mMaterials[i].mAmount * cGearManager.Instance.GetGearUpgradeMaterialCost(mGear.mType,mGear.mIndex);
            }
            
            UpdateMaterials();
            
            Analytics.CustomEvent("BuyMissingMaterials",new Dictionary<string,object>{{"Cost",mMissingMats}});
        }
        
        else
        {
            cMessageDisplay.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGems);
        }
    }
    
    /// <summary>
    /// Returns each slot's deposit and its units in transit to inventory, for example 2 deposited
    /// plus 1 in flight gives back 3. Only slots with a nonzero deposit are refunded and reset;
    /// their transit count is zeroed, so AddMaterial ignores units that land afterwards.
    /// </summary>
    public void Cancel()
    {
        for (int i = 0; i < mGear.mMaterials.Length; i++)
        {
            if (cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] > 0)
            {
                int quantity = cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i];
                quantity += mMaterialsInTransit[i];

                Debug.Log("Restoring " + quantity + " " + mGear.mMaterials[i].mMaterial);
                cPlayer.Instance.mMaterials[(int)mGear.mMaterials[i].mMaterial] += quantity;
                cPlayer.Instance.mEquipUpgradeState[mGear.mGlobalIndex,i] = 0;
                mMaterialsInTransit[i] = 0;
            }
        }
        
        // The cancel flag is cleared and its disappear trigger fired before UpdateMaterials, which
        // then sees no deposits and so does not offer cancel again.
        cAudio.Instance.PlayClip(cAudio.eSound.materialGet,false);

        mbCancel = false;

        mCraftPanelAnimator.SetTrigger(mCancelDisappearHash);
        UpdateMaterials();
    }
}
