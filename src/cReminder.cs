/*
 * Counts, per reminder category, how often StartGame has run, and when CheckReminders is called it
 * queues at most one NPC dialogue for a category whose count has passed its threshold. StartGame
 * raises the counters, CheckReminders reads them, resets the ones it acts on and hands the chosen
 * dialogue to cMessageManager, and ClearReminder zeroes a single counter. The counter array is
 * only created in Start, so all three need Start to have run. Instance is whichever object ran
 * Awake last.
 */
using UnityEngine;

public class cReminder : MonoBehaviour {

    static public cReminder Instance;
    /// <summary>
    /// One counter per eReminderType, indexed by the enum's integer value; null until Start runs.
    /// </summary>
    int[] mReminderCount;
    public enum eReminderType {
        Inn, Shop, Bestiary, MageTower, Workshop, Menagerie, Achievements, UpgradeLoyalty, DailyDungeon,
        /// <summary>
        /// Count of the entries above, used to size mReminderCount, so new reminder types must go
        /// before it.
        /// </summary>
        numReminderTypes
    }
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        mReminderCount = new int[(int)cReminder.eReminderType.numReminderTypes];
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CheckReminders()
    {
        cDialogueData DialogueData = null;
        // Thresholds are strict: the loyalty counter needs at least 4 increments. If a later
        // branch also matches, its dialogue replaces this one, though this counter has already
        // been reset.
        if (cPlayer.Instance.mbLoyaltyCard == false && cPlayer.Instance.mbLostQuest == false
            && cPlayer.Instance.mStamps > cConstants.MaxStamps/2 && mReminderCount[(int)cReminder.eReminderType.UpgradeLoyalty] > 3)
        {
            string sText = string.Format(cText.Instance.Translate("reminderLoyaltyCard"), cPlayer.Instance.mName);
            DialogueData = new cDialogueData(sText, cText.Instance.Translate("shopkeeperMikkel"), 
                cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.shopkeeperMikkel], cTutorial.eType.numTutorials);
            mReminderCount[(int)cReminder.eReminderType.UpgradeLoyalty] = 0;
        }
        // Skipped while cMapScreen.Instance is null, so the daily-dungeon counter keeps growing
        // until a check runs with a map screen present.
        if (cPlayer.Instance.mDailyQuestRatio >= 1f && mReminderCount[(int)cReminder.eReminderType.DailyDungeon]> 2 
            && cMapScreen.Instance != null)
        {
            DialogueData = new cDialogueData(cText.Instance.Translate("reminderDailyQuest"), cText.Instance.Translate("adventurerMike"), 
                cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.adventurerMike], cTutorial.eType.numTutorials);
            mReminderCount[(int)cReminder.eReminderType.DailyDungeon] = 0;
        }
        // The else-if chain gives at most one of these per call, in priority order Workshop, Shop,
        // MageTower, Menagerie, Achievements. Any match here overrides a loyalty or daily-dungeon
        // dialogue chosen above.
        if (cPlayer.Instance.mLevel < 15)
        {
            if (mReminderCount[(int)cReminder.eReminderType.Workshop] > 3)
            {
                string sText = string.Format(cText.Instance.Translate("reminderWorkshop01"), cPlayer.Instance.mName);
                DialogueData = new cDialogueData(sText, cText.Instance.Translate("crafterParker"), cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.crafterParker],
                    cTutorial.eType.numTutorials);
                mReminderCount[(int)cReminder.eReminderType.Workshop] = 0;
            }
            else if (mReminderCount[(int)cReminder.eReminderType.Shop] > 3)
            {
                string sText = string.Format(cText.Instance.Translate("reminderShoppe01"), cPlayer.Instance.mName);
                DialogueData = new cDialogueData(sText, cText.Instance.Translate("shopkeeperMikkel"), cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.shopkeeperMikkel],
                    cTutorial.eType.numTutorials);
                mReminderCount[(int)cReminder.eReminderType.Shop] = 0;
            }
            else if (mReminderCount[(int)cReminder.eReminderType.MageTower] > 3)
            {
                DialogueData = new cDialogueData(cText.Instance.Translate("reminderSpellScreen01"), cText.Instance.Translate("sorcererGabrianna"),
                    cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.sorcererGabrianna], cTutorial.eType.numTutorials);
                mReminderCount[(int)cReminder.eReminderType.MageTower] = 0;
            }
            else if (mReminderCount[(int)cReminder.eReminderType.Menagerie] > 3)
            {
                // The beast keeper uses the pet line if any familiar level is above zero,
                // otherwise the no-pet line.
                bool hasPet = false;
                foreach (int familiarLevel in cPlayer.Instance.mFamiliarLevel)
                {
                    if (familiarLevel > 0) hasPet = true;
                }
                if (hasPet)
                {
                   DialogueData = new cDialogueData(cText.Instance.Translate("reminderMenageriePet01"), cText.Instance.Translate("beastkeeperOli"),
                       cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.beastkeeperOli], cTutorial.eType.numTutorials);
                }
                else
                {
                    string sText = string.Format(cText.Instance.Translate("reminderMenagerieNoPet01"), cPlayer.Instance.mName);
                    DialogueData = new cDialogueData(sText, cText.Instance.Translate("beastkeeperOli"), cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.beastkeeperOli],                      
                        cTutorial.eType.numTutorials);
                }


                mReminderCount[(int)cReminder.eReminderType.Menagerie] = 0;
            }
            else if (mReminderCount[(int)cReminder.eReminderType.Achievements] > 3 && cProgressManager.Instance.UnclaimedAchievements() > 5)
            {
                // Reached only with more than 5 unclaimed achievements; with 5 or fewer the
                // counter is not reset and keeps rising.
                DialogueData = new cDialogueData(cText.Instance.Translate("reminderAchievements01"), cText.Instance.Translate("adventurerMike"),
                    cNPCManager.Instance.mCharacterObj[(int)cNPCManager.eCharacterName.adventurerMike], cTutorial.eType.numTutorials);
                mReminderCount[(int)cReminder.eReminderType.Achievements] = 0;
            }
        }
        // Queued at any level, so a loyalty or daily-dungeon reminder chosen above also shows
        // from level 15.
        if (DialogueData != null)
        {
            cMessageManager.Instance.AddDialogue(DialogueData);
        }
        
        
    }

    public void StartGame()
    {
        Debug.Log("Reminders start game");
        // Indices below UnlockQuests.Length only count once the player's level is strictly above
        // that entry, so an entry of 5 blocks level 5 and counts from level 6. Higher indices
        // count on every call.
        for (int i = 0; i < mReminderCount.Length; i++)
        {
            if (i < cConstants.UnlockQuests.Length)
            {
                if (cPlayer.Instance.mLevel > cConstants.UnlockQuests[i]) mReminderCount[i]++;
            }
            else mReminderCount[i]++;
        }
    }
    /// <summary>
    /// The category's count starts again from zero, so its reminder waits for the full threshold
    /// again.
    /// </summary>
    public void ClearReminder(cReminder.eReminderType zType)
    {
        mReminderCount[(int)zType] =0;
    }
}
