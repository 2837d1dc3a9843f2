/*
 * Shows Unity Ads videos and applies their results to the player. ShowAdPlacement stops the music,
 * hides the status panel and picks a placement. It shows the ad with HandleShowResult as the
 * callback, or asks for the ad-server message when the placement is not ready. HandleShowResult
 * rewards the player or resets the interstitial state, saves, and re-enables the status panel.
 */
using UnityEngine;

using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class cAdManager : MonoBehaviour
{
    public static cAdManager Instance;

    public string mZoneID;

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

    /// <summary>
    /// Placement choice: false gives "rewardedVideo"; true gives "video", or "unskippableVideo"
    /// once mAdCount reaches FullInterstitialGap, which also resets the count to 0. With a gap of
    /// 3, a count of 3 picks the unskippable one.
    /// </summary>
    public void ShowAdPlacement(bool zbInterstitial = false)
    {
        cAudio.Instance.StopMusic();
        if (cStatusPanel.Instance != null)
        {
            cStatusPanel.Instance.DisableForAd();
        }
        mZoneID = "video";
        var options = new ShowOptions { resultCallback = HandleShowResult };
        if (zbInterstitial == false)
        {
            mZoneID = "rewardedVideo";
        }
        else if (cPlayer.Instance.mAdCount >= cConstants.FullInterstitialGap)
        {
            mZoneID = "unskippableVideo";
            cPlayer.Instance.mAdCount = 0;
        }
        Debug.Log("Showing Advert: " + zbInterstitial);
        if (Advertisement.IsReady(mZoneID))
        {
            Advertisement.Show(mZoneID, options);
        }
        else
        {
            cMessageDisplay.Instance.AddRequester(cMessageDisplay.eRequesterType.connectToAdServer);
        }
    }
    void HandleShowResult(ShowResult zResult)
    {
        switch (zResult)
        {
            case ShowResult.Finished:
                Debug.Log("Ad watched");
                if (cPlayer.Instance.mbInterstitial)
                {
                    cPlayer.Instance.ResetInterstitial();
                    Analytics.CustomEvent("WatchInterstitial", new Dictionary<string, object> { { "Skipped", false } });
                }
                else
                {
                    // ToFileTime counts 100-nanosecond ticks, so dividing by 10,000,000 gives
                    // seconds. The time is also stored through CloudPrefs as text.
                    cPlayer.Instance.mManaAdTime = System.DateTime.Now.ToFileTime() / 10000000;
                    CloudPrefs.SetString("playerManaAdTime", cPlayer.Instance.mManaAdTime.ToString());
                    cPlayer.Instance.mMana++;
                    cPlayer.Instance.mInterstitial++;
                    Analytics.CustomEvent("WatchAd", new Dictionary<string, object> { { "Skipped", false } });
                }
                cPlayer.Instance.SavePlayerData();
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped");
                // A skipped rewarded ad gives nothing; only an interstitial is reset and saved.
                if (cPlayer.Instance.mbInterstitial)
                {
                    cPlayer.Instance.ResetInterstitial();
                    cPlayer.Instance.SavePlayerData();
                    Analytics.CustomEvent("WatchInterstitial", new Dictionary<string, object> { { "Skipped", true } });
                }
                break;
            case ShowResult.Failed:
                Debug.Log("Ad failed");
                break;
        }
        // Runs for every result, including Failed.
        if (cStatusPanel.Instance)
        {
            cStatusPanel.Instance.EnableAfterAd();
        }
    }
}
