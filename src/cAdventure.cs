/*
 * Drives one adventure marker on the map. At Start it counts the player's finished quests for this
 * adventure from a saved bit mask and shows a count such as 3/5. It then shows a complete badge or
 * a locked badge, and either one switches the animator off. UpdatePath runs afterwards and, for an
 * unlocked marker with a child path, either animates the path in and advances the progress
 * manager's current adventure, or just reveals the path.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cAdventure:MonoBehaviour
{
    public cQuestData[] mQuests;
    public int mIndex;//Index of this adventure on the map
    public TextMeshProUGUI mQuestStatusText;
    public TextMeshProUGUI mIndexText;
    public Image mCompleteSprite;
    public Image mLockedSprite;
    public bool mbStartText;
    public bool mbEndText;
    public cNPCManager.eCharacterName[] mCharacterStart;
    public cNPCManager.eCharacterName[] mCharacterEnd;
    public int mQuestsRequired;
    public cMonsterManual.eMonsterType mBossType;
    public float mBossHealthMultiplier;

    private Animator mAnimator;
    public bool mbComplete;

    private cPath mPath;

    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        mPath = gameObject.GetComponentInChildren<cPath>();
        mAnimator = gameObject.GetComponent<Animator>();
        //Calculate completed quests
        int progress = cPlayer.Instance.GetAdventureState(mIndex-1);
        int completed = 0;
        // Each of the low eight bits marks one finished quest, so a progress of 0b00001011 gives
        // completed = 3. Bits above the eighth are never counted.
        for(int i=0;i<8;i++)
        {
            if((progress & (1<<i)) == (1<<i))
            {
                completed++;
            }
        }
        cText.Instance.SetString(mQuestStatusText, completed.ToString() + "/" + mQuests.Length.ToString());
        if(completed >= mQuests.Length)
        {
            mCompleteSprite.gameObject.SetActive(true);
            mAnimator.enabled = false;
            mbComplete = true;
        }
        else
        {
            mCompleteSprite.gameObject.SetActive(false);
        }
        // Demo mode skips the lock even when too few quests are done overall.
        if(mQuestsRequired > cMapScreen.Instance.mNumQuestsCompleted && !cPlayer.Instance.mbDemo)
        {
            mLockedSprite.gameObject.SetActive(true);
            mAnimator.enabled = false;
        }
        else
        {
            mLockedSprite.gameObject.SetActive(false);
        }
        cText.Instance.SetString(mIndexText, mIndex.ToString());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdatePath()
    {
        // The locked badge set in Start gates the path, so Start must have run before this is
        // called.
        if(!mLockedSprite.IsActive())
        {
            if(mPath != null)
            {
                if(cProgressManager.Instance.mCurrentAdventure < mIndex)
                {
                    mPath.Appear();
                    cProgressManager.Instance.SetCurrentAdventure(mIndex);
                }
                else
                {
                    mPath.Reveal();
                }
            }
        }
    }
}
