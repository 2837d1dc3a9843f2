using UnityEngine;

/// <summary>
/// Singleton that names quests for the map. Each environment has three titles in the string table,
/// "questNameWoods01" to "questNameWoods03" and so on.
/// </summary>
public class cQuestName : MonoBehaviour
{
	public static cQuestName Instance;

	/// <summary>
	/// Same values in the same order as cMonsterManual.eMonsterEnvironment, which callers cast from.
	/// </summary>
	public enum eType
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
		test
	}

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Uses Random, so a caller that seeds it first gets the same name every time. Quests of level
	/// 10 and above are marked with their level band, e.g. "The Sunken Road II".
	/// </summary>
	public string GetRandomQuestName(eType zType, int zLevel)
	{
		string lType = zType.ToString();
		string lTag = "questName" + char.ToUpper(lType[0]) + lType.Substring(1) + Random.Range(1, 4).ToString("D2");
		string lName = cText.Instance.Translate(lTag);
		if (zLevel >= 20)
		{
			lName += " III";
		}
		else if (zLevel >= 10)
		{
			lName += " II";
		}
		return lName;
	}
}
