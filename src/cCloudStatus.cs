/*
 * Holds the current cloud sync state and shows it through the message display. Started states stay
 * on screen. Success and fail states start a 2-second timer, and Update then sets the status back
 * to idle.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.Advertisements;

public class cCloudStatus : MonoBehaviour
{
    public static cCloudStatus Instance;

    public enum eStatus
    {
        idle,
        uploadStarted,
        uploadSuccess,
        uploadFail,
        downloadStarted,
        downloadSuccess,
        downloadFail
    }
    public eStatus mStatus;

    float mTimer;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
        if (mTimer > 0.0f)
        {
            mTimer -= Time.deltaTime;
            if (mTimer <= 0.0f)
            {
                SetStatus(eStatus.idle);
            }
        }
    }

    /// <summary>
    /// DisplayCloudStatus codes: 0 idle, 1 started, 2 success, 3 fail. The second argument is true
    /// for uploads and false for downloads.
    /// </summary>
    public void SetStatus(eStatus zStatus)
    {
        mStatus = zStatus;
        if (mStatus == eStatus.downloadStarted)
        {
            cMessageDisplay.Instance.DisplayCloudStatus(1, false);
        }
        if (mStatus == eStatus.idle)
        {
            cMessageDisplay.Instance.DisplayCloudStatus(0, false);
        }
        else if (mStatus == eStatus.uploadStarted)
        {
            cMessageDisplay.Instance.DisplayCloudStatus(1, true);
        }
        else if (mStatus == eStatus.downloadStarted)
        {
            cMessageDisplay.Instance.DisplayCloudStatus(1, false);
        }
        else 
        {
            if (mStatus == eStatus.uploadSuccess)
            {
                cMessageDisplay.Instance.DisplayCloudStatus(2, true);
            }
            else if (mStatus == eStatus.downloadSuccess)
            {
                cMessageDisplay.Instance.DisplayCloudStatus(2, false);
            }
            else if (mStatus == eStatus.uploadFail)
            {
                cMessageDisplay.Instance.DisplayCloudStatus(3, true);
            }
            else if (mStatus == eStatus.downloadFail)
            {
                cMessageDisplay.Instance.DisplayCloudStatus(3, false);
            }
            
            // Only result states set the timer. A countdown still running from an earlier result
            // also returns a newer status to idle.
            mTimer = 2.0f;
        }

    }
}
