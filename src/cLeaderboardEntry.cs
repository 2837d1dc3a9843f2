/*
 * Fills a leaderboard row in one of two ways: as a profile row with picture, name and score, or as
 * a numbered row with score and rank and an empty name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cLeaderboardEntry : MonoBehaviour
{
	public Image				mProfilePic;
	public TextMeshProUGUI		mNameText;
	public TextMeshProUGUI		mScoreText;
	public TextMeshProUGUI		mPositionText;

	public GameObject			mTopObj;
	public GameObject			mPositionObj;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {
	}

	// Game
	public Image Init(Sprite zProfilePic, string zName, int zScore, bool zbTop = false, bool zbLocal = false)
	{
		if (zProfilePic != null)
		{
			mProfilePic.sprite = zProfilePic;
		}
		else
		{
			// Without a picture, the image stays in the row but is made fully transparent.
			mProfilePic.color = Color.clear;
		}

		cText.Instance.SetString(mNameText, zName);
		cText.Instance.SetString(mScoreText, zScore.ToString());

		// Neither Init turns mTopObj back on, so it stays hidden after any non-top call.
		if (!zbTop)
		{
			mTopObj.SetActive(false);
		}

		if (zbLocal)
		{
			cText.Instance.SetTextColour(mNameText, Color.green);
			cText.Instance.SetTextColour(mScoreText, Color.green);
		}

		// Profile rows hide the position badge, which the other overload shows.
		mPositionObj.SetActive(false);

		return mProfilePic;
	}

	public void Init(int zScore, int zIndex, bool zbTop = false, bool zbLast = false)
	{
		mPositionObj.SetActive(true);
		cText.Instance.SetString(mScoreText, zScore.ToString());
		cText.Instance.SetString(mNameText, string.Empty);
		cText.Instance.SetString(mPositionText, zIndex.ToString());

		if (!zbTop)
		{
			mTopObj.SetActive(false);
		}

		// The last row gets the same green as the local player's profile row.
		if (zbLast)
		{
			cText.Instance.SetTextColour(mNameText, Color.green);
			cText.Instance.SetTextColour(mScoreText, Color.green);
		}
	}
}
