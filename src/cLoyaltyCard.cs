using UnityEngine;

/// <summary>
/// The loyalty card shown on the results screen, with one stamp space per quest up to a full card
/// (MaxStamps, or MaxStampsLoyal with the loyalty card upgrade). Instance is set once the card is
/// shown.
/// </summary>
public class cLoyaltyCard : MonoBehaviour
{
	public static cLoyaltyCard Instance;

	public cStamp[] mStamp;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// Stamps from earlier quests are already on the card.
		for (int i = 0; i < mStamp.Length; i++)
		{
			mStamp[i].gameObject.SetActive(i < cPlayer.Instance.mStamps);
		}
	}

	/// <summary>
	/// Stamps the card for the quest just won; the count is saved at once.
	/// </summary>
	public void AddStamp()
	{
		cPlayer.Instance.mStamps++;
		CloudPrefs.SetInt("playerStamps", cPlayer.Instance.mStamps);
		int lIndex = cPlayer.Instance.mStamps - 1;
		if (lIndex < mStamp.Length)
		{
			mStamp[lIndex].Stamp();
		}
	}
}
