/*
 * Catalogues monsters and spawns them into battle through a singleton. ProcessMonsters loads the
 * MonsterList asset once, sorts it by index and tallies how many monsters can appear per
 * environment and level. GetRandomMonster makes a rarity-weighted pick that halves repeats and
 * reserves unique monsters, and StartGame clears that memory for a new game. Spawned monsters go
 * onto free ground from cBoard and into mMonsterList. That list drives targeting, the readiness
 * check and the turn order built by StartMonsterInput and walked by NextMonster.
 */
using UnityEngine;
using System.Collections.Generic;

// This triggers spawning of monsters, must be directed by a controller

public class cMonsterManual : MonoBehaviour
{
    public static cMonsterManual Instance;
    
    /// <summary>
    /// Values are matched against cDudeInfo.mMonsterType to find prefabs; numMonsterTypes sits
    /// after the last type as a count.
    /// </summary>
    public enum eMonsterType
    {
        chimera,
        goblin,
        goblinWarrior,
        goblinGentleman,
        goblinShaman,
        goblinBeard,
        goblinDoctor,
        goblinHunter,
        goblinThief,
        goblinWitch,
        banditFencer,
        banditHeavy,
        banditArcher,
        banditRuffian,
        banditSatish,
        wolfCub,
        wolf,
        direWolf,
        werewolf,
        mermaid,
        siren,
        deepSeaMermaid,
        merman,
        angel,

        dryad,
        xana,
        vulcanalia,

        griffin,
        hippogriff,
        noctuagriff,
        snowynoctuagriff,
        corvusgriff,
        pyrogriff,
        unicorn,
        nemeanLion,
        sphinx,
        baricos,
        manticore,
        spinicore,
        twonicorn,
        nightmare,
        hippocampus,
        pegasus,
        hellhound,
        cerberus,
        orthus,
        raijin,
        enfield,
        kitsune,
        rat,
        flyingRat,
        giantRat,
        plagueRat,
        basilisk,
        basilord,
        bathylisk,
        skeleton,
        skeletonWarrior,
        skeletonKnight,
        skeletonMage,
        skeletonCleric,
        skeletonGiant,
        lich,
        stoneGolem,
        lavaGolem,
        moonGolem,
        woodGolem,
        iceGolem,

        wight,
        wightMother,
        frozenUndead,
        frozenKing,
        lavaSlime,
        ghostSlime,
        darkSlime,
        glowSlime,

        singelet,
        wisp,
        inkling,
        sparkle,

        centaurArcher,
        centaurLancer,
        centaurWarrior,
        centaurWarlock,
        centaurForestWitch,
        centaurForestMage,
        centaurUndead,
        goblinTusker,
        goblinTuskerRider,
        nagaSpellCaster,
        nagaWarrior,
        nagaLancer,
        nagaQueen,
        piranha,
        diamondPiranha,
        lavaPiranha,
        imp,
        succubus,
        incubus,
        baythassar,
        satyr,
        sebyr,
        shincubus,
        chouchinobake,
        feralMan,

        bomb,
        necromancer,
        egoDaemon,
        cockatrice,
        boundBonesSoldier,
        boundBonesWitch,
        banshee,
        bansheeQueen,
        zombieWalker,
        zombieFloater,
        zombieBiter,
        zombieRoamer,
        reaper,

        numMonsterTypes
    }

    /// <summary>
    /// numEnvironments sizes the per-environment arrays, and GetRandomMonster treats test as
    /// matching any environment.
    /// </summary>
    public enum eMonsterEnvironment
    {
        woods,
        hills,
        mountains,
        desert,
        plains,
        caves,
        castle,
        dungeon,
        shallow,
        deep,
        crypt,
        swamp,
        arctic,
        test,
        numEnvironments
    }

    /// <summary>
    /// Monsters currently on the board. RemoveMonster takes them out, and StartGame replaces the
    /// list.
    /// </summary>
    public List<cDude> mMonsterList;
    /// <summary>
    /// Catalogue filled by ProcessMonsters, ordered by mIndex.
    /// </summary>
    public List<cDudeInfo> mAllMonsters;
    /// <summary>
    /// Types already reserved this game, which GetRandomMonster skips. StartGame gives it a fresh
    /// list.
    /// </summary>
    public List<eMonsterType> mUniqueMonsters;

