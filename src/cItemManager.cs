/*
 * Holds the item, material and currency data and turns items into attacks or awards materials.
 * UseItem clones an item's attack prefab, wires the player's character as attacker, picks a
 * defender and posts the attack message. GetRandomItem and DropMaterials both make a weighted
 * draw: a random number up to the sum of the weights is reduced by each entry's weight until it
 * falls below one. Material arrays such as mMaterialRarity, mMaterialSprite and mMaterialSound are
 * indexed by the material enum value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class cItemManager : MonoBehaviour {
    public static cItemManager Instance;
    public cItem[] mItem;
    public Sprite[] mMaterialSprite;
    /// <summary>
    /// Relative drop weights, one per material, used by the weighted draw in DropMaterials.
    /// </summary>
    public float[] mMaterialRarity;
    public cAudio.eSound[] mMaterialSound;
    public GameObject mMaterialDropObj;
    public cItem[] mPremiumItem;
    public Sprite[] mCurrencySprite;
    public cItem mManaPotion;
    public List<cMaterial.eType> mRandomMaterialList;
    public Sprite[] mPackIcon;
	// Use this for initialization
	void Awake () {
        Instance = this;
    }
	
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

    }
    public void UseItem(int zItemIndex)
    {
        // This overload always makes the player's character both attacker and defender, and does
        // not end the turn or record progress.
        GameObject vObj = (GameObject)Instantiate(mItem[zItemIndex].mAttackObj);
        cAttack vAttack = vObj.GetComponent<cAttack>();
        vAttack.AddDefender(cPlayer.Instance.mDude);
        vAttack.SetAttacker(cPlayer.Instance.mDude);
        cMessageManager.Instance.Attack(cText.Instance.Translate(vAttack.mName));
    }
    public void UseItem(cItem.eType zType)
    {
        for(int i = 0; i < mItem.Length; i++)
        {
            // Only the first item of the given type is used; if none matches, nothing happens.
            if (mItem[i].mType == zType)
            {
                GameObject vObj = (GameObject)Instantiate(mItem[i].mAttackObj);
                cAttack vAttack = vObj.GetComponent<cAttack>();
                // Self-targeting items hit the player's character, and all others hit the monster
                // the game has currently targeted.
                if (vAttack.mbTargetSelf)
                    vAttack.AddDefender(cPlayer.Instance.mDude);
                else
                    vAttack.AddDefender(cGame.Instance.mTargetMonster);
                vAttack.SetAttacker(cPlayer.Instance.mDude);
                cMessageManager.Instance.Attack(cText.Instance.Translate(vAttack.mName));
                // Items flagged to end the turn move the game straight to the player-attack phase.
                if(mItem[i].mbEndTurn)
                   cGame.Instance.SetPhase(cGame.ePhase.playerAttack);
                cProgressManager.Instance.UseItem();
                Analytics.CustomEvent("UseItem", new Dictionary<string, object>
            {
                { "UseItem", zType.ToString() }
            });
                return;
            }

        }
    }
    public cItem GetRandomItem(bool zbRarity = false)
    {
        // With weights on, rarity values 1 and 3 give a total of 4; a roll of 2.5 is not below 1,
        // drops to 1.5, is below 3 and picks the second item.
        if (zbRarity)
        {
            List<cItem> vItemList = new List<cItem>();
            float vMaxRarity = 0;
            foreach (cItem v in mItem)
            {
                vItemList.Add(v);
                vMaxRarity += v.mRarity;
            }
            float vRand = Random.Range(0.0f, vMaxRarity);
            for (int j = 0; j < vItemList.Count; j++)
            {
                if (vRand < vItemList[j].mRarity)
                {
                    return vItemList[j];
                }
                vRand -= vItemList[j].mRarity;
            }
        }
        else
            return mItem[Random.Range(0, mItem.Length)];
        // Reached only when the weighted loop picks nothing, as with an empty item list.
        return null;
        
    }
    public void DropMaterials(cDude zDude)
    {
        List<cMaterial.eType> vMonsterMaterialList = new List<cMaterial.eType>();
        float vMaxRarity = 0;
        // A monster drops from its own material list; one with no list drops from every material
        // only on a daily quest and otherwise leaves the list empty, so nothing drops.
        if (zDude != null)
        {
            if (zDude.mMaterials.Length > 0)
            {
                foreach (cMaterial.eType v in zDude.mMaterials)
                {
                    vMonsterMaterialList.Add(v);
                    vMaxRarity += mMaterialRarity[(int)v];
                }
            }
            else if (cQuestManager.Instance.mQuest.mbDaily)
            {
                for (int i = 0; i < (int)cMaterial.eType.numMaterials; i++)
                {
                    vMonsterMaterialList.Add((cMaterial.eType)i);
                    vMaxRarity += mMaterialRarity[i];
                }
            }
        }
        else
        {
            // With no monster, every material is a candidate and the award goes straight into the
            // player's stock.
            for (int i = 0; i < (int)cMaterial.eType.numMaterials; i++)
            {
                vMonsterMaterialList.Add((cMaterial.eType)i);
                vMaxRarity += mMaterialRarity[i];
            }
        }
        // Weighted draw over the candidates' rarities; break stops after exactly one material is
        // awarded.
        float vRand = Random.Range(0.0f, vMaxRarity);
        for (int j = 0; j < vMonsterMaterialList.Count; j++)
        {
            if (vRand < mMaterialRarity[(int)vMonsterMaterialList[j]])
            {
                if (zDude != null)
                {
                    // A monster drop flies from the monster's body to the player's body and is
                    // added to the quest materials rather than the main stock.
                    GameObject vObj = (GameObject)Instantiate(mMaterialDropObj, zDude.GetLocation(cFrame.eLocation.body).transform.position, Quaternion.identity);
                    SpriteRenderer vSprite = vObj.GetComponentInChildren<SpriteRenderer>();
                    vSprite.sprite = mMaterialSprite[(int)vMonsterMaterialList[j]];
                    cEffect vEffect = vObj.GetComponent<cEffect>();
                    vEffect.SetTarget(cPlayer.Instance.mDude.GetLocation(cFrame.eLocation.body),null);
                    cPlayer.Instance.mQuestMaterials.Add(vMonsterMaterialList[j]);
                    cAudio.Instance.PlayClip(cAudio.eSound.materialGet);
                }
                else
                    cPlayer.Instance.mMaterials[(int)vMonsterMaterialList[j]]++;

                // Text keys count from one with two digits, so material type 0 uses "material01".
                string vMaterial = "material" + ((int)vMonsterMaterialList[j] + 1).ToString("D2");
                cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate(vMaterial) + " " + cText.Instance.Translate("uiGet"), mMaterialSprite[(int)vMonsterMaterialList[j]]);
                break;
            }
            vRand -= mMaterialRarity[(int)vMonsterMaterialList[j]];
        }
    }
    
    public cMaterial.eType GetRandomMaterial()
    {
        // Picks uniformly, ignoring rarity; the integer Random.Range never returns numMaterials
        // itself.
        return (cMaterial.eType)Random.Range(0, (int)cMaterial.eType.numMaterials);
    }
}
