/*
 * Keeps the crafted level of each gear item in four level arrays, one per slot, next to the gear
 * prefab arrays set in the inspector. Awake must run first: it sizes the level arrays and gives
 * each gear its slot index and a global index, which CanCraft and Craft use as the row into the
 * player's upgrade-state table. CanCraft checks gold and materials for the current level, Craft
 * raises the level through UpgradeGear and reports it, and the icon and material-cost lookups
 * follow the level. Levels are saved to and loaded from cloud prefs, and other helpers build stat
 * icons, play slot sounds and pick gear that defends or attacks against a given element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Analytics;

public class cGearManager : MonoBehaviour
{
    public static cGearManager Instance;
    public cGear[] mRobes;
    public cGear[] mHelm;
    public cGear[] mStaff;
    public cGear[] mOffhand;
    /// <summary>
    /// Each level array runs parallel to its gear array: level 0 means not crafted, and 5 is the
    /// highest level UpgradeGear allows.
    /// </summary>
    public int[] mRobeLevel;
    public int[] mHelmLevel;
    public int[] mStaffLevel;
    public int[] mOffhandLevel;
    /// <summary>
    /// Count of all gear over the four slots, worked out once in Awake; TotalGear works out the
    /// same sum on demand.
    /// </summary>
    public int mTotalGear;
    public GameObject mGearStatIconObj;
    // Use this for initialization
    void Awake()
    {
        Instance = this;
        // New arrays start at zero, so every item counts as uncrafted until LoadInventory reads
        // saved levels.
        mRobeLevel = new int[mRobes.Length];
        mHelmLevel = new int[mHelm.Length];
        mStaffLevel = new int[mStaff.Length];
        mOffhandLevel = new int[mOffhand.Length];
        mTotalGear = mRobes.Length + mHelm.Length + mStaff.Length + mOffhand.Length;
        // Global indices run through helms, then robes, staffs and offhands, so with three items
        // in each list robe 0 gets 3 and staff 0 gets 6. Changing this order or the arrays'
        // contents changes which row of the player's upgrade-state table each gear uses.
        int vGlobalIndex = 0;
        for (int i = 0; i < mHelm.Length; i++)
        {
            mHelm[i].mGlobalIndex = vGlobalIndex++;
            mHelm[i].mIndex = i;
        }
        for (int i = 0; i < mRobes.Length; i++)
        {
            mRobes[i].mGlobalIndex = vGlobalIndex++;
            mRobes[i].mIndex = i;
        }
        for (int i = 0; i < mStaff.Length; i++)
        {
            mStaff[i].mGlobalIndex = vGlobalIndex++;
            mStaff[i].mIndex = i;
        }
        for (int i = 0; i < mOffhand.Length; i++)
        {
            mOffhand[i].mGlobalIndex = vGlobalIndex++;
            mOffhand[i].mIndex = i;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public cGear[] GetGear(cGear.eType zType)
    {
        // Stays null for any type without a case, and callers such as RecommendGearDefence then
        // get null back.
        cGear[] vGearType = null;
        switch (zType)
        {
            case cGear.eType.helm:
                vGearType = mHelm;
                break;
            case cGear.eType.offhand:
                vGearType = mOffhand;
                break;
            case cGear.eType.robe:
                vGearType = mRobes;
                break;
            case cGear.eType.staff:
                vGearType = mStaff;
                break;
        }
        return vGearType;
    }
    public cGear GetGear(cGear.eType zType, int zIndex)
    {
        cGear[] vGearType = null;
        int vLevel = 0;
        switch (zType)
        {
            case cGear.eType.helm:
                vGearType = mHelm;
                vLevel = mHelmLevel[zIndex];
                break;
            case cGear.eType.offhand:
                vGearType = mOffhand;
                vLevel = mOffhandLevel[zIndex];
                break;
            case cGear.eType.robe:
                vGearType = mRobes;
                vLevel = mRobeLevel[zIndex];
                break;
            case cGear.eType.staff:
                vGearType = mStaff;
                vLevel = mStaffLevel[zIndex];
                break;
        }
        // Returns the gear prefab entry; the level read in the switch is not used for the result.
        return vGearType[zIndex];
    }
    public bool IsCrafted(cGear.eType zType, int zIndex)
    {
        bool vbCrafted = false;
        switch (zType)
        {
            case cGear.eType.helm:
                if (mHelmLevel[zIndex] > 0)
                    vbCrafted = true;
                break;
            case cGear.eType.offhand:
                if (mOffhandLevel[zIndex] > 0)
                    vbCrafted = true;
                break;
            case cGear.eType.robe:
                if (mRobeLevel[zIndex] > 0)
                    vbCrafted = true;
                break;
            case cGear.eType.staff:
                if (mStaffLevel[zIndex] > 0)
                    vbCrafted = true;
                break;
        }
        return vbCrafted;
    }
    public int GetGearLevel(cGear.eType zType, int zIndex)
    {
        // Any type not handled here counts as level 0.
        if (zType == cGear.eType.helm)
            return mHelmLevel[zIndex];
        else if (zType == cGear.eType.offhand)
            return mOffhandLevel[zIndex];
        else if (zType == cGear.eType.robe)
            return mRobeLevel[zIndex];
        else if (zType == cGear.eType.staff)
            return mStaffLevel[zIndex];
        return 0;
    }
    public Sprite GetGearIcon(cGear.eType zType, int zIndex)
    {
        cGear vGear = GetGear(zType, zIndex);
        int vLevel = GetGearLevel(zType, zIndex);
        // Levels 0 to 2 use icon 0, 3 and 4 use icon 1, and 5 uses icon 2; Craft shows its
        // style-up message at levels 3 and 5 to match these switches.
        if (vLevel < 3)
            return vGear.mIcon[0];
        else if (vLevel < 5)
            return vGear.mIcon[1];
        else
            return vGear.mIcon[2];
    }
    /// <summary>
    /// Hands back the live level array itself, so writing to it changes this manager's state; any
    /// type other than helm, offhand or robe gets the staff levels.
    /// </summary>
    public int[] GetGearType(cGear.eType zType)
    {
        if (zType == cGear.eType.helm)
            return mHelmLevel;
        else if (zType == cGear.eType.offhand)
            return mOffhandLevel;
        else if (zType == cGear.eType.robe)
            return mRobeLevel;
        else
            return mStaffLevel;
    }
    public bool CanCraft(cGear zGear)
    {
        int vLevel = 0;
        switch (zGear.mType)
        {
            case cGear.eType.helm:
                vLevel = mHelmLevel[zGear.mIndex];
                break;
            case cGear.eType.offhand:
                vLevel = mOffhandLevel[zGear.mIndex];
                break;
            case cGear.eType.robe:
                vLevel = mRobeLevel[zGear.mIndex];
                break;
            case cGear.eType.staff:
                vLevel = mStaffLevel[zGear.mIndex];
                break;
        }
        // At level 5 the gear is maxed out and cannot be crafted further.
        if (vLevel < 5)
        {
            // mCraftCost is indexed by current level, so it needs an entry for each of levels 0 to
            // 4.
            if (cPlayer.Instance.mGold < cConstants.mCraftCost[vLevel])
                return false;
            else
            {
                // For each material slot i the player's stock must cover the upgrade cost minus
                // what is already stored in the upgrade state for that slot. At level 2 the cost
                // is 5, so with 3 already stored the player needs 2 in stock. This method only
                // checks and changes nothing.
                for (int i = 0; i < zGear.mMaterials.Length; i++)
                {
                    if (cPlayer.Instance.mMaterials[(int)zGear.mMaterials[i].mMaterial] < GetGearUpgradeMaterialCost(zGear.mType, zGear.mIndex) - cPlayer.Instance.mEquipUpgradeState[zGear.mGlobalIndex, i])
                        return false;
                }
                return true;
            }
        }
        return false;
    }
    public void Craft(cGear.eType zType, int zIndex)
    {
        int vLevel = 0;
        cGear vGear = GetGear(zType, zIndex);
        switch (zType)
        {
            case cGear.eType.helm:
                vLevel = UpgradeGear(mHelmLevel, zIndex);
                break;
            case cGear.eType.offhand:
                vLevel = UpgradeGear(mOffhandLevel, zIndex);
                break;
            case cGear.eType.robe:
                vLevel = UpgradeGear(mRobeLevel, zIndex);
                break;
            case cGear.eType.staff:
                vLevel = UpgradeGear(mStaffLevel, zIndex);
                break;
        }
        // All three upgrade-state slots of this gear are cleared to zero after the upgrade
        // attempt.
        for (int i = 0; i < 3; i++)
            cPlayer.Instance.mEquipUpgradeState[vGear.mGlobalIndex, i] = 0;
        // Level 1 means first crafted, and -1 means the gear was already at maximum, so no message
        // is shown.
        if (vLevel == 1)
            cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate(vGear.mName) + ": " + cText.Instance.Translate("playerCrafted"));
        else if (vLevel != -1)
        {
            cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate(vGear.mName) + ": " + cText.Instance.Translate("playerUpgraded"));
            if (vLevel == 3 || vLevel == 5)
                cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("playerStyleUp"));
        }
        // The analytics event is sent on every call, including when the level came back -1.
        Analytics.CustomEvent("UpgradeGear", new Dictionary<string, object> { { "Level", vLevel },{ "Gear", vGear.mName }});
    }
    /// <summary>
    /// Raises the level in place in the given array, reports the new level to the progress manager
    /// and returns it; returns -1 without changes when the level is already 5.
    /// </summary>
    int UpgradeGear(int[] zGear, int zIndex)
    {
        if (zGear[zIndex] < 5)
        {
            zGear[zIndex]++;
            cProgressManager.Instance.Craft(zGear[zIndex]);
            return zGear[zIndex];
        }
        else
            return -1;
    }
    public void SaveInventory()
    {
        // Keys add a two-digit index, so helm 3 is saved as "gearHelmLevel03"; LoadInventory must
        // read the same keys.
        for (int i = 0; i < mHelmLevel.Length; i++)
            CloudPrefs.SetInt("gearHelmLevel" + i.ToString("D2"), mHelmLevel[i], false);
        for (int i = 0; i < mRobeLevel.Length; i++)
            CloudPrefs.SetInt("gearRobeLevel" + i.ToString("D2"), mRobeLevel[i], false);
        for (int i = 0; i < mStaffLevel.Length; i++)
            CloudPrefs.SetInt("gearStaffLevel" + i.ToString("D2"), mStaffLevel[i], false);
        for (int i = 0; i < mOffhandLevel.Length; i++)
            CloudPrefs.SetInt("gearOffhandLevel" + i.ToString("D2"), mOffhandLevel[i], false);
    }
    public void LoadInventory()
    {
        // Reads as many entries as the arrays Awake sized, so it must run after Awake and with the
        // same gear counts used when saving.
        for (int i = 0; i < mHelmLevel.Length; i++)
            mHelmLevel[i] = CloudPrefs.GetInt("gearHelmLevel" + i.ToString("D2"));
        for (int i = 0; i < mRobeLevel.Length; i++)
            mRobeLevel[i] = CloudPrefs.GetInt("gearRobeLevel" + i.ToString("D2"));
        for (int i = 0; i < mStaffLevel.Length; i++)
            mStaffLevel[i] = CloudPrefs.GetInt("gearStaffLevel" + i.ToString("D2"));
        for (int i = 0; i < mOffhandLevel.Length; i++)
            mOffhandLevel[i] = CloudPrefs.GetInt("gearOffhandLevel" + i.ToString("D2"));
    }
    public GameObject CreateGearStatIcon(Sprite zSprite, string zText, Transform zParent, string zTipName, bool zbPositive = true)
    {
        GameObject vObj = (GameObject)Instantiate(mGearStatIconObj);
        // Passing false keeps the prefab's local layout values under the new parent instead of its
        // world position.
        vObj.transform.SetParent(zParent, false);
        Image vImage = vObj.GetComponent<Image>();
        vImage.sprite = zSprite;
        TextMeshProUGUI vText = vObj.GetComponentInChildren<TextMeshProUGUI>();
        cText.Instance.SetString(vText, zText);
        // Green marks a positive stat and red a negative one.
        if (zbPositive)
            cText.Instance.SetTextColour(vText, Color.green);
        else
            cText.Instance.SetTextColour(vText, Color.red);
        // The tap tip reuses the stat's sprite and shows zTipName when tapped.
        cTapTip vTapTip = vObj.GetComponent<cTapTip>();
        vTapTip.mIcon = zSprite;
        vTapTip.mName = zTipName;
        return vObj;
    }
    public void PlayGearSound(cGear.eType zType)
    {
        switch (zType)
        {
            case cGear.eType.helm:
                cAudio.Instance.PlayClip(cAudio.eSound.equipHelm);
                break;
            case cGear.eType.robe:
                cAudio.Instance.PlayClip(cAudio.eSound.equipRobes);
                break;
            case cGear.eType.staff:
                cAudio.Instance.PlayClip(cAudio.eSound.equipStaff);
                break;
            case cGear.eType.offhand:
                cAudio.Instance.PlayClip(cAudio.eSound.equipTrinket);
                break;
        }
    }
    /// <summary>
    /// Walks indices by the helm list's length and checks the same index in all four level arrays;
    /// returns true only if every one of them is above zero.
    /// </summary>
    public bool HasEverything()
    {
        for (int i = 0; i < mHelmLevel.Length; i++)
        {
            if (mHelmLevel[i] == 0
                || mRobeLevel[i] == 0
                || mStaffLevel[i] == 0
                || mOffhandLevel[i] == 0)
                return false;
        }
        return true;
    }
    public int TotalGear()
    {
        return mHelm.Length + mRobes.Length + mStaff.Length + mOffhand.Length;
    }
    /// <summary>
    /// Returns the first gear of the slot, in array order, whose defend list holds the element, or
    /// null if none does or the slot has no gear array.
    /// </summary>
    public cGear RecommendGearDefence(cGear.eType zType, cDamage.eType zElement)
    {
        cGear[] vGear = GetGear(zType);
        foreach (cGear v in vGear)
        {
            foreach (cDamage.eType e in v.mDefend)
            {
                if (e == zElement)
                    return v;
            }
        }
        return null;
    }
    /// <summary>
    /// Looks only at offhand gear and matches on status-effect resistances rather than damage
    /// elements.
    /// </summary>
    public cGear RecommenGearDefence(cStatusEffect.eType zStatusEffect)
    {
        foreach (cGear v in mOffhand)
        {
            foreach (cStatusEffect e in v.mResist)
            {
                if (e.mType == zStatusEffect)
                    return v;
            }
        }
        return null;
    }
    /// <summary>
    /// Looks only at staffs and returns the first whose attack list holds the element.
    /// </summary>
    public cGear RecommendGearOffence(cDamage.eType zElement)
    {
        foreach (cGear v in mStaff)
        {
            foreach (cDamage.eType e in v.mAttack)
            {
                if (e == zElement)
                    return v;
            }
        }
        return null;

    }
    public int GetGearUpgradeMaterialCost(cGear.eType zType, int zIndex)
    {
        int vGearLevel = GetGearLevel(zType, zIndex);
        // Levels 0 and 1 cost 1 and 2, levels 2 and 3 cost 5 and 7, level 4 costs 17; CanCraft
        // never asks at level 5.
        if (vGearLevel < 2)
            return vGearLevel + 1;
        else if (vGearLevel < 4)
            return vGearLevel * 2 + 1;
        else
            return vGearLevel * 4 + 1;
    }
    public int GetNumGearItems()
    {
        int vItems = 0;
        // Counts every crafted item, reading all four level arrays at each index up to the helm
        // list's length.
        for (int i = 0; i < mHelmLevel.Length; i++)
        {
            if (mHelmLevel[i] > 0)
                vItems++;
            if (mRobeLevel[i] > 0)
                vItems++;
            if (mOffhandLevel[i] > 0)
                vItems++;
            if (mStaffLevel[i] > 0)
                vItems++;
        }
        return vItems;
    }
    public bool HasCraftedType(cGear.eType zType)
    {
        // Offhand has no branch, so the empty array is kept, the total stays 0 and the result is
        // false.
        int[] vGear = new int[0];
        if (zType == cGear.eType.helm)
            vGear = mHelmLevel;
        else if (zType == cGear.eType.robe)
            vGear = mRobeLevel;
        else if (zType == cGear.eType.staff)
            vGear = mStaffLevel;
        int vTotalLevel = 0;
        for (int i = 0; i < vGear.Length; i++)
            vTotalLevel += vGear[i];
        // Sums levels over the whole slot, so a single item at level 1 gives false while one at
        // level 2, or two items at level 1, gives true.
        if (vTotalLevel > 1)
            return true;
        return false;
    }

}