    /// <summary>
    /// Position in mMonsterSequence, set to -1 before the first NextMonster call.
    /// </summary>
    int mMonsterIndex;
    cDude mCurrentMonster;
    /// <summary>
    /// Turn-order copy of mMonsterList, so a monster removed from the board mid-turn stays in it.
    /// </summary>
    List<cDude> mMonsterSequence;
    int[] mMonsterObjIndex;

    public string[] mEnvironmentString;
    public string[] mEnvironmentInfoString;
    public Sprite[] mEnvironmentBanner;
    public Sprite[] mEnvironmentButton;
    public Sprite[] mEnvironmentSprite;
    public Sprite[] mEnvironmentButtonPressed;
    public Sprite[] mFiligreeTop;
    public Sprite[] mFiligreeBottom; 
    public Color[] mEnvironmentColour;
    public GameObject mPlayerHealthBarObj;
    public GameObject mMonsterHealthBarObj;
    public GameObject[] mSpawnObj;

    /// <summary>
    /// Monster count per environment and level, with the row as the environment and the column as
    /// level minus one. It stays null until ProcessMonsters runs, which uses that null as its
    /// run-once check.
    /// </summary>
    public int[,] mMonsterFrequency;
    /// <summary>
    /// Prefabs picked by GetRandomMonster this game. Outside endless, a prefab in here counts at
    /// half weight.
    /// </summary>
    List<cDude> mSpawnedList;

    int mLoadIndex;

    public cAttack mDefaultAttack;

    void Awake()
    {
        Instance = this;
        mMonsterList = new List<cDude>();
        mMonsterSequence = new List<cDude>();
        mAllMonsters = new List<cDudeInfo>();
        mSpawnedList = new List<cDude>();
    }

    /// <summary>
    /// Takes a free ground tile from cBoard, registers the new monster and names it by type plus
    /// zIndex, so goblin with 3 becomes goblin3. With no free ground, it only logs a warning and
    /// adds nothing.
    /// </summary>
    public void SpawnMonster(eMonsterType zType, int zIndex, int zLevel, bool zbReinforcement = false, bool zbBoss = false, bool zbSpawnOnDeath = false)
    {
        cGround lGround = cBoard.Instance.GetGround(false);
        if (lGround != null)
        {
            GameObject lObj = GetMonsterByType(zType).gameObject;
            GameObject lGameObj = (GameObject)Instantiate(lObj, lGround.transform.position, Quaternion.identity);
            cDude lDude = lGameObj.GetComponent<cDude>();
            lDude.SetGround(lGround);
            mMonsterList.Add(lDude);
            lDude.name = lDude.mMonsterType.ToString() + zIndex;
            lDude.Init(zLevel, zbReinforcement, zbBoss, zbSpawnOnDeath);
            // A boss spawn starts the boss intro once Init has run.
            if (zbBoss)
            {
                cGame.Instance.BossFightIntro();
            }
        }
        else
        {
            Debug.LogWarning("*** No spare ground for monster");
        }
    }

    /// <summary>
    /// Returns a bare instance at the origin that is not placed on ground or added to mMonsterList.
    /// </summary>
    public cDude SpawnMonster(eMonsterType zType)
    {
        GameObject lObj = GetMonsterByType(zType).gameObject;
        GameObject lGameObj = (GameObject)Instantiate(lObj, Vector3.zero, Quaternion.identity);
        return lGameObj.GetComponent<cDude>();
    }

    public void KillAllMonsters()
    {
        foreach (cDude lDude in mMonsterList)
        {
            lDude.Damage(new cDamage(cDamage.eType.pure, 9999));
        }
    }

    /// <summary>
    /// Returns the first catalogue entry of the type, or null when none matches. SpawnMonster
    /// dereferences the result, so the type must be catalogued.
    /// </summary>
    public cDude GetMonsterByType(eMonsterType zType)
    {
        foreach (cDudeInfo lInfo in mAllMonsters)
        {
            if (lInfo.mMonsterType == zType)
            {
                return lInfo.LoadMonster();
            }
        }
        return null;
    }

