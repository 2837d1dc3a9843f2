/*
 * Looks up avatar data and character name strings by avatar type; none returns null from both.
 */
using UnityEngine;

public class cAvatarManager : MonoBehaviour
{
    public static cAvatarManager Instance;

    public cAvatar[] mAvatar;

    public cStartingElements[] mStartingElements;

    public enum eType
    {
        none,
        heka,
        mystic,
        neried,
        warlock,
        wiccan,
        shaman,
        pyromancer,
        summoner,
        numAvatars
    }

    string[] mName = new string[] {string.Empty, "charHeka", "charMystic", "charNeried", "charWarlock", "charWiccan", "charShaman", "charPyromancer", "charSummoner"};

	// Use this for initialization
	void Awake ()
    {
        Instance = this;
	}
	
	void Start ()
    {
	
	}

    // Update is called once per frame
    void Update ()
    {
	
	}

    public cAvatar GetAvatar(eType zType)
    {
        if (zType == eType.none)
        {
            return null;
        }
        // mAvatar has no slot for none, so the type is shifted down by one: heka (1) reads
        // mAvatar[0] and summoner (8) reads mAvatar[7].
        return mAvatar[(int)(zType - 1)];
    }

    public string GetCharName(eType zType)
    {
        Debug.Log("Getting character name for "+zType);
        if (zType == eType.none)
        {
            return null;
        }
        // mName keeps an empty entry at index 0, so it is indexed by the type value without
        // shifting.
        return mName[(int)(zType)];
    }
}
