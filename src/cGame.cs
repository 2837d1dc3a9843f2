/*
 * Runs a turn-based battle between the player and waves of monsters on a glyph board as a phase
 * state machine. SetPhase does the one-time entry work for a phase, such as generating the board,
 * ordering monster turns or granting rewards, and some of its cases call SetPhase again straight
 * away. Update polls each frame for the conditions that move the current phase on. During
 * playerInput, PlayerInput turns touch drags into an ordered list of linked glyphs and, on
 * release, parses that list into a spell, a backfire or nothing. mTimer is one countdown shared by
 * several phases, and what it means depends on mPhase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using TMPro;

/// <summary>
/// Scene-level battle controller. Awake publishes it through the static Instance, which this class
/// itself also uses in the playerItem case.
/// </summary>
public class cGame : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if more than one cGame wakes, the last one to wake is the one held
    /// here.
    /// </summary>
    public static cGame Instance;
    
    /// <summary>
    /// Glyphs in the current drag, in selection order. Each entry after the first was in the
    /// previous entry's mLinks when it was added, and no glyph appears twice. The count is capped
    /// by mMaxSpellLength. The list survives a cast so that flipGlyphs can act on the same glyphs,
    /// and it is cleared when playerInput is entered, on a single-glyph release and by CheatKill.
    /// </summary>
    private List<cGlyph> mCastList;
    public Text mDebugText;

    /// <summary>
    /// A normal round runs playerStatus, playerInput, playerAttack, flipGlyphs and monsterStart,
    /// then monsterStatus, monsterInput, monsterAttack and playerHit once per monster, then back to
    /// playerStatus. monstersAppear sits between waves, and victory, defeat, endlessResults and
    /// aftermath end the battle.
    /// </summary>
    public enum ePhase
    {
        createBoard,
        playerAppear,
        monstersAppear,
        playerStatus,
        playerInput,               
        playerAttack,
        playerItem,
        flipGlyphs,
        monsterHit,
        monsterStart,
        monsterStatus,
        monsterInput,
        monsterAttack,
        playerHit,
        victory,
        defeat,
        endlessResults,
        aftermath
    }
	
	/// <summary>
	/// Written by SetPhase. Because SetPhase can recurse, the value left here is the last phase
	/// entered in the chain.
	/// </summary>
	public ePhase mPhase;
    /// <summary>
    /// Shared countdown. PlayerInput sets 1.0 after a backfire and 0.1 after an unparsed spell,
    /// holding off input in playerInput. playerItem and flipGlyphs use 0.1, victory and defeat use
    /// 3.0, endlessResults sets 0.5, and aftermath uses a positive value as a run-once flag.
    /// </summary>
    private float mTimer;

    /// <summary>
    /// The monster whose turn it is, taken from NextMonster on entry to monsterStatus. A null here
    /// makes Update re-enter monsterStatus to fetch the next one.
    /// </summary>
    private cDude mCurrentMonster;

    /// <summary>
    /// Index 0 and 1 mirror cSpellBook.mPrevElement[0] and [1]. UpdateChainDisplay fills them in
    /// and dims empty slots.
    /// </summary>
    public Image[] mPrevElement; // GUI headers for chain function
    public Image[] mOppositeElement;
    public TextMeshProUGUI mChainText;

    public TextMeshProUGUI mWaveText; // GUI headers for status displays
    public TextMeshProUGUI mScoreText;

    public ParticleSystem mCastingEffect;
    public Button mOptionsButton, mInventoryButton, mFamiliarBreakButton, mLimitBreakButton;

    public GameObject mHUD;
    private List<GameObject> mHUDObjList;
    
    // doomsday
    public GameObject mDoomsdayObj;
    /// <summary>
    /// Clock hand that is rotated each frame by the ratio of remaining to starting doomsday time.
    /// </summary>
    public GameObject mDoomsdayTimerObj;
    /// <summary>
    /// Seconds left on the doomsday clock. It counts down only during playerInput while no
    /// dialogue, options screen or inventory is open.
    /// </summary>
    private float mDoomsdayTimer;
    /// <summary>
    /// The starting value of mDoomsdayTimer, kept so the clock and GetThreatLevel can use remaining
    /// time as a 0–1 ratio.
    /// </summary>
    private float mDoomsdayStartTimer;
    /// <summary>
    /// Latched true once the clock reaches zero. After that, DoomsdayDamage is called on every
    /// playerInput frame that the clock block runs.
    /// </summary>
    private bool mbDoomsdayDamage;
    public GameObject mSpellMap;
    public GameObject mDoomsdaySparkObj;
    /// <summary>
    /// The hand's rotation at board creation, which stands for a full clock. The hand slerps toward
    /// identity as time runs out.
    /// </summary>
    private Quaternion mDoomsdayRot;
    /// <summary>
    /// Set only when a doomsday quest creates the board. It gates the clock, its tutorial and the
    /// doomsday part of GetThreatLevel.
    /// </summary>
    private bool mbDoomsday;

    public GameObject mBanner;
    public SpriteRenderer mBackground;
    public GameObject mTargetCursorObj;
    /// <summary>
    /// The live cursor instance. It is destroyed before a new one is placed, so at most one cursor
    /// is created from here at a time.
    /// </summary>
    private GameObject mTargetCursor;
    /// <summary>
    /// Set by tapping an occupied ground tile, or defaulted to the first monster when playerInput
    /// is entered. Single-target spells hit it, and fall back to cMonsterManual.GetTarget only when
    /// it is null.
    /// </summary>
    public cDude mTargetMonster; // monster being targeted
    public GameObject mVictoryObj;
    public GameObject mDefeatObj;

    // familiar break info GUI
    public Image mFamiliarBreakImage;
    public Image mFamiliarBreakOverlay;
    public GameObject mFamiliarBreakActiveEffect;

    public Image mLimitBreakImage;
    public Image mLimitBrakeImageOverlay;
    public GameObject mLimitBreakActiveEffect;

    // endless mode score
    private int mScore;
    /// <summary>
    /// mScore is the number currently shown, and it chases cPlayer.mScore in UpdateScore.
    /// </summary>
    public cMessage[] mHighScore;
    /// <summary>
    /// Paces UpdateScore so the score moves at most one step every 0.05 seconds.
    /// </summary>
    private float mScoreTimer;

    public Animator mBossFightIntroAnimator;
    /// <summary>
    /// Hashes are computed once in Start so each trigger call skips the string lookup.
    /// </summary>
    private int mIntroHash;
    public Animator mChainAnimator;
    private int mChainHash;

    /// <summary>
    /// Slow-motion state. Impact sets mTimestep to 0 and mTimestepRestore to a rate. While
    /// mTimestep is below 1, Update adds Time.deltaTime times that rate, clamps the result to 0–1
    /// and writes it to Time.timeScale.
    /// </summary>
    private float mTimestep, mTimestepRestore;

    public Animator mGameAnimator;
    private int mInputOnHash;
    private int mInputOffHash;

    /// <summary>
    /// Used to dim previous-element icons whose slot is empty or repeats slot 0.
    /// </summary>
    private Color mHalfBlack;
    
    /// <summary>
    /// Accumulates unscaled time, so slow-motion from Impact does not shorten it. It is reported as
    /// TimeTaken in the quest analytics event.
    /// </summary>
    private float mGameTime;
    /// <summary>
    /// Set only by Flee. In defeat it forces the quest-failed path, even in endless quests that
    /// would otherwise show results.
    /// </summary>
    private bool mbFlee;

    public GameObject mStatusBreakEffectObj;
    /// <summary>
    /// Read in this class only by AddTutorials, which queues the StatusBreak tutorial while it is
    /// set.
    /// </summary>
    public bool mbStatusBreak;
    /// <summary>
    /// While true, GetThreatLevel reports 0, the most dangerous value.
    /// </summary>
    public bool mbBossSpawned;

    /// <summary>
    /// One icon per spell slot, refreshed by UpdateCurrentSpell. Slots at or beyond mMaxSpellLength
    /// are tinted grey.
    /// </summary>
    public Image[] mCurrentGlyphs;
    /// <summary>
    /// Taken from cPlayer.mSpellLength on each entry to playerInput, one lower while the player is
    /// confused. It caps mCastList and decides when the board greys out.
    /// </summary>
    private int mMaxSpellLength;

    /// <summary>
    /// Glyphs being hinted at during playerInput. It is replaced by HighlightGlyphs and cleared on
    /// entering monsterStart, and an empty list switches the hint display off.
    /// </summary>
    private List<cGlyph> mHighlightGlyphList;
    /// <summary>
    /// True plays each hint glyph in turn with a moving pointer. False pulses all of them together
    /// once a second.
    /// </summary>
    private bool mbHighlightSequence;
    private float mHighlightTimer;
    /// <summary>
    /// Next glyph in a sequence hint to play. It wraps back to 0 after the last glyph.
    /// </summary>
    private int mHighlightIndex;
    public GameObject mPointerObj;
    private SpriteRenderer mPointer;

    // Use this for initialization
    void Awake()
    {
        // Publishes this component before any Start runs, so other objects' Start methods can
        // reach it.
        Instance = this;
        mCastList = new List<cGlyph>();
        mHUDObjList = new List<GameObject>();
        // A timestep of 1 means normal speed, so Update's slow-motion recovery stays idle until
        // Impact is called.
        mTimestep = 1f;
        mTimestepRestore = 1f;

        mHalfBlack = new Color(0.0f, 0.0f, 0.0f, 0.5f);

        // Fetched while mPointerObj is still active. The pointer is then hidden until a sequence
        // hint shows it.
        mPointer = mPointerObj.GetComponentInChildren<SpriteRenderer>();
        mPointerObj.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Generates the board and sets up doomsday and the wave text. Update then waits for
        // IsBoardReady before the player appears.
        SetPhase(ePhase.createBoard);

        GameObject logicObj = GameObject.FindGameObjectWithTag("Logic");
        // FindGameObjectWithTag returns null when no object carries the tag, so the scene needs an
        // object tagged Logic for this call to succeed.
        logicObj.SendMessage("StartGame");

        // Load the quest banner as the top title
        TextMeshProUGUI banner = mBanner.GetComponentInChildren<TextMeshProUGUI>();
        cText.Instance.SetString(banner, cQuestManager.Instance.mQuestName);

        // load relevant info from quest
        Image bannerImage = mBanner.GetComponentInChildren<Image>();
        // The quest's environment enum, cast to int, indexes both arrays, so each array needs an
        // entry for every environment value.
        bannerImage.sprite = cMonsterManual.Instance.mEnvironmentBanner[(int)cQuestManager.Instance.mQuest.mEnvironment];
        mBackground.color = cMonsterManual.Instance.mEnvironmentColour[(int)cQuestManager.Instance.mQuest.mEnvironment];

        // The score text stays blank until UpdateScore first writes a value.
        cText.Instance.SetString(mScoreText, string.Empty);
        mScore = 0;

        // set the masks on the familiar break gui
        Sprite icon = cFamiliarManager.Instance.GetIcon(cPlayer.Instance.mFamiliarType);
        mFamiliarBreakImage.sprite = icon;
        mFamiliarBreakOverlay.sprite = icon;

        // animator hash values
        mIntroHash = Animator.StringToHash("Intro");
        mChainHash = Animator.StringToHash("Chain");
                
 	    // Relies on child order: the first three TextMeshProUGUI components under the intro
 	    // animator receive the three intro words.
 	    TextMeshProUGUI[] introTexts = mBossFightIntroAnimator.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        cText.Instance.SetString(introTexts[0], cText.Instance.Translate("uiBoss"));
        cText.Instance.SetString(introTexts[1], cText.Instance.Translate("uiFight"));
        cText.Instance.SetString(introTexts[2], cText.Instance.Translate("uiYeah"));

        mInputOnHash = Animator.StringToHash("Input On");
        mInputOffHash = Animator.StringToHash("Input Off");

        UpdateChainDisplay();
        
        // disable combo gui elements if its an old character
        if (cPlayer.Instance.mbComboSpells == false)
        {
            mPrevElement[1].gameObject.SetActive(false);
            mOppositeElement[1].gameObject.SetActive(false);
        }
        mPrevElement[0].sprite = cGlyphManager.Instance.GetSprite(cGlyph.eType.air);
        mPrevElement[1].sprite = cGlyphManager.Instance.GetSprite(cGlyph.eType.air);
        
        cAudio.Instance.PlayMusic(cAudio.eMusic.inGame);

        // HighlightGlyphs may already have created the list before Start runs, so it is only
        // created here when still null.
        if (mHighlightGlyphList == null)
        {
            mHighlightGlyphList = new List<cGlyph>();
        }

        cPlayer.Instance.mbFlee = false;
    }

    void Update()
    {
        // Unscaled, so slow-motion or a paused time scale does not distort the reported play time.
        mGameTime += Time.unscaledDeltaTime;

        // return timestep to normal
        if (mTimestep < 1.0f)
        {
            // Clamp01 keeps the scale within 0–1 so it cannot overshoot normal speed.
            mTimestep = Mathf.Clamp01(mTimestep + Time.deltaTime * mTimestepRestore);
            Time.timeScale = mTimestep;
        }

        // Each case only polls for the condition that ends the current phase. Entry work lives in
        // SetPhase.
        switch (mPhase)
        {
            case ePhase.createBoard:
                if (cBoard.Instance.IsBoardReady() == true)
                {
                    SetPhase(ePhase.playerAppear);
                }
                break;
            case ePhase.playerAppear:
                if (cPlayer.Instance.mDude.mState == cDude.eState.idle)
                {
                    SetPhase(ePhase.monstersAppear);
                }
                break;
            case ePhase.monstersAppear:
                if (cQuestManager.Instance.mbSpawning == false && cMonsterManual.Instance.AllMonstersReady() == true)
                {
                    SetPhase(ePhase.playerStatus);
                }
                break;
            case ePhase.playerStatus:
                if (cPlayer.Instance.mDude.mState == cDude.eState.idle)
                {
                    // A missed turn is consumed here. The flag is cleared and the player's input
                    // phase is skipped entirely.
                    if (cPlayer.Instance.mDude.mbMissTurn == true)
                    {
                        cPlayer.Instance.mDude.mbMissTurn = false;
                        SetPhase(ePhase.monsterStart);
                    }
                    else
                    {
                        SetPhase(ePhase.playerInput);
                    }
                }
                break;
            case ePhase.playerInput:
                
                // A positive timer here means a backfire or unparsed spell has just happened.
                // Input is ignored until it runs out, and then flipGlyphs ends the turn, so a
                // failed cast still costs the turn.
                if (mTimer > 0.0f)
                {
                    mTimer -= Time.deltaTime;

                    if (mTimer <= 0.0f)
                    {
                        SetPhase(ePhase.flipGlyphs);
                    }
                }
                else
                {
                    // handle doomsday timer and damage based on time remaining
                    if (mbDoomsday == true && cMessageManager.Instance.IsDialogueDisplayed() == false && cOptionsScreen.Instance.mbActive == false && cInventory.Instance.mbActive == false)
                    {
                        // Counts down only until the clock first reaches zero. Crossing zero
                        // latches damage mode, shows the spark and plays the doom sound once.
                        if (mDoomsdayTimer > 0.0f && mbDoomsdayDamage == false)
                        {
                            mDoomsdayTimer -= Time.deltaTime;

                            if (mDoomsdayTimer <= 0.0f)
                            {
                                mbDoomsdayDamage = true;
                                mDoomsdaySparkObj.SetActive(true);
                                cAudio.Instance.PlayClip(cAudio.eSound.doom, false);
                            }
                        }

                        if (mbDoomsdayDamage == true)
                        {
                            // A true return is treated as the player's death: the player dies, the
                            // board greys and the battle is lost by time.
                            if (cPlayer.Instance.mDude.DoomsdayDamage() == true)
                            {
                                cPlayer.Instance.mDude.SetState(cDude.eState.dying);
                                cPlayer.Instance.mLastDeathType = cPlayer.eDeathType.time;
                                cBoard.Instance.GreyOutGlyphs(true);
                                SetPhase(ePhase.defeat);
                            }
                        }

                        // The ratio falls from 1 at the start to 0 at expiry. With 30 of 60
                        // seconds left it is 0.5, so the hand sits halfway between identity and
                        // the starting rotation. Slerp clamps t, so a slightly negative timer is
                        // harmless.
                        float scalar = mDoomsdayTimer / mDoomsdayStartTimer;
                        mDoomsdayTimerObj.transform.localRotation = Quaternion.Slerp(Quaternion.identity, mDoomsdayRot, scalar);
                    }

                    // no monsters left, end the player's turn
                    if (cMonsterManual.Instance.mMonsterList.Count == 0)
                    {
                        EnableExtraInputButtons(false);
                        cBoard.Instance.GreyOutGlyphs(true);
                        SetPhase(ePhase.monsterStart);
                    }

                    // Hints pause while a pop-up is shown, and the timer does not advance during
                    // that time.
                    if (mHighlightGlyphList.Count > 0 && cMessageDisplay.Instance.IsPopUp() == false)
                    {
                        mHighlightTimer -= Time.deltaTime;
                        if (mHighlightTimer <= 0.0f)
                        {
                            // if we are highlighting a sequence, play only one glyph's effect at a time
                            if (mbHighlightSequence == true)
                            {
                                // Sequence mode plays one glyph's effect every 0.5 seconds. The
                                // index advances after playing and wraps to 0 past the last glyph.
                                mHighlightGlyphList[mHighlightIndex++].mHighlightEffect.Play();
                                if (mHighlightIndex >= mHighlightGlyphList.Count)
                                {
                                    mHighlightIndex = 0;
                                }
                                mHighlightTimer = 0.5f;
                            }
                            else // play all the effects at the same time
                            {
                                foreach (cGlyph glyph in mHighlightGlyphList)
                                {
                                    glyph.mHighlightEffect.Play();
                                }
                                // Group mode pulses every glyph together once a second.
                                mHighlightTimer = 1.0f;
                            }
                        }

                        // set the pointer position, rotation
                        if (mbHighlightSequence == true)
                        {
                            mPointerObj.SetActive(true);
                            // The timer runs from 0.5 down to 0, so scalar runs from 1 to 0.
                            // Lerp(posB, posA, scalar) therefore carries the pointer from the
                            // glyph at mHighlightIndex to the next one. With 0.25 seconds left it
                            // sits at the midpoint.
                            float scalar = mHighlightTimer * 2.0f;
                            if (mHighlightIndex < mHighlightGlyphList.Count - 1)
                            {
                                mPointer.color = Color.white;
                                Vector3 posA = mHighlightGlyphList[mHighlightIndex].transform.position;
                                Vector3 posB = mHighlightGlyphList[mHighlightIndex + 1].transform.position;
                                Vector3 lerpPos = Vector3.Lerp(posB, posA, scalar);
                                mPointerObj.transform.position = lerpPos;
                            }
                            else
                            {
                                // At the last glyph there is no next position, so the pointer
                                // fades out instead of moving.
                                mPointer.color = Color.Lerp(Color.clear, Color.white, scalar);
                            }
                        }
                    }

                    // player requires input
                    PlayerInput();
                }
                break;
            case ePhase.playerAttack:
                // animation
                if (AllClear() == true)
                {
                    SetPhase(ePhase.flipGlyphs);
                }
                break;
            case ePhase.playerItem:
                // The 0.1 second timer set on entry must run out before AllClear can pass, so
                // using an item always takes at least that long before input reopens.
                mTimer -= Time.deltaTime;
                if(AllClear() == true)
                {
                    Instance.SetPhase(ePhase.playerInput);
                }
                break; 
            case ePhase.monsterHit:
                // Waits for attacks to finish and everything to settle before the monsters' turn
                // begins.
                if (cAttackManager.Instance.AllAttacksComplete() == true && AllClear() == true)
                {
                    SetPhase(ePhase.monsterStart);
                }
                break;
            // Nothing is polled here because SetPhase(monsterStart) immediately enters
            // monsterStatus, so mPhase does not stay on monsterStart.
            case ePhase.monsterStart:
                break;
            case ePhase.monsterStatus:
                // a monster has taken their turn, move on to the next monster
                if (mCurrentMonster != null)
                {
                    if (mCurrentMonster.mState == cDude.eState.idle)
                    {
                        SetPhase(ePhase.monsterInput);
                    }
                }
                else
                {
                    // Re-entering monsterStatus asks NextMonster for another monster. A destroyed
                    // Unity object also compares equal to null here.
                    SetPhase(ePhase.monsterStatus);
                }
                break;
            case ePhase.monsterInput:
                if (mCurrentMonster != null)
                {
                    // The monster acts only after the player is idle, messages are clear and
                    // effects have finished. An attack state leads to monsterAttack, while idle
                    // means the monster passed and the next one is fetched.
                    if (cPlayer.Instance.mDude.mState == cDude.eState.idle && cMessageManager.Instance.IsClear() == true && cEffectManager.Instance.AllEffectsFinished() == true)
                    {
                        if (mCurrentMonster.mState == cDude.eState.attack)
                        {
                            SetPhase(ePhase.monsterAttack);
                        }
                        else if (mCurrentMonster.mState == cDude.eState.idle)
                        {
                            // we need to skip a monster's turn
                            SetPhase(ePhase.monsterStatus);
                        }
                    }
                }
                else
                {
                    SetPhase(ePhase.monsterStatus);
                }
                break;
            case ePhase.monsterAttack:
                // reach the impact frame..
                if (cAttackManager.Instance.AllAttacksComplete() == true)
                {
                    SetPhase(ePhase.playerHit);
                }
                break;
            case ePhase.playerHit:
                // A missing player object means defeat. Otherwise the code waits for the player to
                // be idle, then returns to the player when AllMonstersReady is true, or else lets
                // the next monster act.
                if (cPlayer.Instance.mDude != null)
                {
                    if (cPlayer.Instance.mDude.mState == cDude.eState.idle)
                    {
                        if (cMonsterManual.Instance.AllMonstersReady() == true)
                        {
                            SetPhase(ePhase.playerStatus);
                        }
                        else
                        {
                            SetPhase(ePhase.monsterStatus);
                        }
                    }
                }
                else
                {
                    SetPhase(ePhase.defeat);
                }
                break;
            case ePhase.victory:
                // Counts down the 3 seconds set on entry. A boss end text plays only when the
                // quest flags it and the player completed a new quest; otherwise the results
                // screen loads.
                if (mTimer > 0.0f)
                {
                    mTimer -= Time.deltaTime;
                    if (mTimer <= 0.0f)
                    {
                        if (cQuestManager.Instance.mbEndText == true && cPlayer.Instance.mbCompletedNewQuest == true)
                        {
                            SetPhase(ePhase.aftermath);
                        }
                        else
                        {
                            FinishQuestAnalytics(true);                            
                            cTransitionManager.Instance.LoadLevel("Results Screen");
                        }
                    }
                }
                break;
            case ePhase.defeat:
                // After the 3 second defeat delay, an endless quest that was not fled from shows
                // the score count-up. Any other loss clears quest XP and records a failed quest
                // before leaving the battle.
                if (mTimer > 0.0f)
                {
                    mTimer -= Time.deltaTime;
                    if (mTimer <= 0.0f)
                    {
                        if (cQuestManager.Instance.mQuest.mbEndless == true && mbFlee == false)
                        {
                            SetPhase(ePhase.endlessResults);
                        }
                        else
                        {
                            cPlayer.Instance.mQuestXP = 0;
                            cProgressManager.Instance.FailQuest();
                            FinishQuestAnalytics(false);
                            cTransitionManager.Instance.LoadLevel("Obvitix");
                        }
                    }
                }
                break;
            case ePhase.flipGlyphs:
                mTimer -= Time.deltaTime;
                // Needs both the 0.1 second delay from entry and the board to report ready after
                // the flip.
                if (mTimer <= 0.0f && cBoard.Instance.IsBoardReady() == true)
                {
                    SetPhase(ePhase.monsterStart);
                }
                break;
            // mTimer is set on entry but not counted here, so this phase has no exit in this
            // class.
            case ePhase.endlessResults:
                // only proceed after the score has reached the player score
                break;
            case ePhase.aftermath:
                // if end text hasn't finished, return to map on tap
                if (cMessageDisplay.Instance.mbDialogue == false && mTimer > 0.0f)
                {
                    FinishQuestAnalytics(true);
                    cTransitionManager.Instance.LoadLevel("Results Screen");                    
                    mTimer = -1.0f;
                }
                break;
        }

        // Runs in every phase, so the displayed score keeps counting up during results and
        // transitions.
        UpdateScore();
    }
    
    // only call this function when they are allowed to select glyphs
    private void PlayerInput()
    {        
        // don't allow player input if dialogue is showing up
        if (cMessageDisplay.Instance.mbBlockInput == true)
        {
            return;
        }

        RaycastHit hit;
        // detect a tap for the target monster
        if (cTouch.Instance.mbTap == true && cInventory.Instance.mbActive == false)
        {            
            // The tap is ray-cast from mHoldPos, the same touch position used for holds.
            Ray tapRay = Camera.main.ScreenPointToRay(cTouch.Instance.mHoldPos);
            if (Physics.Raycast(tapRay, out hit) == true)
            {
                cGround ground = hit.collider.gameObject.GetComponent<cGround>();
                if (ground != null)
                {
                    if (ground.mbInUse == true)
                    {
                        // set the target monster, show the name is large font
                        mTargetMonster = ground.mDude;
                        mTargetMonster.DisplayName();

                        if (mTargetCursor != null)
                        {
                            // Only one target cursor exists at a time, placed on the tapped ground
                            // tile.
                            Destroy(mTargetCursor);
                        }
                        mTargetCursor = (GameObject)Instantiate(mTargetCursorObj, ground.transform.position, Quaternion.identity);
                    }
                }
            }
        }
        
        // for all holds on the glyphs
        if (cTouch.Instance.mbHold == true)
        {
            // The hint pointer is hidden as soon as the player starts dragging.
            mPointerObj.SetActive(false);

            Ray holdRay = Camera.main.ScreenPointToRay(cTouch.Instance.mHoldPos);
            if (Physics.Raycast(holdRay, out hit) == true)
            {              
                cGlyph glyph = hit.collider.gameObject.GetComponent<cGlyph>();
                // Glyphs with a non-zero mInvalid ignore drags entirely. They cannot be added and
                // cannot be used to step back.
                if (glyph != null && glyph.mInvalid == 0)
                {
                    // only add new glyphs if we havent hit the player's spell limit
                    // only add new glyphs if we havent got this glyph in our current list
                    // only add new glyphs if it is in a high state
                    if (!mCastList.Contains(glyph) && mCastList.Count < mMaxSpellLength && glyph.mState == cGlyph.eState.idle && glyph.mType != cGlyph.eType.stone)
                    {
                        mCastingEffect.Play();
                        cAudio.Instance.PlayClip(cAudio.eSound.glyphSelect, false);

                        // check we are adding a new valid glyph to an existing list
                        if (mCastList.Count > 0)
                        {
                            // A glyph that is not linked to the last selected glyph is silently
                            // ignored, which keeps the chain contiguous.
                            if (mCastList[mCastList.Count - 1].mLinks.Contains(glyph) == true)
                            {
                                mCastList.Add(glyph);
                                glyph.SetState(cGlyph.eState.selected);
                                
                                // if we reach the player's max spell length, restrict movement to connected glyphs
                                if(mCastList.Count == mMaxSpellLength)
                                {
                                    cBoard.Instance.GreyOutGlyphs(true);
                                }
                                UpdateCurrentSpell();
                                
                                // When the second glyph is added, the glyph one step past the
                                // first, on the side away from the second, is pulled toward the
                                // first by half a step. For example, with the first at (0,0) and
                                // the second at (1,0), the offset is (-1,0), so the glyph at
                                // (-1,0) is pulled by (0.5,0).
                                if(mCastList.Count == 2)
                                {
                                    Vector3 offset = mCastList[0].transform.position - mCastList[1].transform.position;
                                    cGlyph pullGlyph = cBoard.Instance.GetGlyphAtPos(mCastList[0].transform.position + offset);
                                    // The pull is cancelled only when the glyph's type is at or
                                    // after numElementTypes and it is also invalid.
                                    if (pullGlyph != null && pullGlyph.mType >= cGlyph.eType.numElementTypes && pullGlyph.mInvalid > 0)
                                    {
                                        pullGlyph = null;
                                    }
                                    if (pullGlyph != null)
                                    {
                                        pullGlyph.Pull(-offset * 0.5f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The first glyph of a drag starts the cast animation and closes the
                            // side buttons, which the single-glyph release reopens.
                            mCastList.Add(glyph);
                            glyph.SetState(cGlyph.eState.selected);
                            cPlayer.Instance.mDude.SetCastAnimation(true);
                            EnableExtraInputButtons(false);

                            UpdateCurrentSpell();
                        }
                    }
                    else if (mCastList.Count > 1 && mCastList[mCastList.Count - 2] == glyph)
                    {
                        mCastList[(mCastList.Count - 1)].SetState(cGlyph.eState.idle);
                        mCastList.Remove(mCastList[(mCastList.Count - 1)]);
                        // Dropping below the cap lifts the grey-out applied when the cap was
                        // reached.
                        cBoard.Instance.GreyOutGlyphs(false);
                        cAudio.Instance.PlayClip(cAudio.eSound.glyphSelect, false);

                        UpdateCurrentSpell();
                    }

                    // set the size of the shake effect of each selected glyph as the list grows
                    foreach (cGlyph g in mCastList)                    
                    {                        
                        // Shake grows with chain length: with 3 glyphs each shakes by 0.006, and
                        // with 5 glyphs by 0.01.
                        g.mShake = mCastList.Count * 0.002f;
                    }
                }
            }
        }

        // when we reach the end of the tap input
        if (cTouch.Instance.mbRelease == true)
        {
            // Two or more glyphs attempt a cast. A single glyph is a cancelled selection and does
            // not cost the turn.
            if (mCastList.Count > 1)
            {
                int burnCount = 0;
                // mPowerUps is reset and recounted for this cast. Each glyph whose mPowerUp is 2
                // is spent and adds one.
                cSpellBook.Instance.mPowerUps = 0;
                foreach (cGlyph glyph in mCastList)
                {
                    if (glyph.mbBurn == true)
                    {
                        burnCount++;
                    }
                    if (glyph.mPowerUp == 2) // powered up glyphs
                    {
                        glyph.mPowerUpEffect.Stop();
                        glyph.PowerUp(false, true);        
                        glyph.mPowerUpUseEffect.Play();
                        cSpellBook.Instance.mPowerUps++;
                    }
                }

                if (cSpellBook.Instance.mPowerUps > 0)
                {
                    cAudio.Instance.PlayClip(cAudio.eSound.powerUp, false);
                    cProgressManager.Instance.PowerUp(cSpellBook.Instance.mPowerUps);
                }

                // A null result is split into two cases. mbBackfire is read from the spell book
                // right after ParseSpell to tell a backfire from a chain that simply matched
                // nothing.
                cSpell spell = cSpellBook.Instance.ParseSpell(mCastList);
                if (spell != null)
                {
                    Debug.Log("Casting " + spell.name);

                    string spellName = cText.Instance.Translate(spell.name);
                    // The aftertouch count is appended to the shown name, so a value of 2 shows
                    // the name followed by "+2".
                    if (cSpellBook.Instance.mAftertouch > 0)
                    {
                        spellName += " +" + cSpellBook.Instance.mAftertouch;
                    }
                
                    // manage magy generation
                    foreach (cGlyph glyph in mCastList)
                    {
                        cGlyphManager.Instance.SpawnProjectileEffect(glyph);

                        // attempt to increment the summon meter if we used this element
                        if (cPlayer.Instance.mSummonElement != cGlyph.eType.numElementTypes && glyph.mType == cPlayer.Instance.mSummonElement)
                        {
                            cPlayer.Instance.mSummon++;
                        }
                    }
                    // The ready message is added on every cast while the meter is at or above the
                    // threshold, not only on the cast that reaches it.
                    if (cPlayer.Instance.mSummon >= cConstants.LimitBreak)
                    {
                        cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiLimitBreakReady"));
                    }

                    // prepare the attack object
                    GameObject attackObj = (GameObject)Instantiate(spell.mAttackObj);
                    cAttack attack = attackObj.GetComponent<cAttack>();

                    // spell damage modifiers                    
                    cSpellBook.Instance.AddAftertouch(attack);
                    attack.AddGearModifiers();

                    // look up the upgrade level from the original spell, adding bonus damage
                    int index = spell.mIndex;
                    Debug.Log("Spell " + spell.name + " index " + index);
                    // The bonus is per-spell. For example, an upgrade level of 2 at spell.mIndex
                    // adds twice SpellGemBonusDamage.
                    float bonus = cConstants.SpellGemBonusDamage * cSpellBook.Instance.mUpgradeLevel[index];
                    attack.AddBonusDamage(bonus);

                    // global bonus scalar for the attack
                    //   flat rage buff x #
                    //   bonus damage per player level
                    float damageMultiplier = cSpellBook.Instance.mMultiplier + cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.rage) * cConstants.DamageRage + (cPlayer.Instance.mLevel - 1) * cConstants.PlayerDamagePerLevel;
                    attack.SetMultiplier(damageMultiplier);

                    // either add a target or the whole board
                    if (attack.mbArea == true)
                    {
                        List<cDude> addList = cMonsterManual.Instance.GetAllTargets();
                        foreach (cDude target in addList)
                        {
                            attack.AddDefender(target);
                        }
                    }
                    else
                    {
                        // if we're not targeting anyone, use the default target
                        if (mTargetMonster != null)
                        {
                            attack.AddDefender(mTargetMonster);
                        }
                        else
                        {
                            attack.AddDefender(cMonsterManual.Instance.GetTarget());
                        }
                    }
                    attack.SetElement(cSpellBook.Instance.mPrevElement[0], cSpellBook.Instance.mPrevElement[1]);

                    // transition to the spell display just before the attack hits
                    cPlayer.Instance.mDude.SetAttack(attack);
                    cPlayer.Instance.mDude.SetState(cDude.eState.toAttack);
                    
                    // if this is not a summon sequence, hide the text box for the whole battle
                    if (spell.mSummonType != cGlyph.eType.numElementTypes)
                    {
                        cMessageManager.Instance.AddBigMessage(spellName);
                    }
                    else
                    {
                        cMessageManager.Instance.Attack(spellName);
                    }

                    // From here Update waits for AllClear before flipping glyphs and ending the
                    // turn.
                    SetPhase(ePhase.playerAttack);
                }
                else if (cSpellBook.Instance.mbBackfire == true)
                {
                    // convert the list to elemental damage in a rotation
                    cMessageManager.Instance.Backfire(cText.Instance.Translate("spellBackfire"));
                    
                    // damage gauge will show how much damage player just took, they take preview damage straight away
                    cBoard.Instance.InvalidateGlyphs(mCastList);
                    mTimer = 1.0f;

                    cAudio.Instance.PlayClip(cAudio.eSound.backfire, false);
                    // Backfire damage scales with chain length, so a 4-glyph backfire deals 4
                    // times BackfireDamage as pure damage.
                    cDamage damage = new cDamage(cDamage.eType.pure, cConstants.BackfireDamage * mCastList.Count);
                    cPlayer.Instance.mDude.Damage(damage);
                    cPlayer.Instance.mDude.SetCastAnimation(false);
                }
                else
                {
                    Debug.Log("NULL spell");
                    // Unmatched chains end the turn after 0.1 seconds. mCastList is kept, so
                    // flipGlyphs still flips those glyphs.
                    mTimer = 0.1f;
                    mCastingEffect.Stop();
                    cPlayer.Instance.mDude.SetCastAnimation(false);
                }

                // currently take damage the instant the spell is cast
                if (burnCount > 0)
                {
                    cPlayer.Instance.mDude.Damage(new cDamage(cDamage.eType.fire, cConstants.DamageBurn * burnCount));
                }
            }
            else if (mCastList.Count == 1)
            {
                // A single glyph is cancelled: it returns to idle, the side buttons reopen and the
                // list is cleared without spending the turn.
                mCastList[0].SetState(cGlyph.eState.idle);
                mCastingEffect.Stop();
                cPlayer.Instance.mDude.SetCastAnimation(false);
                EnableExtraInputButtons(true);
                mCastList.Clear();

                UpdateCurrentSpell();

                // after inputting an incomplete spell restart the pointer if necessary
                if (mHighlightGlyphList.Count > 0 && mbHighlightSequence == true)
                {
                    mPointerObj.SetActive(true);
                }
            }

            // reset everybody to low state
            foreach (cGlyph glyph in mCastList)
            {
                glyph.Select(false);
            }            
            // Refreshed after every release so the chain and previous-element icons reflect
            // whatever the spell book now holds.
            UpdateChainDisplay();
        }

        // done processing touch input, reset
        cTouch.Instance.Reset();
    }

    /// <summary>
    /// Fleeing is a defeat that also sets mbFlee, so the defeat timer skips endless results and
    /// fails the quest.
    /// </summary>
    public void Flee()
    {
        mbFlee = true;
        cPlayer.Instance.mbFlee = true;
        SetPhase(ePhase.defeat);
    }

    /// <summary>
    /// Does the entry work for a phase. Some cases call SetPhase again, and after that nested call
    /// returns, the outer case's remaining statements still run; monsterStart, for example, hides
    /// the health bars after its whole chain has finished.
    /// </summary>
    public void SetPhase(ePhase zPhase)
    {
        Debug.Log("PHASE " + zPhase);
        mPhase = zPhase;

        mDebugText.text = string.Empty;

        // Called both before and after the switch, so every phase entered, including nested ones,
        // adds two delays.
        cEffectManager.Instance.AddDelay(0.1f);

        switch (mPhase)
        {
            case ePhase.createBoard:
                cBoard.Instance.GenerateBoard();
                // The doomsday budget grows with quest length. For example, 3 waves give 3 times
                // DoomsdayWave plus DoomsdayBase seconds. The current hand rotation is saved as
                // the full-clock position.
                if (cQuestManager.Instance.mQuest.mbDoomsday == true)
                {
                    mbDoomsday = true;
                    mbDoomsdayDamage = false;
                    mDoomsdayTimer = cQuestManager.Instance.mQuest.mWaves * cConstants.DoomsdayWave + cConstants.DoomsdayBase;
                    mDoomsdayStartTimer = mDoomsdayTimer;
                    mDoomsdayRot = mDoomsdayTimerObj.transform.localRotation;
                    mSpellMap.SetActive(false);
                }
                else
                {
                    mDoomsdayObj.SetActive(false);
                }
                // mWave is zero-based here, so wave 0 of 5 shows 1/5.
                cText.Instance.SetString(mWaveText, cText.Instance.Translate("uiWave") + " " + (cQuestManager.Instance.mWave + 1) + "/" + cQuestManager.Instance.mNumWaves);                
                break;
            case ePhase.playerAppear:
                // Update waits for the new player to be idle before monsters appear.
                cPlayer.Instance.CreatePlayerObj(null, true);
                break;
            case ePhase.playerInput:
                // Resets all per-turn input state: an empty cast list, an ungreyed board,
                // summon-element glyphs powered up, health bars on and the buttons reopened.
                cCamera.Instance.Reset();
                mCastList.Clear();
                UpdateCurrentSpell();
                cBoard.Instance.GreyOutGlyphs(false);

                if (cPlayer.Instance.mSummonElement != cGlyph.eType.numElementTypes)
                {
                    cBoard.Instance.PowerUp(cPlayer.Instance.mSummonElement);
                }

                // turn on healthbars before tutorials
                cPlayer.Instance.mDude.EnableHealthBar(true, 0.0f);
                cMonsterManual.Instance.EnableHealthBars(true);

                EnableExtraInputButtons(true);

                // The first listed monster becomes the default target when none is set.
                if (mTargetMonster == null && cMonsterManual.Instance.mMonsterList.Count > 0)
                {
                    mTargetMonster = cMonsterManual.Instance.mMonsterList[0];
                }
                
                AddTutorials();

                // Discards touches made before input opened, so they cannot start a drag.
                cTouch.Instance.Reset();

                // For example, a spell length of 5 while confused gives a cap of 4.
                mMaxSpellLength = cPlayer.Instance.mSpellLength;
                if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.confuse) > 0)
                {
                    mMaxSpellLength--;
                }

                break;
            case ePhase.playerItem:
                mTimer = 0.1f;
                // The board is greyed while the item resolves. Returning to playerInput ungreys
                // it.
                cBoard.Instance.GreyOutGlyphs(true);
                break;
            case ePhase.monstersAppear:
                // if there's no monsters left, proceed
                if (cQuestManager.Instance.SpawnWave() == false)
                {
                    cText.Instance.SetString(mWaveText, cText.Instance.Translate("uiComplete"));
                    SetPhase(ePhase.victory);
                }
                else
                {
                    if (cQuestManager.Instance.mQuest.mbEndless == true)
                    {
                        cText.Instance.SetString(mWaveText, cText.Instance.Translate("uiWave") + " " + cQuestManager.Instance.mWave);
                    }
                    else
                    {
                        // Outside endless mode, reaching mNumWaves marks the final wave.
                        if (cQuestManager.Instance.mWave >= cQuestManager.Instance.mNumWaves)
                        {
                            cText.Instance.SetString(mWaveText, cText.Instance.Translate("uiFinalWave"));
                        }
                        else
                        {
                            cText.Instance.SetString(mWaveText, cText.Instance.Translate("uiWave") + " " + cQuestManager.Instance.mWave + "/" + cQuestManager.Instance.mNumWaves);
                        }
                    }
                }

                // clear the theft status effect
                cPlayer.Instance.mDude.mStatusEffects[(int)cStatusEffect.eType.theft] = 0;
                break;

            // status: monster alternating turns can only update once no monster effects are being played
            case ePhase.playerStatus:
                Debug.Log("--- TURN START ---");
                cCamera.Instance.Reset();
                // Update waits for the player to finish its status state and return to idle before
                // input or a skipped turn.
                cPlayer.Instance.mDude.SetState(cDude.eState.status);                
                break;
            case ePhase.playerAttack:
                if (cOptionsScreen.Instance.mbActive == true)
                {
                    cOptionsScreen.Instance.Toggle();
                }
                break;
            case ePhase.monsterHit:
                break;
            case ePhase.monsterStart:
                // Hints end with the player's turn.
                mHighlightGlyphList.Clear();

                cMonsterManual.Instance.StartMonsterInput();

                // manage all monster desires here and decide 'current' target if not already... e.g. who to attack, where to move
                cBoard.Instance.GreyOutGlyphs(true);
                cBoard.Instance.SortGround();

                // Goes straight into the first monster's turn, so monsterStart never remains the
                // current phase.
                SetPhase(ePhase.monsterStatus);
                cPlayer.Instance.mDude.EnableHealthBar(false, 0.0f);
                cMonsterManual.Instance.EnableHealthBars(false);
                break;
            case ePhase.monsterStatus:                
                // NextMonster decides turn order. A monster found here gets the camera and enters
                // its status state.
                mCurrentMonster = cMonsterManual.Instance.NextMonster();
                if (mCurrentMonster != null)
                {
                    cCamera.Instance.SetTarget(mCurrentMonster.transform.position);
                    mCurrentMonster.SetState(cDude.eState.status);
                }
                else
                {
                    // No monster is left to act this round but some are still on the board, so a
                    // new round starts with the player.
                    if (cMonsterManual.Instance.MonstersPresent())
                    {
                        // a monster just abandoned their lot and the board moved along, return to the player status round
                        SetPhase(ePhase.playerStatus);
                    }
                    else
                    {
                        // for endless mode, store the highest wave
                        if (cQuestManager.Instance.mQuest.mbEndless == false)
                        {
                            cPlayer.Instance.AddQuestXP(1 * cQuestManager.Instance.mXPMultiplier);
                        }
                        else
                        {
                            cProgressManager.Instance.EndlessWave(cQuestManager.Instance.mWave);
                        }
                        SetPhase(ePhase.monstersAppear);
                    }
                }
                break;
            case ePhase.monsterInput:
                // wait for monster to complete input
                if (mCurrentMonster.mbMissTurn == false)
                {
                    mCurrentMonster.SetState(cDude.eState.toAttack);
                }
                else
                {
                    SetPhase(ePhase.monsterStatus);
                }
                break;
            case ePhase.monsterAttack:
                break;
            case ePhase.playerHit:
                break;
            case ePhase.victory:
                // Rewards are granted on entry, and the 3 second timer only delays leaving the
                // scene.
                mTimer = 3.0f;
                mVictoryObj.SetActive(true);
                cAudio.Instance.PlayClip(cAudio.eSound.fanfare, true);
                
                // grant quest rewards
                cQuestManager.Instance.CompleteQuest();
                break;
            case ePhase.defeat:
                mDefeatObj.SetActive(true);
                cAudio.Instance.PlayClip(cAudio.eSound.defeat, true);
                mTimer = 3.0f;
                // The board collapses and the loss is saved immediately, before the defeat delay
                // runs out.
                cBoard.Instance.Collapse();

                // set the defeat flag for loading continue
                cPlayer.Instance.mbLostQuest = true;

                cPlayer.Instance.SavePlayerData();
                break;
            case ePhase.flipGlyphs:
                // spread module infection, cleanse neighbours
                cBoard.Instance.SpreadInfection(mCastList);
                cBoard.Instance.CleanNeighbours(mCastList);

                cBoard.Instance.FlipGlyphs(mCastList);
                mTimer = 0.1f;
                break;
            case ePhase.endlessResults:
                // give some time to build suspense, then countup the score...
                mTimer = 0.5f;
                // The endless score is posted, recorded, converted to XP and followed by a
                // leaderboard pull, all on entry.
                cServerManager.Instance.PostLeaderboardScore("Challenge", cPlayer.Instance.mScore);
                cProgressManager.Instance.ChallengeMode(cPlayer.Instance.mScore);

                // grant endless XP here
                cPlayer.Instance.AddChallengeScore();

                // pull the leaderboard
                cLeaderboard.Instance.Init(-2, -2, cText.Instance.Translate("uiChallengeMode"));
                break;
            case ePhase.aftermath:
                // A positive timer lets Update's aftermath case load the results screen once,
                // after any boss end text finishes.
                mTimer = 0.1f;
                if (cQuestManager.Instance.mQuest.mbBoss == true)
                {
                    cQuestManager.Instance.DisplayEndText();
                }
                break;
        }

        cEffectManager.Instance.AddDelay(0.1f);
    }

    /// <summary>
    /// Called on every entry to playerInput. It queues every tutorial whose condition holds, and
    /// Opposite01 and Opposite02 can be queued from more than one branch in a single call.
    /// </summary>
    private void AddTutorials()
    {
        // The spell-length tutorial matches the current length: 3 casts two or three, 4 casts four
        // or combo, 5 casts five and 6 is summons.
        if (cPlayer.Instance.mSpellLength == 3)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Cast2Or3);
        }
        else if (cPlayer.Instance.mSpellLength == 4)
        {
            if (cPlayer.Instance.mbComboSpells == true)
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.CastCombo);
                cTutorial.Instance.AddTutorial(cTutorial.eType.Opposite01);
                cTutorial.Instance.AddTutorial(cTutorial.eType.Opposite02);
            }
            else
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.Cast4);
            }
        }
        else if (cPlayer.Instance.mSpellLength == 5)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Cast5);
        }
        else if (cPlayer.Instance.mSpellLength == 6)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.CastSummon);
        }

        // The boss tutorial is queued only on a boss quest's final wave.
        if (cQuestManager.Instance.mQuest.mbBoss == true && cQuestManager.Instance.mWave >= cQuestManager.Instance.mNumWaves)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Boss);
        }

        // Below half health, for example 9 of 20, the low-health tip appears outside tutorial and
        // challenge quests. The no-potion tips are added only when all four inventory slots are
        // empty.
        if (cPlayer.Instance.mDude.mHealth < (cPlayer.Instance.mDude.mMaxHealth / 2.0f))
        {
            if (!cQuestManager.Instance.mQuest.mbTutorial && !cQuestManager.Instance.mQuest.mbEndless) // exclude tutorial and challenge
            {
                cTutorial.Instance.AddTutorial(cTutorial.eType.LowHealth);
                if (cPlayer.Instance.mInventory[0] == 0 && cPlayer.Instance.mInventory[1] == 0 &&
                    cPlayer.Instance.mInventory[2] == 0 && cPlayer.Instance.mInventory[3] == 0)
                {
                    cTutorial.Instance.AddTutorial(cTutorial.eType.NoPotions01);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.NoPotions02);
                }
            }
        }

        if (cPlayer.Instance.mNumItems > 0)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Inventory);
        }

        if (cBoard.Instance.CountInfection() > 0 || cBoard.Instance.CountBurn() > 0)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.StatusEffectInfect);
        }

        if (cBoard.Instance.CountPowerUp() > 0)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.PowerUp);
        }

        // directly check for the bleed and poison status effects
        if (cPlayer.Instance.mDude.mStatusEffects[(int)cStatusEffect.eType.bleed] > 0 || cPlayer.Instance.mDude.mStatusEffects[(int)cStatusEffect.eType.poison] > 0)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.StatusEffectDoT);
        }

        // Familiar break tutorial
        if (cPlayer.Instance.mFamiliar != null && cPlayer.Instance.mFamiliarBreak[(int)cPlayer.Instance.mFamiliarType] >= cPlayer.Instance.GetMaxFamiliarBreakValue())
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.FamiliarBreak);
        }

        // Unleash summon! tutorial
        if (cPlayer.Instance.mSummonObj != null && cPlayer.Instance.mSummon >= cConstants.LimitBreak)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.LimitBreak01);
        }

        // Doomsday Timer
        if (mbDoomsday == true)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Doomsday);
        }

        // Chain 1x for learning both Reversal and Backfire will beat the tutorial (spell book is more filled in then too)
        if (cProgressManager.Instance.mCastTotal >= 1)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Chain01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Chain02);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Chain03);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Chain04);
        }

        // Summon Combo, Angelic / Demonic Combo tutorial
        if (cSpellBook.Instance.mChain >= 1)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Reversal01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Opposite01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Reversal02);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Reversal03);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Opposite02);
        }

        // Backfire has been learnt? - Counter
        if (cProgressManager.Instance.mBackfires >= 1)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.Backfire01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Backfire02);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Opposite01);
            cTutorial.Instance.AddTutorial(cTutorial.eType.Opposite02);
        }

        // if player only has 1 health, show them the hp potion tutorial. also check they have potions so the tutorial doesn't overlap the no potions one
        if (cPlayer.Instance.mDude.mHealth <= 1.0f)
        {
            if (cPlayer.Instance.mInventory[0] > 0 ||
                    cPlayer.Instance.mInventory[1] > 0 ||
                    cPlayer.Instance.mInventory[2] > 0 ||
                    cPlayer.Instance.mInventory[3] > 0)
            {
                if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.theft) == 0)
                {
                    cTutorial.Instance.AddTutorial(cTutorial.eType.PotionUse01);
                    cTutorial.Instance.AddTutorial(cTutorial.eType.PotionUse02);
                }
            }
        }

        // Good-attack and bad-attack tips wait for the player level to reach UnlockQuests[2] and
        // show only until viewed. If both qualify, the good one wins.
        if (cSpellBook.Instance.mbGoodAttack == true && cTutorial.Instance.HasViewed(cTutorial.eType.GoodAttack) == false && cPlayer.Instance.mLevel >= cConstants.UnlockQuests[2])
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.GoodAttack);
            cTutorial.Instance.AddTutorial(cTutorial.eType.CheckBestiary);
        }
        else if (cSpellBook.Instance.mbBadAttack == true && cTutorial.Instance.HasViewed(cTutorial.eType.BadAttack) == false && cPlayer.Instance.mLevel >= cConstants.UnlockQuests[2])
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.BadAttack);
            cTutorial.Instance.AddTutorial(cTutorial.eType.CheckBestiary);
        }

        if (mbStatusBreak == true)
        {
            cTutorial.Instance.AddTutorial(cTutorial.eType.StatusBreak);
        }

    }

    /// <summary>
    /// Clones the familiar's break attack and aims it at every target. It gets the same multiplier
    /// as a spell cast, but no aftertouch, gear or spell-gem bonus, and it does not use the glyph
    /// board.
    /// </summary>
    public void FamiliarBreak()
    {
        GameObject objClone = (GameObject)Instantiate(cPlayer.Instance.mFamiliar.mBreak.gameObject);
        cAttack attack = objClone.GetComponent<cAttack>();
  
        // global bonus scalar for the attack
        float damageMultiplier = cSpellBook.Instance.mMultiplier + cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.rage) * cConstants.DamageRage + (cPlayer.Instance.mLevel - 1) * cConstants.PlayerDamagePerLevel;
        attack.SetMultiplier(damageMultiplier);

        // a fam break costs the player nothing
        List<cDude> addList = cMonsterManual.Instance.GetAllTargets();
        foreach (cDude target in addList)
        {
            attack.AddDefender(target);
        }

        cPlayer.Instance.FamiliarBreak(attack);
        // The meter is refreshed after cPlayer.FamiliarBreak, so the button reflects the value
        // left after the break.
        SetFamiliarBreakValue();
        cAudio.Instance.PlayClip(cAudio.eSound.powerUp, false);
    }

    public void LimitBreak()
    {
        // Empties the limit-break overlay and hides its effect. The summon meter itself is handled
        // by cPlayer.LimitBreak.
        cPlayer.Instance.LimitBreak();
        mLimitBrakeImageOverlay.fillAmount = 0.0f;
        mLimitBreakActiveEffect.gameObject.SetActive(false);

        cAudio.Instance.PlayClip(cAudio.eSound.powerUp, false);
    }

    // if all animations have complete
    public bool AllClear()
    {
        if (cMonsterManual.Instance.AllMonstersReady() == true && 
            cPlayer.Instance.mDude.mState == cDude.eState.idle && 
            cEffectManager.Instance.AllEffectsFinished() == true &&
            cMessageManager.Instance.IsClear() == true &&
            mTimer <= 0.0f)
        {
            return true;
        }
        return false;
    }

    private void UpdateChainDisplay()
    {
        // A chain of 3 shows the translated chain label followed by "+3". A chain of 0 clears the
        // text.
        if (cSpellBook.Instance.mChain > 0)
        {
            cText.Instance.SetString(mChainText, cText.Instance.Translate("spellChain") + " +" + cSpellBook.Instance.mChain.ToString());
        }
        else
        {
            cText.Instance.SetString(mChainText, string.Empty);
        }

        for (int x = 0; x < 2; x++)
        {
            // numElementTypes marks an empty slot: the icon is dimmed to half black and its
            // opposite icon is hidden.
            if (cSpellBook.Instance.mPrevElement[x] != cGlyph.eType.numElementTypes)
            {
                mPrevElement[x].sprite = cGlyphManager.Instance.GetSprite(cSpellBook.Instance.mPrevElement[x]);
                mPrevElement[x].color = Color.white;
                mOppositeElement[x].sprite = cGlyphManager.Instance.GetSprite(cGlyphManager.Instance.GetOppositeType(cSpellBook.Instance.mPrevElement[x]));
                mOppositeElement[x].gameObject.SetActive(true);
            }
            else
            {
                // disable gui element
                mPrevElement[x].color = mHalfBlack;
                mOppositeElement[x].gameObject.SetActive(false);
            }
        }

        // if both previous elements are the same, disabled the second
        if (cSpellBook.Instance.mPrevElement[0] == cSpellBook.Instance.mPrevElement[1])
        {
            mPrevElement[1].color = mHalfBlack;
            mOppositeElement[1].gameObject.SetActive(false);
        }

        // add effect
        mChainAnimator.SetTrigger(mChainHash);
    }

    public void EnableHUD(bool zbEnable)
    {
        // Toggles only objects registered through AddToHUD.
        foreach (GameObject go in mHUDObjList)
        {
            go.SetActive(zbEnable);
        }
    }

    public void AddToHUD(GameObject zObj)
    {
        mHUDObjList.Add(zObj);
        // Also reparents the object under mHUD, so it moves with the HUD root.
        zObj.transform.SetParent(mHUD.transform);
    }

    public void RemoveFromHUD(GameObject zObj)
    {
        // Stops EnableHUD from toggling the object but leaves it parented under mHUD.
        mHUDObjList.Remove(zObj);
    }

    public void SetFamiliarBreakValue()
    {
        // The ratio is capped at 1. Only a full meter enables the button and its effect.
        float value = Mathf.Min(1.0f, cPlayer.Instance.mFamiliarBreak[(int)cPlayer.Instance.mFamiliarType] / cPlayer.Instance.GetMaxFamiliarBreakValue());
        if (value == 1.0f)
        {
            mFamiliarBreakButton.interactable = true;
            mFamiliarBreakActiveEffect.gameObject.SetActive(true);
        }
        else
        {
            mFamiliarBreakButton.interactable = false;
            mFamiliarBreakActiveEffect.gameObject.SetActive(false);
        }
        mFamiliarBreakOverlay.fillAmount = value;
    }

    public void SetLimitBreakValue()
    {
        // For example, 3 summon points against a threshold of 6 fill the overlay halfway, and at 6
        // or more the button enables.
        float value = Mathf.Clamp01((float)cPlayer.Instance.mSummon / (float)cConstants.LimitBreak);
        if (value == 1.0f)
        {
            mLimitBreakButton.interactable = true;
            mLimitBreakActiveEffect.gameObject.SetActive(true);
        }
        else
        {
            mLimitBreakButton.interactable = false;
            mLimitBreakActiveEffect.gameObject.SetActive(false);
        }
        mLimitBrakeImageOverlay.fillAmount = value;
    }

    /// <summary>
    /// zbEnable drives only the options button and the input on/off animation. The familiar and
    /// limit-break buttons follow their meters instead.
    /// </summary>
    public void EnableExtraInputButtons(bool zbEnable)
    {
        // special handling for the inventory object, window needs to explain why you cant use bag
        cInventoryButton invButton = mInventoryButton.GetComponent<cInventoryButton>();
        // Constrict, theft or an endless quest show the lock and the first pack icon. Otherwise
        // the lock is hidden, and the second icon is set only when items exist.
        if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.constrict) > 0 || cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.theft) > 0 || cQuestManager.Instance.mQuest.mbEndless == true)
        {
            invButton.mLock.gameObject.SetActive(true);
            invButton.mPackIcon.sprite = cItemManager.Instance.mPackIcon[0];
        }
        else
        {
            invButton.mLock.gameObject.SetActive(false);
            if (cPlayer.Instance.mNumItems > 0)
            {
                invButton.mPackIcon.sprite = cItemManager.Instance.mPackIcon[1];
            }
        }

        mOptionsButton.interactable = zbEnable;

        if (cPlayer.Instance.mFamiliar != null)
        {
            SetFamiliarBreakValue();
        }
        else
        {
            // Without a familiar, its button is hidden. Nothing in this method shows it again.
            mFamiliarBreakButton.gameObject.SetActive(false);
        }

        if (cPlayer.Instance.mSummonObj != null)
        {
            mLimitBreakButton.gameObject.SetActive(true);
            SetLimitBreakValue();
        }
        else
        {
            mLimitBreakButton.gameObject.SetActive(false);
        }

        if (zbEnable == true)
        {
            mGameAnimator.SetTrigger(mInputOnHash);
        }
        else
        {
            mGameAnimator.SetTrigger(mInputOffHash);
        }
    }

    /// <summary>
    /// Each 0.05 second tick adds the largest power of ten, from 1,000,000 down, that fits the gap.
    /// For example, a gap of 250 takes steps of 100, 100, then five of 10, so 7 ticks in all.
    /// </summary>
    private void UpdateScore()
    {
        mScoreTimer -= Time.deltaTime;
        if (mScoreTimer <= 0.0f)
        {
            int diff = cPlayer.Instance.mScore - mScore;
            // The timer is topped up by 0.05 rather than reset, and at most one step is added per
            // frame.
            mScoreTimer += 0.05f;

            for (int x = 1000000; x > 0; x /= 10)
            {
                // A gap of zero or less adds nothing, so the display never counts down.
                if (diff - x >= 0)
                {
                    mScore += x;
                    diff -= x;
                    cText.Instance.SetString(mScoreText, mScore.ToString());
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Plays the intro animation and the boss fight sound.
    /// </summary>
    public void BossFightIntro()
    {
        mBossFightIntroAnimator.SetTrigger(mIntroHash);
        cAudio.Instance.PlayClip(cAudio.eSound.bossFight, true);
    }

    public void Impact(float zSpeed)
    {
        // freeze game and set timestep, Update returns timestep to normal
        mTimestep = 0.0f;
        mTimestepRestore = zSpeed;
    }

    /// <summary>
    /// Ends the wave at once: all monsters are killed, the player is idled, the board is restored
    /// and the next wave starts. The options screen is toggled as the last step.
    /// </summary>
    public void CheatKill()
    {
        cMonsterManual.Instance.KillAllMonsters();
        cPlayer.Instance.mDude.SetState(cDude.eState.idle);
        cBoard.Instance.RestoreBoard();

        // reset castables glyphs
        mCastList.Clear();
        SetPhase(ePhase.monstersAppear);
        cOptionsScreen.Instance.Toggle();
    }

    /// <summary>
    /// Sends one CompletedQuest event through Unity Analytics with the quest level, unscaled play
    /// time, outcome, endless flag and boss flag.
    /// </summary>
    private void FinishQuestAnalytics(bool zbSuccess)
    {
        string eventTitle = "CompletedQuest";
        Dictionary<string, object> analytic = new Dictionary<string, object>();
        analytic.Add("Level", cQuestManager.Instance.mQuest.mLevel);
        analytic.Add("TimeTaken", mGameTime);
        analytic.Add("Success", zbSuccess);
        analytic.Add("Challenge", cQuestManager.Instance.mQuest.mbEndless);
        analytic.Add("Boss", cQuestManager.Instance.mQuest.mbBoss);

        Analytics.CustomEvent(eventTitle, analytic);
    }

    // return a value >= 0, where lower means the player is in a dangerous situation
    public float GetThreatLevel()
    {
        // A spawned boss always reports maximum danger.
        if (mbBossSpawned == true)
        {
            return 0.0f;
        }

        cDude dude = cPlayer.Instance.mDude;
        if (dude != null)
        {
            // Returns the lower of health ratio and doomsday ratio. For example, half health with
            // 30% of the clock left gives 0.3. Without a doomsday clock only health counts.
            float health = dude.mHealth / dude.mMaxHealth;
            float doomsday = 1.0f;
            if (mbDoomsday == true)
            {
                doomsday = mDoomsdayTimer / mDoomsdayStartTimer;
            }
            return Mathf.Min(health, doomsday);
        }

        return 1.0f;
    }

    // for back button request
    public void EndChallengeMode()
    {           
        // Challenge mode always logs a failed quest. The results screen loads only when some quest
        // XP was earned; otherwise the map loads.
        if (cPlayer.Instance.mQuestXP > 0)
        {
            FinishQuestAnalytics(false);
            cTransitionManager.Instance.LoadLevel("Results Screen");
        }
        else
        {
            FinishQuestAnalytics(false);
            cTransitionManager.Instance.LoadLevel("Map");
        }        
    }

    public void UpdateCurrentSpell()
    {
        // set the gui elements to reflect the castlist:
        for(int x=0; x<mCurrentGlyphs.Length; x++)
        {
            // set the sprite to match the glyph type (or empty if beyond bounds)
            if(x < mCastList.Count)
            {
                // Blind glyphs show the blind sprite, which hides their element in the spell bar.
                if(mCastList[x].mbBlind == true)
                {
                    mCurrentGlyphs[x].sprite = cGlyphManager.Instance.GetSprite(cGlyph.eType.blind);
                }
                else
                {
                    mCurrentGlyphs[x].sprite = cGlyphManager.Instance.GetSprite(mCastList[x].mType);
                }
                mCurrentGlyphs[x].color = Color.white;
            }
            else
            {
                // Unfilled slots show the numElementTypes sprite. Their colour is left as it was,
                // apart from greying past the cap.
                mCurrentGlyphs[x].sprite = cGlyphManager.Instance.GetSprite(cGlyph.eType.numElementTypes);
            }

            // Slots beyond the current cap are greyed. This overrides the white set above for
            // filled slots.
            if(x >= mMaxSpellLength)
            {      
                mCurrentGlyphs[x].color = Color.grey;      
            }
        }
    }

    public void HighlightGlyphs(List<cGlyph> zGlyphs, bool zbSequence)
    {
        // Copies the list into a new one, so the caller's list can change without affecting the
        // highlight. The sequence starts again from its first glyph.
        mHighlightGlyphList = new List<cGlyph>();
        foreach (cGlyph glyph in zGlyphs)
        {
            mHighlightGlyphList.Add(glyph);
        }
        mbHighlightSequence = zbSequence;
        // mHighlightTimer is not reset, so the first effect plays on the first playerInput frame
        // where the timer has already run down.
        mHighlightIndex = 0;
    }
}
