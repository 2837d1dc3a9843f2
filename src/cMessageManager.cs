/*
 * Routes battle and interface feedback onto the scene's canvas through a singleton. Floating
 * damage, heal and status texts are spawned as prefabs over a combatant's world position and
 * tracked in a list, so IsClear can report when none remain. Monster messages wait in a queue that
 * Update releases one at a time, spaced by cConstants.MessageDelay, to a cMessageDisplay. That
 * display also takes big messages, achievements, dialogue, requesters and name input directly.
 * Each scene load rebuilds the display and the attack-name banner under the object tagged Canvas,
 * and most forwarding methods need that to have happened first.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class cMessageManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static cMessageManager Instance;

    public GameObject mMessageTextObj;
    public GameObject mAttackNameObj;
    /// <summary>
    /// This field and the text below are overwritten with the spawned banner's components in
    /// OnLevelWasLoaded, so Inspector values only last until a scene with a Canvas loads.
    /// </summary>
    public Animator mAttackNameAnimator;
    public TextMeshProUGUI mAttackNameText;
    public GameObject mDamageTextObj;
    public GameObject mStatusTextObj;
    public RectTransform mCanvasTransform;
    public GameObject mMessageDisplayObj;
    /// <summary>
    /// Live floating texts. IsClear reports empty only after each entry has left through
    /// RemoveDamage, or all at once through StartGame.
    /// </summary>
    List<cDamageText> mDamageTextList;    
    public Color mDamageColour;
    public Color mStatusColour;
    public Color mHealColour;
    public Color mDefaultColour;

    /// <summary>
    /// Localised status names indexed by the integer value of cStatusEffect.eType, filled by
    /// GetStatusStrings.
    /// </summary>
    public string[] mStatusString;

    public GameObject mMessageMonsterBase;
    public GameObject mMessageMonsterObj;

    /// <summary>
    /// Created in OnLevelWasLoaded and null until a scene with a Canvas-tagged object has loaded.
    /// </summary>
    cMessageDisplay mMessageDisplay;

    public struct sMessage
    {
        public sMessage(string zText, Sprite zIcon = null)
        {
            mText = zText;
            mIcon = zIcon;
        }

        public string mText;
        public Sprite mIcon;
    }

    List<sMessage> mMessageQueue;
    /// <summary>
    /// Seconds left before the next queued message may show. It only counts down while the queue
    /// holds something, so a leftover wait carries over to the next message queued.
    /// </summary>
    float mTimer;
    public Sprite[] mQuestStampSprite; 
    public List<cDialogueData> mDialogueList;

    cBackfire mBackfire;

    void Awake()
    {
        // The lists are created in Awake so that Add calls made from other components' Start find
        // them ready.
        Instance = this;
        mDamageTextList = new List<cDamageText>();
        mMessageQueue = new List<sMessage>();
        mDialogueList = new List<cDialogueData>();
    }

    // Use this for initialization
    void Start()
    {
        // Needs cText.Instance to be set, since every status name passes through Translate.
        GetStatusStrings();
    }

    // Update is called once per frame
    void Update()
    {
        // Message
        if (mMessageQueue.Count > 0)
        {
            mTimer -= Time.deltaTime;
            if (mTimer <= 0)
            {
                // Only one message leaves per frame, even if the timer has fallen more than a full
                // delay behind.
                mMessageDisplay.AddMessage(mMessageQueue[0]);
                mMessageQueue.RemoveAt(0);
                // Topping up rather than resetting keeps the spacing steady. With a delay of 0.5
                // and a frame that ends the wait at -0.1, the next message follows 0.4 seconds
                // later.
                mTimer += cConstants.MessageDelay;
            }
        }
    }

    public void AddBigMessage(string zText)
    {
        mMessageDisplay.AddBigMessage(zText);
    }

    public void Attack(string zName)
    {
        AddMonsterMessage(zName);
    }

    /// <summary>
    /// Uses the banner components cached in OnLevelWasLoaded. The two icons take the sprites of the
    /// first two entries of cSpellBook.Instance.mBackfireElement, so that array needs at least two
    /// entries.
    /// </summary>
    public void Backfire(string zText)
    {
        cText.Instance.SetString(mAttackNameText, zText, false);
        mAttackNameAnimator.Play("Backfire Appear");
        mBackfire.mIcon[0].sprite = cGlyphManager.Instance.GetSprite(cSpellBook.Instance.mBackfireElement[0]);
        mBackfire.mIcon[1].sprite = cGlyphManager.Instance.GetSprite(cSpellBook.Instance.mBackfireElement[1]);
    }

    /// <summary>
    /// Parents to the canvas with worldPositionStays false, so the text takes the canvas's local
    /// layout. AddHeal differs only in the colour passed.
    /// </summary>
    public void AddDamage(cDude zDude, string zDamageText)
    {
        GameObject lObj = GameObject.Instantiate(mDamageTextObj);
        lObj.transform.SetParent(mCanvasTransform, false);
        cDamageText lDamage = lObj.GetComponent<cDamageText>();
        lDamage.Init(zDude.transform.position, zDamageText, Instance.mDamageColour, 40);
        mDamageTextList.Add(lDamage);
    }

    public void AddHeal(cDude zDude, string zHealText)
    {
        GameObject lObj = GameObject.Instantiate(mDamageTextObj);
        lObj.transform.SetParent(mCanvasTransform, false);
        cDamageText lDamage = lObj.GetComponent<cDamageText>();
        lDamage.Init(zDude.transform.position, zHealText, Instance.mHealColour, 40);
        mDamageTextList.Add(lDamage);
    }

    /// <summary>
    /// Text is looked up by the type's integer value, and the icon comes from
    /// cStatusEffectManager's sprite array at the same index. For countdown, the turn count
    /// replaces the name: a current duration of 2 reads "2", or "3" when zbApply is true.
    /// </summary>
    public void AddStatus(cDude zDude, cStatusEffect.eType zType, bool zbApply = false)
    {
        GameObject lObj = GameObject.Instantiate(mStatusTextObj);
        lObj.transform.SetParent(mCanvasTransform, false);
        cDamageText lDamage = lObj.GetComponent<cDamageText>();
        string lString = mStatusString[(int)zType];
        if (zType == cStatusEffect.eType.countdown)
        {
            int lDuration = zDude.GetStatusDuration(cStatusEffect.eType.countdown);
            if (zbApply)
            {
                lDuration++;
            }
            lString = lDuration.ToString();
        }
        lDamage.Init(zDude.transform.position, lString, cStatusEffectManager.Instance.mStatusEffectSprite[(int)zType], 20);
        mDamageTextList.Add(lDamage);
    }

    public void AddStatus(cDude zDude, string zText, Sprite zIcon)
    {
        GameObject lObj = GameObject.Instantiate(mStatusTextObj);
        lObj.transform.SetParent(mCanvasTransform, false);
        cDamageText lDamage = lObj.GetComponent<cDamageText>();
        lDamage.Init(zDude.transform.position, zText, zIcon, 20);
        mDamageTextList.Add(lDamage);
    }


    /// <summary>
    /// Shows an Immune or Resist label with the icon of the status that did not take, through the
    /// free-text AddStatus overload.
    /// </summary>
    public void Resist(cDude zDude, cStatusEffect.eType zType, bool zbImmune = false)
    {
        if (zbImmune)
        {
            AddStatus(zDude, cText.Instance.Translate("uiImmune"), cStatusEffectManager.Instance.mStatusEffectSprite[(int)zType]);
        }
        else
        {
            AddStatus(zDude, cText.Instance.Translate("uiResist"), cStatusEffectManager.Instance.mStatusEffectSprite[(int)zType]);
        }
    }

    public void AddMonsterMessage(string zText)
    {
        mMessageQueue.Add(new sMessage(zText));
    }

    public void AddMonsterMessage(string zText, Sprite zIcon)
    {
        mMessageQueue.Add(new sMessage(zText, zIcon));
    }

    public bool IsClear()
    {
        if(mDamageTextList.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Entries leave the list only here or in StartGame, so a text that never calls this keeps
    /// IsClear false.
    /// </summary>
    public void RemoveDamage(cDamageText zDamage)
    {
        mDamageTextList.Remove(zDamage);
    }

    public void GetStatusStrings()
    {
        // One slot per status type. Slots with no matching case stay null.
        mStatusString = new string[(int)cStatusEffect.eType.numStatusEffects];
        // Walks every enum value below numStatusEffects and maps each one to its translation key.
        for (int i = 0; i < (int)cStatusEffect.eType.numStatusEffects; i++)
        {
            switch ((cStatusEffect.eType)i)
            {
                case cStatusEffect.eType.blind:
                    mStatusString[i] = cText.Instance.Translate("statusBlind");
                    break;
                case cStatusEffect.eType.gravity:
                    mStatusString[i] = cText.Instance.Translate("statusGravity");
                    break;
                case cStatusEffect.eType.burn:
                    mStatusString[i] = cText.Instance.Translate("statusBurn");
                    break;
                case cStatusEffect.eType.freeze:
                    mStatusString[i] = cText.Instance.Translate("statusFreeze");
                    break;
                case cStatusEffect.eType.stun:
                    mStatusString[i] = cText.Instance.Translate("statusStun");
                    break;
                case cStatusEffect.eType.sleep:
                    mStatusString[i] = cText.Instance.Translate("statusSleep");
                    break;
                case cStatusEffect.eType.root:
                    mStatusString[i] = cText.Instance.Translate("statusRoot");
                    break;
                case cStatusEffect.eType.pressure:
                    mStatusString[i] = cText.Instance.Translate("statusPressure");
                    break;
                case cStatusEffect.eType.poison:
                    mStatusString[i] = cText.Instance.Translate("statusPoison");
                    break;
                case cStatusEffect.eType.bleed:
                    mStatusString[i] = cText.Instance.Translate("statusBleed");
                    break;
                case cStatusEffect.eType.constrict:
                    mStatusString[i] = cText.Instance.Translate("statusConstrict");
                    break;
                case cStatusEffect.eType.confuse:
                    mStatusString[i] = cText.Instance.Translate("statusConfuse");
                    break;
                case cStatusEffect.eType.infect:
                    mStatusString[i] = cText.Instance.Translate("statusInfect");
                    break;
                case cStatusEffect.eType.petrify:
                    mStatusString[i] = cText.Instance.Translate("statusPetrify");
                    break;
                case cStatusEffect.eType.regen:
                    mStatusString[i] = cText.Instance.Translate("statusRegen");
                    break;
                case cStatusEffect.eType.curse:
                    mStatusString[i] = cText.Instance.Translate("statusCurse");
                    break;
                case cStatusEffect.eType.rage:
                    mStatusString[i] = cText.Instance.Translate("statusRage");
                    break;
                case cStatusEffect.eType.protection:
                    mStatusString[i] = cText.Instance.Translate("statusProtection");
                    break;
                case cStatusEffect.eType.theft:
                    mStatusString[i] = cText.Instance.Translate("statusTheft");
                    break;
                case cStatusEffect.eType.countdown:
                    mStatusString[i] = cText.Instance.Translate("statusCountdown");
                    break;
            }
        }
    }

    /// <summary>
    /// Progress is saved straight after the achievement is handed to the display.
    /// </summary>
    public void AddAchievement(string zName, string zInfo, int zReward)
    {
        mMessageDisplay.AddAchievement(zName, zInfo, zReward);
        cProgressManager.Instance.SaveProgress();
    }

    /// <summary>
    /// Unity callback on each scene load. It instantiates a new display and banner each time. When
    /// no Canvas-tagged object is found, the cached references are left unchanged.
    /// </summary>
    void OnLevelWasLoaded(int zLevel)
    {
        // Find canvas object
        GameObject lObj = GameObject.FindGameObjectWithTag("Canvas");
        if (lObj != null)
        {
            mCanvasTransform = lObj.GetComponent<RectTransform>();
            lObj = GameObject.Instantiate(mMessageDisplayObj);
            lObj.transform.SetParent(mCanvasTransform, false);
            mMessageDisplay = lObj.GetComponent<cMessageDisplay>();
            lObj = GameObject.Instantiate(mAttackNameObj);
            lObj.transform.SetParent(mCanvasTransform, false);
            // The text is searched for in children, while the Animator and cBackfire must sit on
            // the banner's root.
            mAttackNameText = lObj.GetComponentInChildren<TextMeshProUGUI>();
            mAttackNameAnimator = lObj.GetComponent<Animator>();
            mBackfire = lObj.GetComponent<cBackfire>();
        }
    }

    /// <summary>
    /// Empties the tracking list without destroying the text objects, so IsClear turns true at
    /// once.
    /// </summary>
    public void StartGame()
    {
        mDamageTextList.Clear();
    }

    public void AddDialogue(cDialogueData zDialogueData)
    {
        mMessageDisplay.AddDialogue(zDialogueData);
    }

    public void AddRequester(cMessageDisplay.eRequesterType zType)
    {
        mMessageDisplay.AddRequester(zType);
    }

    /// <summary>
    /// The only forwarder that checks for a missing display; the others expect OnLevelWasLoaded to
    /// have created it.
    /// </summary>
    public void BlockInput(bool zbEnable)
    {
        if(mMessageDisplay != null)
        {
            mMessageDisplay.BlockInput(zbEnable);
        }
    }

    public bool IsDialogueDisplayed()
    {
        return mMessageDisplay.mbDialogue;
    }

    public void AddNameInput(string zName)
    {
        mMessageDisplay.AddNameInput(zName);
    }
}