    /// <summary>
    /// Indexes the mIndex-sorted catalogue, so position follows mIndex order rather than asset
    /// order.
    /// </summary>
    public cDudeInfo GetMonsterInOrder(int zIndex)
    {
        return mAllMonsters[zIndex];
    }

    /// <summary>
    /// True only when every monster on the board is idle, so an empty board counts as ready.
    /// </summary>
    public bool AllMonstersReady()
    {
        for(int i = 0; i < mMonsterList.Count; i++)
        {
            if(mMonsterList[i].mState != cDude.eState.idle)
            {
                return false;
            }
        }
        return true;
    }

    public void StartMonsterInput()
    {
        Debug.Log("Starting monster input");
        GenerateMonsterSequence();
    }

    /// <summary>
    /// Copies the board into the turn order and marks each monster waiting. mMonsterIndex starts at
    /// -1 so that the first NextMonster returns element 0.
    /// </summary>
    void GenerateMonsterSequence()
    {
        mMonsterIndex = -1;
        mMonsterSequence.Clear();
        foreach (cDude lDude in mMonsterList)
        {
            mMonsterSequence.Add(lDude);
            lDude.SetState(cDude.eState.waiting);
        }
        if (mMonsterSequence.Count > 0)
        {
            mCurrentMonster = mMonsterSequence[0];
        }
    }

    /// <summary>
    /// Returns null once past the end; with two monsters, that is the third call.
    /// </summary>
    public cDude NextMonster()
    {
        mMonsterIndex++;
        if (mMonsterSequence.Count <= mMonsterIndex)
        {
            return null;
        }
        return mMonsterSequence[mMonsterIndex];
    }

    /// <summary>
    /// Works on the turn order, not the live board.
    /// </summary>
    public void EnableHealthBars(bool zbEnable)
    {
        foreach (cDude lDude in mMonsterSequence)
        {
            lDude.EnableHealthBar(zbEnable, 0);
        }
    }

    public void RemoveMonster(cDude zDude)
    {
        mMonsterList.Remove(zDude);
    }

    /// <summary>
    /// Returns the first monster on the board and expects at least one to be present.
    /// </summary>
    public cDude GetTarget()
    {
        return mMonsterList[0];
    }

    /// <summary>
    /// Returns the live list itself, so changes by the caller or by RemoveMonster show through.
    /// </summary>
    public List<cDude> GetAllTargets()
    {
        return mMonsterList;
    }

    public bool MonstersPresent()
    {
        if (mMonsterList.Count > 0)
        {
            return true;
        }
        return false;
    }

    public string LoadNextMonster()
    {
        return string.Empty;
    }

    /// <summary>
    /// Later calls return at once because mMonsterFrequency is already set.
    /// </summary>
    public void ProcessMonsters()
    {
        if (mMonsterFrequency != null)
        {
            return;
        }
        Debug.Log("Processing Monsters");
        // The 50 columns cover levels 1 through 50.
        mMonsterFrequency = new int[(int)eMonsterEnvironment.numEnvironments, 50];
        mAllMonsters.Clear();
        cMonsterList lList = Resources.Load<cMonsterList>("MonsterList");
        mAllMonsters.AddRange(lList.mMonsters);
        // Sorting by mIndex fixes the order used by GetMonsterInOrder and by every later catalogue
        // scan.
        mAllMonsters.Sort((x, y) => x.mIndex.CompareTo(y.mIndex));

        int[] lEnvironmentCounts = new int[(int)eMonsterEnvironment.numEnvironments];
        string[] lMonstersPerEnvironment = new string[lEnvironmentCounts.Length];

        int[] lMaterialCounts = new int[(int)cMaterial.eType.numMaterials];
        foreach(cDudeInfo lInfo in mAllMonsters)
        {
            if(lInfo.mEnvironment.Length == 0)
            {
                Debug.LogWarning(lInfo.name + " does not appear in any environment");
            }
            foreach(eMonsterEnvironment lEnvironment in lInfo.mEnvironment)
            {
                lEnvironmentCounts[(int)lEnvironment]++;
                lMonstersPerEnvironment[(int)lEnvironment] += lInfo.name + " (" + lInfo.mMinLevel + " - " + lInfo.mMaxLevel + ") ";
                // Only monsters whose level range starts at 1 or more and whose rarity is positive
                // fill the table. For example, minLevel 3 and maxLevel 5 in woods add one to woods
                // columns 2, 3 and 4.
                if (lInfo.mMinLevel > 0)
                {
                    if (lInfo.mRarity > 0)
                    {
                        for (int i = lInfo.mMinLevel; i <= lInfo.mMaxLevel; i++)
                        {
                            mMonsterFrequency[(int)lEnvironment, i - 1]++;
                        }
                    }
                }
                else
                {
                    Debug.LogWarning(lInfo.name + " has no level range");
                }
            }
            if (lInfo.mbTest)
            {
                Debug.LogWarning(lInfo.name + " set to TEST");
            }
            foreach (cMaterial.eType lType in lInfo.mMaterials)
            {
                lMaterialCounts[(int)lType]++;
            }
        }
    }

