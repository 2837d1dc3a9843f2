/*
 * Holds per-monster spawn data from a ScriptableObject asset, and each entry loads its monster
 * prefab from Resources once and caches it.
 */
using UnityEngine;


[System.Serializable]
public class cDudeInfo
{
    public string name;            
    public string mName;
    public string mMonsterPath;
    public cMonsterManual.eMonsterType mMonsterType;
    public cMonsterManual.eMonsterEnvironment[] mEnvironment;
    public cMaterial.eType[] mMaterials;
    public int mMinLevel;
    public int mMaxLevel;
    public int mIndex;
    public bool mbTest;
    public bool mbEndless;
    public bool mbUnique;
    public float mRarity;
    cDude mMonster;


    /// <summary>
    /// The first call loads the prefab at mMonsterPath and keeps its cDude; later calls return that
    /// cached component.
    /// </summary>
    public cDude LoadMonster()
    {
        if (mMonster == null)
        {
            Debug.Log("Load " + mMonsterPath);
            GameObject lObj = Resources.Load<GameObject>(mMonsterPath);
            mMonster = lObj.GetComponent<cDude>();
        }
        return mMonster;
    }
}

public class cMonsterList : ScriptableObject
{
    public cDudeInfo[] mMonsters;
}
