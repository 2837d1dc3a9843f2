/*
 * Central lookup for familiar prefabs, limit-break attacks and familiar icons, reached through the
 * static Instance that Awake sets. SpawnFamiliar clones the first prefab whose type matches and
 * initialises it on a ground tile. LimitBreak picks its prefab by the type's enum value. GetIcon
 * sorts the types into three icon groups.
 */
using UnityEngine;

public class cFamiliarManager : MonoBehaviour {
	public static cFamiliarManager Instance;
	public cFamiliar[] mFamiliar;
	public cAttack[] mLimitBreak;
	public Sprite[] mIcon;
	// Use this for initialization
	void Awake () {
		// Other classes reach this manager through Instance, so it must be set before any Start
		// calls it.
		Instance = this;
	}
	
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

	}
    public cFamiliar SpawnFamiliar(cFamiliar.eType zType, cGround zGround, bool zbShop = false) {
        // Scans in array order, so if two prefabs share a type the first one wins.
        for (int i = 0; i < mFamiliar.Length; i++) {
            if (mFamiliar[i].mType == zType) {
                GameObject vObj = (GameObject)Instantiate(mFamiliar[i].gameObject);
                cFamiliar vFamiliar = vObj.GetComponent<cFamiliar>();
                // Init has to run on the fresh clone before it is returned, so callers get a
                // familiar already bound to its ground tile and shop flag.
                vFamiliar.Init(zGround, zbShop);
                return vFamiliar;
            }
        }
        // No prefab has the requested type, so callers must handle a null familiar.
        return null;
    }
	public cAttack LimitBreak(cFamiliar.eType zType){
		// The enum value is the array index, so mLimitBreak must hold one entry per familiar type
		// in enum order.
		GameObject vObj = (GameObject)Instantiate (mLimitBreak [(int)zType].gameObject);
		return vObj.GetComponent<cAttack> ();
	}
	public Sprite GetIcon(cFamiliar.eType zType){
		if (zType == cFamiliar.eType.cat || zType == cFamiliar.eType.catsith || zType == cFamiliar.eType.pard) {
			return mIcon [0];
		} else if (zType == cFamiliar.eType.snake || zType == cFamiliar.eType.guivre || zType == cFamiliar.eType.ladon) {
			return mIcon [1];
		} else {
			return mIcon [2];
		}
	}
}
