/*
 * Shows a leaderboard panel listing either server scores for an adventure quest or challenge mode,
 * or, when the server request cannot be made, the player's local challenge scores. Init builds the
 * board name, clears old entry rows and asks the server manager for scores with
 * DisplayLeaderboards as the callback. DisplayLeaderboards sorts the first board's scores from
 * highest down and builds one entry row for each, loading profile pictures into them. Start must
 * run before Init, since it caches the animator, trigger hashes and score list that Appear, Close
 * and the display code use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using TMPro;


public class cLeaderboard : MonoBehaviour
{
    public static cLeaderboard Instance;
    public Sprite mScoreIcon;
    public Sprite mPlayerScoreIcon;
    public int[] mScore;
    public TextMeshProUGUI mTitleText;
    private Animator mAnimator;
    private int mAppearHash;
    /// <summary>
    /// Trigger hashes are worked out once in Start so Appear and Close need not hash strings each
    /// time.
    /// </summary>
    private int mDisappearHash;
    public bool mbActive;
    public RectTransform mLeaderboardEntryBase;
    public GameObject mLeaderboardEntryObj;
    public ScrollRect mLeaderboardScroll;
    private int mAdventure;
    private int mQuest;
    private List<cServerLeaderboard> mLeaderboards;
    private List<cLeaderboardScore> mScores;
    void Awake()
    {
        Instance = this;
        mScore = new int[10];
	}
	
	void Start()
    {
        mAnimator = GetComponent<Animator>();
        mAppearHash = Animator.StringToHash("Appear");
        mDisappearHash = Animator.StringToHash("Disappear");
        // -1 marks that no adventure or quest has been shown yet.
        mAdventure = -1;
        mQuest = -1;
        mScores = new List<cLeaderboardScore>();
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Init(int zAdventure, int zQuest, string zName)
    {
        mQuest = zQuest;
        mAdventure = zAdventure;
        List<string> vLeaderboardList = new List<string>();
        if (zAdventure >= 0)
        {
            // Adventure 3 with quest 2 gives "A002Q2", since the adventure number is lowered by
            // one and padded to three digits; a negative adventure uses the single "Challenge"
            // board.
            string vLeaderboard = "A" + (zAdventure - 1).ToString("D3") + "Q" + zQuest.ToString();
            vLeaderboardList.Add(vLeaderboard);
        }
        else
        {
            vLeaderboardList.Add("Challenge");
        }
        // Destroy takes effect at the end of the frame, so childCount stays the same while this
        // loop walks the children.
        for (int i = 0; i < mLeaderboardEntryBase.childCount; i++)
            Destroy(mLeaderboardEntryBase.GetChild(i).gameObject);
        // A true result means the request was made and DisplayLeaderboards fills the rows later;
        // false falls back to the local scores.
        if (cServerManager.Instance.GetLeaderboardScores(vLeaderboardList, DisplayLeaderboards))
        {
            Appear();
        }
        else
        {
            Init();
        }
        cText.Instance.SetString(mTitleText, zName);
    }
    public void Init()
    {
        Debug.Log("Initialising local leaderboard scores");
        for (int i = 0; i < cPlayer.Instance.mChallengeScores.Length; i++)
        {
            int vScore = cPlayer.Instance.mChallengeScores[i];

            // Only positive scores get a row, and each row's rank is its index plus one.
            if (vScore > 0)
            {
                GameObject vLeaderboardObj = (GameObject)GameObject.Instantiate(mLeaderboardEntryObj);
                vLeaderboardObj.transform.SetParent(mLeaderboardEntryBase, false);
                cLeaderboardEntry vLeaderboardEntry = vLeaderboardObj.GetComponent<cLeaderboardEntry>();
                Sprite vIcon = mScoreIcon;
                string vUsername = string.Empty;
                if (vScore == cPlayer.Instance.mScore)
                    vIcon = mPlayerScoreIcon;
                if (vScore != 0)
                    vUsername = cPlayer.Instance.mName;
                bool vbBest = false;
                // The first slot is marked as the best score, and the slot at the player's current
                // challenge-score index is highlighted.
                if (i == 0)
                    vbBest = true;
                bool vbPlayerScore = false;
                if (i == cPlayer.Instance.mChallengeScoreIndex)
                    vbPlayerScore = true;
                vLeaderboardEntry.Init(vScore, i + 1, vbBest, vbPlayerScore);
            }
        }
        Appear();
    }
    public void DisplayLeaderboards(List<cServerLeaderboard> zLeaderboards)
    {
        // Returns quietly if the entry container is gone or the server sent no boards; only the
        // first board is shown.
        if(mLeaderboardEntryBase == null || zLeaderboards.Count == 0)
        {
            return;
        }

        mScores = zLeaderboards[0].mScores;

        List<cLeaderboardScore> vTopScores = new List<cLeaderboardScore>();
        int i = 0;
        // Selection sort: each pass moves the highest remaining score into vTopScores and removes
        // it, so mScores is empty afterwards and the pass count is fixed at the starting size.
        for (int vTopScoreCount = mScores.Count; i < vTopScoreCount; i++)
        {
            int vBiggestScore = FindBiggestScoreIndex(mScores);
            vTopScores.Add(mScores[vBiggestScore]);
            mScores.RemoveAt(vBiggestScore);
        }
        bool vbBest = true;
        foreach (cLeaderboardScore v in vTopScores)
        {
            bool vbPlayerScore = false;
            GameObject vLeaderboardObj = (GameObject)GameObject.Instantiate(mLeaderboardEntryObj);
            vLeaderboardObj.transform.SetParent(mLeaderboardEntryBase, false);
            cLeaderboardEntry vLeaderboardEntry = vLeaderboardObj.GetComponent<cLeaderboardEntry>();
            // The player's own row is found by matching the Facebook id against the server
            // manager's.
            if (string.Compare(v.mFBID, cServerManager.Instance.mFBID) == 0)
            {
                vbPlayerScore = true;
            }
            // The row starts with the icon of one of the first sixteen items picked at random, and
            // GetProfilePic then loads the profile picture into the returned image.
            Image vImage = vLeaderboardEntry.Init(cItemManager.Instance.mItem[Random.Range(0, 16)].mIcon, v.mName, (int)v.mScore, vbBest, vbPlayerScore);
            cServerManager.Instance.GetProfilePic(v.mFBID, vImage);
            // Only the first row, the highest score, is marked as best.
            vbBest = false;
        }
    }
    public void Appear()
    {
        	mAnimator.SetTrigger(mAppearHash);
        	mbActive = true;
        	cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
        	// A vertical normalized position of 0 scrolls the list to its bottom.
        	mLeaderboardScroll.verticalNormalizedPosition = 0;
    }
    public void Close()
    {
        mAnimator.SetTrigger(mDisappearHash);
        mbActive = false;
        cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
        // Closing also ends challenge mode when a game is running.
        if(cGame.Instance!= null)cGame.Instance.EndChallengeMode();
    }
    int FindBiggestScoreIndex(List<cLeaderboardScore> zScores)
    {
        // A single score is returned at once without comparing.
        if (zScores.Count == 1)
            return 0;
        long vBiggestScore = 0;
        int vBiggestIndex = 0;
        for (int i = 0; i < zScores.Count; i++)
        {
            // Strict comparison keeps the earliest of tied scores, and if no score is above zero
            // the first index is returned.
            if (zScores[i].mScore > vBiggestScore)
            {
                vBiggestScore = zScores[i].mScore;
                vBiggestIndex = i;
            }
        }
        return vBiggestIndex;
    }
}
