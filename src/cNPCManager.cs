using UnityEngine;


// Use this to generate references to named characters, such as portraits etc.
public class cNPCManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake.
    /// </summary>
    public static cNPCManager Instance;
    public Sprite[] mCharacterPortrait;
    public GameObject[] mCharacterObj;
    public Sprite[] mGenericSprite;

    public enum eCharacterName
    {
        none,
        innkeeperBarry,
        librarianStacey,
        shopkeeperMikkel,
        adventurerMike,

        beastkeeperOli,

        sorcererGabrianna,
        chroniclerRhiabelle,
        crafterParker,
        weHeartDragons,
        tipRatJeff,
        amazonSafia
    }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public Sprite GetSprite(eCharacterName zName)
    {
        // mCharacterPortrait must be ordered like eCharacterName, with index 0 for none, or the
        // wrong portrait or an index error results.
        return mCharacterPortrait[(int)zName];
    }
}