    /// <summary>
    /// Weighted random pick among eligible monsters, using each rarity as the weight. Outside
    /// endless, a monster already spawned this game counts at half weight, in the total and in the
    /// walk alike. A unique monster is reserved once it is picked, so it appears once a game.
    /// </summary>
    public cDude GetRandomMonster(int zLevel, eMonsterEnvironment zEnvironment, bool zbEndless = false)
    {
        List<cDude> lList = new List<cDude>();
        float lTotalRarity = 0;
        foreach(cDudeInfo lInfo in mAllMonsters)
        {
            // Test monsters enter regardless of level and environment and only need to be
            // unreserved.
            if (lInfo.mbTest)
            {
                // Special test monster
                if (!mUniqueMonsters.Contains(lInfo.mMonsterType))
                {
                    lList.Add(lInfo.LoadMonster());
                    lTotalRarity += lInfo.mRarity * (mSpawnedList.Contains(lInfo.LoadMonster()) && !zbEndless ? .5f : 1f);
                }
            }
            else if (lInfo.mMinLevel <= zLevel)
            {
                // In endless mode, a monster flagged mbEndless stays eligible above its max level.
                if (lInfo.mMaxLevel >= zLevel || (zbEndless && lInfo.mbEndless))
                {
                    if (!mUniqueMonsters.Contains(lInfo.mMonsterType))
                    {
                        // Choosing the test environment admits every monster whose level fits,
                        // whatever environments it lists.
                        if (zEnvironment == eMonsterEnvironment.test)
                        {
                            lList.Add(lInfo.LoadMonster());
                            lTotalRarity += lInfo.mRarity * (mSpawnedList.Contains(lInfo.LoadMonster()) && !zbEndless ? .5f : 1f);
                        }
                        else
                        {
                            foreach (eMonsterEnvironment lType in lInfo.mEnvironment)
                            {
                                if (lType == zEnvironment)
                                {
                                    cDude lDude = lInfo.LoadMonster();
                                    lList.Add(lDude);
                                    float lRarity = lInfo.mRarity;
                                    if (mSpawnedList.Contains(lDude) && !zbEndless)
                                    {
                                        lRarity *= .5f;
                                    }
                                    lTotalRarity += lRarity;
                                    // break keeps a monster listed once even if it names the same
                                    // environment twice.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        Debug.Log(lList.Count.ToString() + " possible monsters");
        // Example: weights 2, 1 and 1, with the first already spawned outside endless, become 1, 1
        // and 1 for a total of 3. A pick of 1.5 is not below 1, so it drops to 0.5 and lands on
        // the second.
        float lPick = Random.Range(0, lTotalRarity);
        for(int i = 0; i < lList.Count; i++)
        {
            float lRarity = lList[i].mRarity;
            if (mSpawnedList.Contains(lList[i]) && !zbEndless)
            {
                lRarity *= .5f;
            }
            if (lPick < lRarity)
            {
                // Recording the pick halves its weight for later picks this game.
                mSpawnedList.Add(lList[i]);
                // Reservation applies in every case except a non-test unique monster picked in
                // endless mode with the test environment.
                if (lList[i].mbUnique && (lList[i].mbTest || !zbEndless || zEnvironment != eMonsterEnvironment.test))
                {
                    mUniqueMonsters.Add(lList[i].mMonsterType);
                }
                return lList[i];
            }
            lPick -= lRarity;
        }
        // Reached with an empty list or when the walk runs out, as when every weight is zero and
        // the pick of 0 is never below a weight.
        Debug.Log("*** Cannot generate valid monster");
        return null;
    }

    /// <summary>
    /// Unweighted list of monsters whose level range covers zLevel in that environment; it ignores
    /// test flags, endless mode and reservations.
    /// </summary>
    public List<cDude> GetMonsterList(int zLevel, eMonsterEnvironment zEnvironment)
    {
        List<cDude> lList = new List<cDude>();
        foreach (cDudeInfo lInfo in mAllMonsters)
        {
            if (lInfo.mMinLevel <= zLevel && lInfo.mMaxLevel >= zLevel)
            {
                foreach (eMonsterEnvironment lType in lInfo.mEnvironment)
                {
                    if(lType == zEnvironment)
                    {
                        lList.Add(lInfo.LoadMonster());
                        break;
                    }
                }
            }
        }

        return lList;
    }

    /// <summary>
    /// Same lookup as GetMonsterByType.
    /// </summary>
    public cDude GetMonster(eMonsterType zType)
    {
        foreach (cDudeInfo lInfo in mAllMonsters)
        {
            if (lInfo.mMonsterType == zType)
            {
                return lInfo.LoadMonster();
            }
        }
        return null;
    }

    /// <summary>
    /// Resets per-game state with fresh board and reservation lists and an empty turn order and
    /// spawn history. The catalogue and frequency table are kept.
    /// </summary>
    public void StartGame()
    {
        Debug.Log("Monster Manual START GAME");
        mMonsterList = new List<cDude>();
        mUniqueMonsters = new List<eMonsterType>();
        mMonsterSequence.Clear();
        mSpawnedList.Clear();
    }

    /// <summary>
    /// False once the board holds zMaxMonsters or more.
    /// </summary>
    public bool CanReinforce(int zMaxMonsters)
    {
        if (mMonsterList.Count >= zMaxMonsters)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fills names and descriptions per environment. test has no case and stays null, and shallow
    /// and deep use the Shore and Sea keys.
    /// </summary>
    public void GetEnvironmentStrings()
    {
        mEnvironmentString = new string[(int)eMonsterEnvironment.numEnvironments];
        mEnvironmentInfoString = new string[mEnvironmentString.Length];
        for (int i = 0; i < mEnvironmentString.Length; i++)
        {
            switch ((eMonsterEnvironment)i)
            {
                case eMonsterEnvironment.woods:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentWoods");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentWoodsInfo");
                    break;
                case eMonsterEnvironment.hills:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentHills");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentHillsInfo");
                    break;
                case eMonsterEnvironment.mountains:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentMountains");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentMountainsInfo");
                    break;
                case eMonsterEnvironment.desert:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentDesert");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentDesertInfo");
                    break;
                case eMonsterEnvironment.plains:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentPlains");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentPlainsInfo");
                    break;
                case eMonsterEnvironment.caves:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentCaves");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentCavesInfo");
                    break;
                case eMonsterEnvironment.castle:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentCastle");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentCastleInfo");
                    break;
                case eMonsterEnvironment.dungeon:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentDungeon");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentDungeonInfo");
                    break;
                case eMonsterEnvironment.shallow:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentShore");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentShoreInfo");
                    break;
                case eMonsterEnvironment.deep:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentSea");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentSeaInfo");
                    break;
                case eMonsterEnvironment.crypt:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentCrypt");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentCryptInfo");
                    break;
                case eMonsterEnvironment.swamp:
                    mEnvironmentString[i] = cText.Instance.Translate("environmentSwamp");
                    mEnvironmentInfoString[i] = cText.Instance.Translate("environmentSwampInfo");
                    break;
            }
        }
    }

    /// <summary>
    /// Inactive children are included as well, since GetComponentsInChildren is passed true.
    /// </summary>
    public void SetSpriteLayers(GameObject zObj, string zLayer)
    {
        SpriteRenderer[] lSpriteArray = zObj.GetComponentsInChildren<SpriteRenderer>(true);
        foreach(SpriteRenderer lSprite in lSpriteArray)
        {
            lSprite.sortingLayerName = zLayer;
        }
    }
}
