/*
 * Runs one combatant in a turn-based battle, either the player or a monster, as a per-frame state
 * machine. The combatant drops onto its ground slot, sits idle, works through its status effects
 * one per timer tick, picks and launches an attack, shakes when hit, and sinks and fades when
 * dying. Other code drives turns by calling SetState, while Update runs timers and moves to the
 * next state. Damage, AddStatusEffect and Cure change health and the mStatusEffects turn counts,
 * which Update, GetAttack and status break all read. SetGround must run before Start, because
 * entering appear reads mGround, and Init sets the level, health and XP.
 */
using System.Collections.Generic;
using UnityEngine;

public class cDude : MonoBehaviour
{
    /// <summary>
    /// appear falls in from above, status plays out effects, toAttack waits before acting, attack
    /// waits for the attack object to finish, damaged shakes, and waiting only keeps the health bar
    /// tracking.
    /// </summary>
    public enum eState
    {
        appear,
        idle,
        status,
        toAttack,
        attack,
        damaged,
        dying,
        waiting,
    }

    /// <summary>
    /// Passed to cPlayer.DiscoverMonster when a monster first lands, which decides whether
    /// discovery XP is paid.
    /// </summary>
    public cMonsterManual.eMonsterType      mMonsterType;
    public string                           mName;
    public int                              mIndex;
    public bool                             mbPlayer;
    public eState                           mState;
    /// <summary>
    /// The state to return to after the damaged shake ends. SetState never records damaged here, so
    /// repeated hits still return to the state held before the first hit.
    /// </summary>
    eState                                  mPreviousState;
    /// <summary>
    /// For monsters, the inspector value is a per-type scale. Init multiplies XP by it, and
    /// SetMaxHealth then multiplies the level-based health by it and overwrites it with the result.
    /// </summary>
    public float                            mMaxHealth;
    public float                            mHealth;
    cGround                                 mGround;
    /// <summary>
    /// A shared countdown used by status, toAttack, attack, damaged and dying. Each SetState branch
    /// reloads it for the state it enters.
    /// </summary>
    float                                   mTimer;
    /// <summary>
    /// Set to 1 on a hit and decays at 4 per second, so the red tint lasts a quarter of a second.
    /// </summary>
    float                                   mHitTimer;
    public int                              mMinLevel;
    public int                              mMaxLevel;
    /// <summary>
    /// Always within mMinLevel..mMaxLevel once Init has run.
    /// </summary>
    int                                     mLevel;
    public cMonsterManual.eMonsterEnvironment[] mEnvironment;
    public cMaterial.eType[]                mMaterials;
    public float                            mRarity = 1.0f;
    public cFrame                           mIdleObj;
    public cAttack[]                        mAttacks;
    /// <summary>
    /// The attack instance currently in flight. The attack state ends once this compares equal to
    /// null, which in Unity includes a destroyed attack object.
    /// </summary>
    cAttack                                 mAttack;
    /// <summary>
    /// Marks that the current attack has actually started, so the attack state cannot end before it
    /// begins. It is cleared when a new status round starts.
    /// </summary>
    bool                                    mbAttacked;
    /// <summary>
    /// Stored by SetCountdownAttack. It is handed out once by GetAttack after the countdown status
    /// expires and raises mbCountdownAttack.
    /// </summary>
    cAttack                                 mCountdownAttack;
    public GameObject                       mCountdownEffectObj;
    bool                                    mbCountdownAttack;
    public List<cDamage.eType>              mStrong;
    public List<cDamage.eType>              mWeak;
    public List<cStatusEffect>              mStatusResist;
    public List<cStatusEffect>              mDefaultStatusEffects;
    /// <summary>
    /// Every child sprite renderer. Both the hit tint and the death fade recolour all of them.
    /// </summary>
    SpriteRenderer[]                        mDeathSprites;
    float                                   mDeathTimerStart;
    /// <summary>
    /// Fall speed that grows by 0.5 each frame while appearing and during the second half of dying.
    /// </summary>
    float                                   mVel;
    /// <summary>
    /// Remaining turns per status type. A value of 0 means the effect is inactive.
    /// </summary>
    public int[]                            mStatusEffects;
    /// <summary>
    /// Turns of extra resistance per status type, granted by Cure. Each completed status round
    /// takes one away.
    /// </summary>
    public int[]                            mItemResist;
    /// <summary>
    /// Index where ProcessStatusEffect resumes, so each call handles the next active effect.
    /// Entering idle or waiting resets it.
    /// </summary>
    int                                     mCurrentStatusEffect;
    /// <summary>
    /// Set when a processed effect reports a lost turn and cleared at the start of each status
    /// round. While it is set, a monster in toAttack goes idle without attacking.
    /// </summary>
    public bool                             mbMissTurn;
    /// <summary>
    /// Number of consecutive status rounds that began with bleed active.
    /// </summary>
    int                                     mBleedCount;
    public GameObject                       mAppearEffectObj;
    public bool                             mbReinforcement;
    public int                              mWaveSize = 1;
    cBar                                    mHealthBar;
    /// <summary>
    /// Seconds until the health bar hides itself. A value of 0 or less means it stays as it is.
    /// </summary>
    float                                   mHealthBarTimer;
    UnityEngine.UI.Image[]                  mStatusEffectIcons;
    /// <summary>
    /// Attacks that cannot be chosen yet. Each entry counts down once per completed status round.
    /// </summary>
    List<cCooldown>                         mCooldowns;
    float                                   mXP;
    public float                            mGoldMultiplier;
    public float                            mDamageMultiplier;
    /// <summary>
    /// The Animator parameter hashes below are computed in Start, and only when an Animator is
    /// found.
    /// </summary>
    int                                     mCastHash;
    int                                     mAttackHash;
    int                                     mHitHash;
    int                                     mIdleHash;
    int                                     mCastAbortHash;
    int                                     mAttack1Hash;
    int                                     mAttack2Hash;
    int                                     mDieHash;
    Animator                                mAnimator;
    public cMonsterManual.eMonsterType      mSpawnOnDeath;
    public int                              mSpawnOnDeathCount;
    public bool                             mbSpawningOnDeath;
    public bool                             mbUnique;
    public bool                             mbDeathAnimation;
    public bool                             mbEndless;
    public bool                             mbTest;
    /// <summary>
    /// Set by Init. It shrinks the weakness bonus in Damage and adds base resistance in
    /// AddStatusEffect.
    /// </summary>
    bool                                    mbBoss;
    Color                                   mHitColour;
    /// <summary>
    /// Limit on the summed turns of harmful effects. When a status round starts above it, the dude
    /// breaks free and all harmful effects are cured.
    /// </summary>
    public int                              mStatusBreak;

    void Start()
    {
        // Places the dude 4 units above its ground, which needs mGround from SetGround to already
        // be set.
        SetState(eState.appear);
        mDeathSprites = GetComponentsInChildren<SpriteRenderer>();
        // One slot per cStatusEffect.eType, indexed by the enum value.
        mStatusEffects = new int[(int)cStatusEffect.eType.numStatusEffects];
        foreach (cStatusEffect effect in mDefaultStatusEffects)
        {
            // Default effects get 999 turns. One turn is removed per round, so in practice they
            // never run out.
            mStatusEffects[(int)effect.mType] = 999;
        }
        // Has the same length as mStatusEffects, so both arrays are indexed by status type.
        mItemResist = new int[mStatusEffects.Length];
        mCooldowns = new List<cCooldown>();
        // Every attack with a cooldown starts already on cooldown.
        InitCooldowns();
        if (mIdleObj == null)
        {
            // Falls back to the first child cFrame. GetLocation needs one for effect attachment
            // points.
            mIdleObj = GetComponentInChildren<cFrame>();
        }
        mAnimator = GetComponentInChildren<Animator>();
        if (mAnimator != null)
        {
            mCastHash = Animator.StringToHash("Cast");
            mAttackHash = Animator.StringToHash("Attack");
            mHitHash = Animator.StringToHash("Hit");
            mIdleHash = Animator.StringToHash("Idle");
            mCastAbortHash = Animator.StringToHash("AbortCast");
            mAttack1Hash = Animator.StringToHash("Attack 1");
            mAttack2Hash = Animator.StringToHash("Attack 2");
            mDieHash = Animator.StringToHash("Die");
        }
        // Resets any inspector value. Gravity later changes it through SetDamageMultiplier.
        mDamageMultiplier = 1.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (mHitTimer > 0f)
        {
            // For example, 0.125 s after a hit the timer is 0.5, so the sprites are halfway
            // between white and red. The sprites reach plain white at 0.
            mHitTimer = Mathf.Clamp01(mHitTimer - (Time.deltaTime * 4f));
            mHitColour = Color.Lerp(Color.white, Color.red, mHitTimer);
            foreach (SpriteRenderer sr in mDeathSprites)
            {
                sr.color = mHitColour;
            }
        }
        if (mHealthBarTimer > 0f)
        {
            mHealthBarTimer -= Time.deltaTime;
            // Hides the bar once its display time from EnableHealthBar runs out.
            if (mHealthBarTimer <= 0f)
            {
                EnableHealthBar(false);
            }
        }
        switch(mState)
        {
            case eState.appear:
                // Speeds up each frame so the fall accelerates.
                mVel += 0.5f;
                transform.Translate(Vector3.down * Time.deltaTime * mVel);
                Vector3 dir = mGround.transform.position - transform.position;
                // A positive y means the dude has dropped below its ground point. It snaps to the
                // ground and finishes appearing.
                if (dir.y > 0f)
                {
                    transform.position = mGround.transform.position;
                    Debug.Log(name + " appeared");
                    SetState(eState.idle);
                    // Without a cGame, as outside a battle, appearing ends with the snap and no
                    // HUD is built.
                    if (cGame.Instance != null)
                    {
                        if (!mbPlayer)
                        {
                            DisplayName();
                            // Only a monster seen for the first time posts the new-monster message
                            // and pays discovery XP.
                            if (cPlayer.Instance.DiscoverMonster(mMonsterType))
                            {
                                cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiNewMonster"));
                                cPlayer.Instance.AddQuestXP(cConstants.DiscoveryXP);
                            }
                        }
                        if (mAppearEffectObj != null)
                        {
                            Instantiate(mAppearEffectObj, transform.position, Quaternion.identity);
                        }
                        // The player and monsters use different health bar prefabs. Both are
                        // parented to the message canvas and registered with the HUD.
                        GameObject healthBarObj;
                        if (mbPlayer)
                        {
                            healthBarObj = cMonsterManual.Instance.mPlayerHealthBarObj;
                        }
                        else
                        {
                            healthBarObj = cMonsterManual.Instance.mMonsterHealthBarObj;
                        }
                        GameObject healthBar = Instantiate(healthBarObj);
                        healthBar.transform.SetParent(cMessageManager.Instance.mCanvasTransform, false);
                        cGame.Instance.AddToHUD(healthBar);
                        mHealthBar = healthBar.GetComponent<cBar>();
                        // The bar starts full.
                        mHealthBar.Init(1f, 1f);
                        mHealthBar.UpdateUIPos(transform.position);
                        TMPro.TextMeshProUGUI levelText = healthBar.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                        cText.Instance.SetString(levelText, mLevel.ToString(), false);
                        // The status icon row is parented under the health bar so it follows it.
                        // Every icon starts hidden.
                        GameObject statusEffectObj = Instantiate(cStatusEffectManager.Instance.mStatusEffectIconObj);
                        mStatusEffectIcons = statusEffectObj.GetComponentsInChildren<UnityEngine.UI.Image>();
                        statusEffectObj.transform.SetParent(healthBar.transform, false);
                        foreach (UnityEngine.UI.Image image in mStatusEffectIcons)
                        {
                            image.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    // Steers toward the ground point along the remaining offset at 10 units per
                    // second, in addition to the fall.
                    transform.position += dir.normalized * 10f * Time.deltaTime;
                }
                break;
            case eState.idle:
                // Pins the dude to its ground every frame, so moving the ground moves the dude
                // too.
                transform.position = mGround.transform.position;
                if (mHealthBar != null)
                {
                    mHealthBar.UpdateUIPos(transform.position);
                }
                break;
            case eState.status:
                mTimer -= Time.deltaTime;
                if (mTimer <= 0f)
                {
                    // ProcessStatusEffect reloads mTimer and returns false each time it handles an
                    // effect, so effects play out one per StatusEffectTimer. It returns true once
                    // no active effect is left from the resume index.
                    if (ProcessStatusEffect())
                    {
                        Debug.Log(name + " all status processing complete");
                        // Active effects fill the icon slots in enum order, and any beyond the
                        // slot count get no icon. For example, with types 2 and 5 active and three
                        // slots, slot 0 shows sprite 2, slot 1 shows sprite 5 and slot 2 is
                        // hidden.
                        int index = 0;
                        for (int i = 0; i < mStatusEffects.Length; i++)
                        {
                            if (mStatusEffects[i] > 0)
                            {
                                if (index < mStatusEffectIcons.Length)
                                {
                                    mStatusEffectIcons[index].sprite = cStatusEffectManager.Instance.mStatusEffectSprite[i];
                                    mStatusEffectIcons[index].gameObject.SetActive(true);
                                    index++;
                                }
                            }
                        }
                        for (int i = index; i < mStatusEffectIcons.Length; i++)
                        {
                            mStatusEffectIcons[i].gameObject.SetActive(false);
                        }
                        // Cooldowns and item resistances each lose one turn per completed status
                        // round, after which the dude goes idle.
                        UpdateCooldowns();
                        for (int i = 0; i < mItemResist.Length; i++)
                        {
                            if (mItemResist[i] > 0)
                            {
                                mItemResist[i]--;
                            }
                        }
                        SetState(eState.idle);
                    }
                }
                if (mHealthBar != null)
                {
                    mHealthBar.UpdateUIPos(transform.position);
                }
                break;
            case eState.toAttack:
                // No one acts while the camera is moving.
                if (cCamera.Instance.mState == cCamera.eState.idle)
                {
                    if (mbPlayer)
                    {
                        // The player attacks after the 0.5 s delay and once every effect has
                        // finished. It uses the attack handed in earlier through SetAttack.
                        mTimer -= Time.deltaTime;
                        if (cEffectManager.Instance.AllEffectsFinished() && mTimer <= 0f)
                        {
                            mAttack.SetAttacker(this);
                            SetState(eState.attack);
                            mbAttacked = true;
                        }
                    }
                    else
                    {
                        mTimer -= Time.deltaTime;
                        if (mTimer <= 0f)
                        {
                            if (mbMissTurn == false)
                            {
                                Debug.Log(name + " choosing attack");
                                // This is null only while a countdown status is active and no
                                // countdown attack is pending, in which case the monster goes
                                // idle.
                                cAttack attack = GetAttack();
                                if (attack != null)
                                {
                                    // Works on a copy so the prefab in mAttacks stays unchanged.
                                    // The copy targets the player's dude.
                                    GameObject attackObj = Instantiate(attack.gameObject);
                                    mAttack = attackObj.GetComponent<cAttack>();
                                    mAttack.AddDefender(cPlayer.Instance.mDude);
                                    // For example, at level 3 with no rage the damage is
                                    // MonsterDamageBase plus 2 times MonsterDamagePerLevel plus
                                    // one DamageRage, since rage adds its turns plus one.
                                    float dam = cConstants.MonsterDamageBase + cConstants.MonsterDamagePerLevel * (mLevel - 1);
                                    dam += (GetStatusDuration(cStatusEffect.eType.rage) + 1) * cConstants.DamageRage;
                                    if (!cPlayer.Instance.HasBeatenFirstBoss())
                                    {
                                        dam *= cConstants.FirstIslandMultiplier;
                                    }
                                    // The damage is finally scaled by mDamageMultiplier, which
                                    // never falls below 0.1.
                                    mAttack.SetMultiplier(dam * mDamageMultiplier);
                                    Debug.Log(name + " Attacking");
                                    SetState(eState.attack);
                                    cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate(mAttack.mName));
                                }
                                else
                                {
                                    SetState(eState.idle);
                                }
                            }
                            else
                            {
                                SetState(eState.idle);
                            }
                        }
                    }
                }
                break;
            case eState.attack:
                // For monsters, mbAttacked is set by StartAttack, so the state ends only after the
                // attack has started and its object is gone.
                if (mbAttacked && mAttack == null)
                {
                    Debug.Log(name + " finished attack");
                    SetState(eState.idle);
                }
                break;
            case eState.damaged:
                mTimer -= Time.deltaTime;
                // The shake offset is sin(t·40)·t·0.25 to the right, so it starts at up to 0.125
                // units at t = 0.5 and dies out as the timer reaches 0.
                transform.position = mGround.transform.position + (Vector3.right * (Mathf.Sin(mTimer * 40f) * mTimer * 0.25f));
                if (mTimer <= 0f)
                {
                    // Damage only clamps health. Death is entered here, after the hit shake has
                    // played.
                    if (mHealth <= 0f)
                    {
                        SetState(eState.dying);
                    }
                    else
                    {
                        SetState(mPreviousState);
                    }
                }
                break;
            case eState.dying:
                // Dudes with a death animation do nothing further here, because the die trigger
                // set when entering dying plays it instead.
                if (!mbDeathAnimation)
                {
                    mTimer -= Time.deltaTime;
                    // The dude sinks only during the second half of the one-second timer.
                    if (mTimer < mDeathTimerStart / 2f)
                    {
                        mVel += 0.5f;
                        transform.Translate(Vector3.down * Time.deltaTime * mVel);
                    }
                    DeathFade();
                    if (mTimer <= 0f)
                    {
                        Die();
                    }
                }
                break;
            case eState.waiting:
                mHealthBar.UpdateUIPos(transform.position);
                break;
        }
    }

    public void SetState(eState zState)
    {
        // Once dying, every later state change is ignored, so a late hit or turn cannot interrupt
        // the death sequence.
        if (mState == eState.dying)
        {
            return;
        }
        switch (zState)
        {
            case eState.appear:
                mVel = 0f;
                transform.position = mGround.transform.position + (Vector3.up * 4f);
                break;
            case eState.idle:
                // Rewinds status processing for the next round. The player also stops the casting
                // effect and returns to its idle animation, which needs an Animator.
                mCurrentStatusEffect = 0;
                if (mbPlayer)
                {
                    if (cGame.Instance != null)
                    {
                        cGame.Instance.mCastingEffect.Stop();
                    }
                    mAnimator.SetTrigger(mIdleHash);
                }
                break;
            case eState.status:
                mTimer = cConstants.StatusEffectTimer;
                mbMissTurn = false;
                // Counts consecutive rounds with bleed active and resets as soon as a round starts
                // without it.
                if (GetStatusDuration(cStatusEffect.eType.bleed) > 0)
                {
                    mBleedCount++;
                }
                else
                {
                    mBleedCount = 0;
                }
                // Clearing this starts a new turn, so the attack state cannot finish on a stale
                // flag.
                mbAttacked = false;
                if (mStatusBreak > 0)
                {
                    // Ten harmful types count toward the break. The comparison is strict, so with
                    // mStatusBreak 5, bleed 3 plus poison 3 gives 6 and breaks, while a total of
                    // exactly 5 does not.
                    int totalStatus = GetStatusDuration(cStatusEffect.eType.bleed) +
                                      GetStatusDuration(cStatusEffect.eType.blind) +
                                      GetStatusDuration(cStatusEffect.eType.burn) +
                                      GetStatusDuration(cStatusEffect.eType.confuse) +
                                      GetStatusDuration(cStatusEffect.eType.freeze) +
                                      GetStatusDuration(cStatusEffect.eType.gravity) +
                                      GetStatusDuration(cStatusEffect.eType.poison) +
                                      GetStatusDuration(cStatusEffect.eType.root) +
                                      GetStatusDuration(cStatusEffect.eType.sleep) +
                                      GetStatusDuration(cStatusEffect.eType.stun);
                    if (totalStatus > mStatusBreak)
                    {
                        GameObject statusBreakObj = Instantiate(cGame.Instance.mStatusBreakEffectObj);
                        statusBreakObj.transform.SetParent(GetLocation(cFrame.eLocation.body).transform, false);
                        cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiStatusBreak"));
                        // A break doubles the first status delay so its effect and message can be
                        // seen.
                        mTimer = cConstants.StatusEffectTimer * 2f;
                        CureHarmfulStatusEffects();
                        cGame.Instance.mbStatusBreak = true;
                    }
                }
                break;
            case eState.toAttack:
                mTimer = 0.5f;
                break;
            case eState.attack:
                // The player triggers Attack and clears the Cast flag. A monster picks Attack 1 or
                // Attack 2 from mAttackFrameIndex, and any other index triggers nothing.
                if (mAnimator != null)
                {
                    if (mbPlayer)
                    {
                        mAnimator.SetTrigger(mAttackHash);
                        mAnimator.SetBool(mCastHash, false);
                    }
                    else
                    {
                        if (mAttack.mAttackFrameIndex == 0)
                        {
                            mAnimator.SetTrigger(mAttack1Hash);
                        }
                        else if (mAttack.mAttackFrameIndex == 1)
                        {
                            mAnimator.SetTrigger(mAttack2Hash);
                        }
                    }
                }
                mTimer = 0.5f;
                break;
            case eState.damaged:
                if (mAnimator != null)
                {
                    mAnimator.SetTrigger(mHitHash);
                }
                mTimer = 0.5f;
                // A hit wakes a sleeping dude with a message. Damage also zeroes sleep right after
                // calling this.
                if (GetStatusDuration(cStatusEffect.eType.sleep) > 0)
                {
                    mStatusEffects[(int)cStatusEffect.eType.sleep] = 0;
                    cMessageManager.Instance.AddStatus(this, cText.Instance.Translate("statusWoken"), cStatusEffectManager.Instance.mStatusEffectSprite[(int)cStatusEffect.eType.sleep]);
                }
                break;
            case eState.dying:
                // Children are spawned first, while the level data is still valid.
                SpawnOnDeath();
                mVel = 0f;
                mTimer = 1f;
                // DeathFade and the sink measure their halves against this start value.
                mDeathTimerStart = mTimer;
                // Detaches from the ground so clearing the ground does not carry the dude with it.
                transform.SetParent(null);
                // A player death inside a battle saddens the familiar and moves the game to
                // defeat. Outside a battle it clears the ground and destroys the familiar.
                if (mbPlayer)
                {
                    if (cGame.Instance != null)
                    {
                        if (cPlayer.Instance.mFamiliar != null)
                        {
                            cPlayer.Instance.mFamiliar.MakeSad();
                        }
                        cGame.Instance.SetPhase(cGame.ePhase.defeat);
                        cPlayer.Instance.mLastDeathType = cPlayer.eDeathType.damage;
                    }
                    else
                    {
                        mGround.Clear(false);
                        if (cPlayer.Instance.mFamiliar != null)
                        {
                            Destroy(cPlayer.Instance.mFamiliar.gameObject);
                        }
                    }
                }
                else
                {
                    mGround.Clear(false);
                    if (cGame.Instance != null)
                    {
                        float gold = 0f;
                        // Rolls one random amount per level, so a level 3 monster sums three
                        // rolls. The sum is then scaled by mGoldMultiplier, doubled on a daily
                        // quest and truncated to an int.
                        for (int i = 0; i < mLevel; i++)
                        {
                            gold += Random.Range(cConstants.MinGoldPerLevel, cConstants.MaxGoldPerLevel);
                        }
                        gold *= mGoldMultiplier;
                        if (cQuestManager.Instance.mQuest.mbDaily)
                        {
                            gold *= 2f;
                        }
                        cPlayer.Instance.AddQuestGold((int)gold);
                        // Materials drop on a random roll for non-reinforcements outside endless
                        // quests, always for non-reinforcements on daily quests, and always in
                        // test mode.
                        if ((Random.value < cConstants.MaterialDropRate && mbReinforcement == false && !cQuestManager.Instance.mQuest.mbEndless) ||
                            ((cQuestManager.Instance.mQuest.mbDaily && mbReinforcement == false)) || mbTest)
                        {
                            cItemManager.Instance.DropMaterials(this);
                        }
                    }
                    cMonsterManual.Instance.RemoveMonster(this);
                    if (mbDeathAnimation)
                    {
                        mAnimator.SetTrigger(mDieHash);
                    }
                    cProgressManager.Instance.Kill();
                }
                break;
            case eState.waiting:
                mCurrentStatusEffect = 0;
                break;
        }
        // Leaving damaged keeps mPreviousState unchanged, so idle then damaged then damaged still
        // returns to idle.
        if (mState != eState.damaged)
        {
            mPreviousState = mState;
        }
        mState = zState;
    }
    public void Damage(cDamage zDamage)
    {
        float damage = 0f;
        // For the player, each damage type is weighted by the player's matching resistance.
        if (mbPlayer)
        {
            for (int i = 0; i < zDamage.mDamage.Length; i++)
            {
                damage += zDamage.mDamage[i] * cPlayer.Instance.mResistance[i];
            }
        }
        else
        {
            for (int i = 0; i < zDamage.mDamage.Length; i++)
            {
                bool bModified = false;
                // Only positive amounts get elemental modifiers, and negative amounts, which heal,
                // pass through unchanged. A type listed as both strong and weak adds both scaled
                // amounts.
                if (zDamage.mDamage[i] > 0f)
                {
                    foreach (cDamage.eType type in mStrong)
                    {
                        if ((int)type == i)
                        {
                            damage += zDamage.mDamage[i] * cConstants.ElementalResistance;
                            bModified = true;
                        }
                    }
                    foreach (cDamage.eType type in mWeak)
                    {
                        if ((int)type == i)
                        {
                            float resist = cConstants.ElementalWeakness;
                            if (mbBoss)
                            {
                                // Bosses keep 66 % of the weakness factor. For example, a factor
                                // of 2 becomes 1.32.
                                resist = cConstants.ElementalWeakness * 0.66f;
                            }
                            damage += zDamage.mDamage[i] * resist;
                            bModified = true;
                        }
                    }
                }
                if (bModified == false)
                {
                    damage += zDamage.mDamage[i];
                }
            }
        }
        // Each protection turn removes DamageProtection of the damage. Enough turns block it all,
        // but never more, so a long protection cannot turn the damage into healing.
        damage *= Mathf.Max(0f, 1f - (GetStatusDuration(cStatusEffect.eType.protection) * cConstants.DamageProtection));
        // Clamping stops healing from pushing health past the maximum and stops damage from
        // driving it below zero.
        mHealth = Mathf.Clamp(mHealth - damage, 0f, mMaxHealth);
        Debug.Log(name + " damaged for " + damage);
        // Display units are hundredths. For example, 0.234 shows as 23, and anything under 0.01
        // neither shows nor triggers the damaged state.
        int damageNum = (int)(damage * 100f);
        if (damageNum > 0)
        {
            cMessageManager.Instance.AddDamage(this, damageNum.ToString());
            SetState(eState.damaged);
            mStatusEffects[(int)cStatusEffect.eType.sleep] = 0;
            cProgressManager.Instance.Damage(damageNum);
            mHitTimer = 1f;
            // A hit on the player charges the current familiar's break meter by the raw damage
            // until it reaches the maximum. The hit that crosses the maximum is added in full.
            if (mbPlayer && cPlayer.Instance.mFamiliar != null)
            {
                float maxBreakValue = cPlayer.Instance.GetMaxFamiliarBreakValue();
                if (cPlayer.Instance.mFamiliarBreak[(int)cPlayer.Instance.mFamiliarType] < maxBreakValue)
                {
                    cPlayer.Instance.mFamiliarBreak[(int)cPlayer.Instance.mFamiliarType] += damage;
                    cGame.Instance.SetFamiliarBreakValue();
                    if (cPlayer.Instance.mFamiliarBreak[(int)cPlayer.Instance.mFamiliarType] >= maxBreakValue)
                    {
                        cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiFamiliarBreakReady"));
                    }
                }
            }
            else if (mbPlayer == false)
            {
                // Damage dealt to monsters adds to the score and can set a new best single hit.
                cPlayer.Instance.mScore += damageNum;
                if (damageNum > cPlayer.Instance.mBestDamage)
                {
                    cPlayer.Instance.mBestDamage = damageNum;
                }
            }
            if (mHealth > 0f)
            {
                cGame.Instance.Impact(10f);
            }
            else
            {
                if (mbPlayer)
                {
                    // In the tutorial the player is left at 0.5 health, so the damaged state
                    // returns to the previous state instead of dying.
                    if (cQuestManager.Instance.mQuest.mbTutorial)
                    {
                        mHealth = 0.5f;
                        cGame.Instance.Impact(10f);
                    }
                    else
                    {
                        cGame.Instance.Impact(1f);
                    }
                }
                else
                {
                    // A monster kill uses a weaker impact of 4, while a player death uses 1 and
                    // any other hit uses 10.
                    cGame.Instance.Impact(4f);
                    if (cGame.Instance != null)
                    {
                        cAudio.Instance.PlayClip(cAudio.eSound.death, false);
                    }
                }
            }
        }
        else if (damageNum < 0)
        {
            cMessageManager.Instance.AddHeal(this, Mathf.Abs(damageNum).ToString());
        }
        if (mHealthBar != null)
        {
            // Each change shows the bar for two seconds and sets its fill to the health fraction.
            EnableHealthBar(true, 2f);
            mHealthBar.SetValue(mHealth / mMaxHealth);
        }
    }

    public bool DoomsdayDamage()
    {
        // Drains health continuously at DoomsdayDamage per second. It changes no state and returns
        // true once health reaches zero, leaving the reaction to the caller.
        mHealth = Mathf.Max(0f, mHealth - (cConstants.DoomsdayDamage * Time.deltaTime));
        if (mHealthBar != null)
        {
            EnableHealthBar(true, 2f);
            mHealthBar.SetValue(mHealth / mMaxHealth);
        }
        if (mHealth > 0f)
        { 
            return false;
        }
        return true;
    }

    public void Die()
    {
        if (mHealthBar != null)
        {
            // The health bar lives on the HUD canvas rather than under the dude, so it is removed
            // and destroyed separately.
            cGame.Instance.RemoveFromHUD(mHealthBar.gameObject);
            Destroy(mHealthBar.gameObject);
        }
        if (cBoard.Instance != null)
        {
            // Re-sorts the ground slots now that this dude is leaving.
            cBoard.Instance.SortGround();
        }
        Destroy(gameObject);
    }

    void SpawnOnDeath()
    {
        if (cGame.Instance == null)
        {
            return;
        }
        if (mSpawnOnDeathCount > 0)
        {
            int levelDif = mMaxLevel - mMinLevel;
            // Passes the level as a 0..1 position within the monster's range. For example, min 1,
            // max 5 and level 3 gives 0.5.
            float level = (float)(mLevel - mMinLevel) / (float)levelDif;
            cQuestManager.Instance.SpawnOnDeath(mSpawnOnDeath, mSpawnOnDeathCount, level);
        }
    }

    public void SetGround(cGround zGround)
    {
        // Registers with the ground and parents to it without keeping world position, so the dude
        // sits at the ground's origin.
        mGround = zGround;
        mGround.AddDude(this);
        transform.SetParent(mGround.transform, false);
    }
    public void SetCastAnimation(bool zbCast)
    {
        // This needs an Animator, because both branches use it without a check.
        if (zbCast)
        {
            mAnimator.SetTrigger(mCastHash);
        }
        else
        {
            mAnimator.SetTrigger(mCastAbortHash);
        }
    }
    public GameObject GetLocation(cFrame.eLocation zLocation)
    {
        return mIdleObj.GetLocation(zLocation);
    }
    public cAttack GetAttack()
    {
        // A countdown attack armed by EndStatusEffect takes priority and is handed out only once.
        if (mbCountdownAttack)
        {
            mbCountdownAttack = false;
            return mCountdownAttack;
        }
        if (GetStatusDuration(cStatusEffect.eType.countdown) > 0)
        {
            return null;
        }
        List<cAttack> availableAttacks = new List<cAttack>();
        foreach(cAttack attack in mAttacks)
        {
            // An attack is a candidate only if it is off cooldown and the monster's level has
            // reached the attack's minimum.
            if (IsOnCooldown(attack) == false && mLevel >= attack.mMinLevel)
            {
                // Summoning attacks are offered only while the monster manual allows that many
                // monsters.
                if (attack.mMaxMonsters > 0)
                {
                    if (cMonsterManual.Instance.CanReinforce(attack.mMaxMonsters) && IsOnCooldown(attack) == false)
                    {
                        Debug.Log("Adding " + attack.name + " to attack list");
                        availableAttacks.Add(attack);
                    }
                }
                else if (attack.mHeal > 0f)
                {
                    // Healing is offered only when more than the heal amount is missing. For
                    // example, with max 10 and heal 3, health must be below 7.
                    if (mHealth < mMaxHealth - attack.mHeal)
                    {
                        availableAttacks.Add(attack);
                    }
                }
                else if (attack.mDefenderStatusEffect.Length > 0)
                {
                    bool bApplicable = false;
                    foreach(cStatusEffect effect in attack.mDefenderStatusEffect)
                    {
                        if (effect.mType == cStatusEffect.eType.theft)
                        {
                            // Theft needs the player to be unrobbed, to hold items and to be
                            // outside an endless quest.
                            if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.theft) == 0 && cPlayer.Instance.mNumItems > 0 && !cQuestManager.Instance.mQuest.mbEndless)
                            {
                                bApplicable = true;
                            }
                        }
                        else if (effect.mType == cStatusEffect.eType.stun || effect.mType == cStatusEffect.eType.root || effect.mType == cStatusEffect.eType.constrict)
                        {
                            if (cPlayer.Instance.mDude.GetStatusDuration(effect.mType) == 0)
                            {
                                bApplicable = true;
                            }
                        }
                        else
                        {
                            bApplicable = true;
                        }
                    }
                    if (bApplicable)
                    {
                        availableAttacks.Add(attack);
                    }
                }
                else
                {
                    availableAttacks.Add(attack);
                }
            }
        }
        Debug.Log("Attacks to choose from: " + availableAttacks.Count);
        if (availableAttacks.Count == 0)
        {
            // With no candidates the monster falls back to the shared default attack, which never
            // goes on cooldown here.
            return cMonsterManual.Instance.mDefaultAttack;
        }
        // Picks uniformly among the candidates. An attack that has a cooldown is put back on it as
        // soon as it is chosen.
        int index = UnityEngine.Random.Range(0, availableAttacks.Count);
        Debug.Log("Selecting " + availableAttacks[index].name + " as attack");
        if (availableAttacks[index].mCooldown > 0)
        {
            mCooldowns.Add(new cCooldown(availableAttacks[index], false));
        }
        return availableAttacks[index];
    }
    bool IsOnCooldown(cAttack zAttack)
    {
        // Matches by reference against the prefabs in mAttacks.
        foreach (cCooldown cooldown in mCooldowns)
        {
            if (cooldown.mAttack == zAttack)
            {
                return true;
            }
        }
        return false;
    }
    void InitCooldowns()
    {
        foreach(cAttack attack in mAttacks)
        {
            if (attack.mCooldown > 0)
            {
                mCooldowns.Add(new cCooldown(attack, true));
            }
        }
    }
    void UpdateCooldowns()
    {
        List<cCooldown> removeCooldown = new List<cCooldown>();
        foreach(cCooldown cooldown in mCooldowns)
        {
            cooldown.mDuration--;
            if (cooldown.mDuration <= 0)
            {
                removeCooldown.Add(cooldown);
            }
        }
        // Removal happens after the loop, because removing from a List while enumerating it with
        // foreach throws.
        foreach(cCooldown cooldown in removeCooldown)
        {
            mCooldowns.Remove(cooldown);
        }
    }

    void DeathFade()
    {
        // fadeTimer runs from half the start time down to 0 over the first half of dying.
        float fadeTimer = mTimer - (mDeathTimerStart / 2f);
        foreach (SpriteRenderer sr in mDeathSprites)
        {
            Color col = sr.color;
            if (mTimer > mDeathTimerStart / 2f)
            {
                // The first half tints between white and black with the factor fadeTimer / start /
                // 2, which is 0.125 at mTimer 0.75 when the start is 1.
                col = Color.Lerp(Color.white, Color.black, fadeTimer / mDeathTimerStart / 2f);
            }
            else
            {
                // The second half keeps the colour and fades alpha from 1 to 0. For example, at
                // mTimer 0.25 with a start of 1 the alpha is 0.5.
                col.a = Mathf.Lerp(0f, 1f, mTimer / (mDeathTimerStart / 2f));
            }
            sr.color = col;
        }
    }
    public void SetAttack(cAttack zAttack)
    {
        // The player's attack must be handed in here before toAttack ends, because that branch
        // starts mAttack directly.
        mAttack = zAttack;
    }

    public void AddStatusEffect(cStatusEffect zEffect)
    {
        bool bResist = false;
        // The effect's strength is the chance to apply, and each resistance below subtracts from
        // or scales it.
        float resist = zEffect.mStrength;
        foreach (cStatusEffect status in mStatusResist)
        {
            if (status.mType == zEffect.mType)
            {
                // A resist entry of 990 or more makes the dude immune, whatever the roll.
                if (status.mStrength >= 990f)
                {
                    bResist = true;
                }
                // Matching resist entries each subtract their strength. For example, a strength of
                // 0.8 against a resist of 0.3 leaves 0.5.
                resist -= status.mStrength;
            }
        }
        if (mbBoss)
        {
            resist -= cConstants.BossBaseResist;
        }
        if (mItemResist[(int)zEffect.mType] > 0)
        {
            resist -= cConstants.ItemResist;
        }
        if (zEffect.mType == cStatusEffect.eType.stun && mStatusEffects[(int)cStatusEffect.eType.stun] > 0)
        {
            // Re-stunning an already stunned dude halves the chance, so 0.5 becomes 0.25.
            resist *= 0.5f;
        }
        if (mbPlayer && cPlayer.Instance.mFamiliar != null)
        {
            foreach(cStatusEffect.eType type in cPlayer.Instance.mFamiliar.mResist)
            {
                if (type == zEffect.mType)
                {
                    // Familiar resistance multiplies the chance by FamiliarResist times the
                    // familiar's level.
                    resist *= cConstants.FamiliarResist * cPlayer.Instance.mFamiliarLevel[(int)cPlayer.Instance.mFamiliarType];
                }
            }
        }
        if (UnityEngine.Random.value <= resist && bResist == false)
        {
            // Durations stack additively with any turns already active.
            mStatusEffects[(int)zEffect.mType] += zEffect.mDuration;
            cMessageManager.Instance.AddStatus(this, zEffect.mType, true);
            switch (zEffect.mType)
            {
                case cStatusEffect.eType.infect:
                    cBoard.Instance.Infect(zEffect.mDuration);
                    break;
                case cStatusEffect.eType.petrify:
                    cBoard.Instance.Petrify();
                    break;
                case cStatusEffect.eType.stun:
                    // Stun always ends up as a single turn, whatever its duration.
                    mStatusEffects[(int)cStatusEffect.eType.stun] = 1;
                    break;
            }
        }
        else
        {
            cMessageManager.Instance.Resist(this, zEffect.mType, bResist);
        }
    }
    public void Cure(cStatusEffect zEffect)
    {
        // numStatusEffects acts as "no effect", so curing it does nothing. Cured types gain
        // mDuration turns of item resistance, which stack.
        if (zEffect.mType != cStatusEffect.eType.numStatusEffects)
        {
            mStatusEffects[(int)zEffect.mType] = 0;
            mItemResist[(int)zEffect.mType] += zEffect.mDuration;
        }
    }
    public bool ProcessStatusEffect()
    {
        // Handles only the first active effect at or after the resume index, so the state machine
        // calls this once per timer tick.
        for (int i = mCurrentStatusEffect; i < mStatusEffects.Length; i++)
        {
            if (mStatusEffects[i] > 0)
            {
                bool bMiss = cStatusEffect.Process((cStatusEffect.eType)i, this);
                // The effect in the last slot keeps its turn when an earlier effect this round has
                // already made the dude miss its turn. mbMissTurn is read before this effect's own
                // result is applied.
                if (i == mStatusEffects.Length - 1)
                {
                    if (mbMissTurn == false)
                    {
                        mStatusEffects[i]--;
                    }
                }
                else
                {
                    mStatusEffects[i]--;
                }
                if (bMiss)
                {
                    mbMissTurn = true;
                }
                // An effect that reaches 0 turns here triggers its end action.
                if (mStatusEffects[i] == 0)
                {
                    EndStatusEffect((cStatusEffect.eType)i);
                }
                mTimer = cConstants.StatusEffectTimer;
                mCurrentStatusEffect = i + 1;
                return false;
            }
        }
        return true;
    }

    void EndStatusEffect(cStatusEffect.eType zType)
    {
        switch(zType)
        {
            case cStatusEffect.eType.gravity:
                // Gravity's end restores normal damage.
                SetDamageMultiplier(1f);
                break;
            case cStatusEffect.eType.countdown:
                // A countdown ending arms mCountdownAttack for the next GetAttack.
                mbCountdownAttack = true;
                break;
        }
    }

    public int GetStatusDuration(cStatusEffect.eType zType)
    {
        return mStatusEffects[(int)zType];
    }

    public int GetBleedCount()
    {
        Debug.Log(name + " bleeding for " + mBleedCount + " turns");
        return mBleedCount;
    }

    public void SetDamageMultiplier(float zMultiplier)
    {
        // Floors the multiplier at 0.1. For example, a request of 0 becomes 0.1.
        mDamageMultiplier = Mathf.Max(zMultiplier, 0.1f);
    }

    public void Init(int zLevel, bool zbReinforcement = false, bool zbBoss = false, bool zbSpawnOnDeath = false)
    {
        // An out-of-range level is clamped. For example, 12 with a range of 1..10 becomes 10.
        mLevel = Mathf.Clamp(zLevel, mMinLevel, mMaxLevel);
        mbReinforcement = zbReinforcement;
        mbSpawningOnDeath = zbSpawnOnDeath;
        // XP is the level, quartered for reinforcements, times the per-type scale still held in
        // mMaxHealth. Level 4, reinforcement and scale 2 give 2. This has to run before
        // SetMaxHealth overwrites that scale.
        mXP = (float)mLevel;
        if (mbReinforcement)
        {
            mXP /= 4f;
        }
        mXP *= mMaxHealth;
        SetMaxHealth(mLevel, zbBoss);
        mbBoss = zbBoss;
        // Bosses without their own limit get the standard threshold, and any limit above it is
        // capped to it.
        if ((mbBoss && mStatusBreak == 0) || mStatusBreak > cConstants.StatusBreakThreshold)
        {
            mStatusBreak = cConstants.StatusBreakThreshold;
        }
    }

    void SetMaxHealth(int zLevel, bool zbBoss = false)
    {
        if (mbPlayer)
        {
            // Reads mLevel, which Init has just clamped. Player health grows linearly from
            // PlayerHealthBase.
            mMaxHealth = cConstants.PlayerHealthBase + (cConstants.PlayerHealthPerLevel * (mLevel - 1));
        }
        else
        {
            // Because mMaxHealth is both the input scale and the result, a second call would scale
            // the already-computed value again.
            mMaxHealth = (cConstants.MonsterHealthBase + (cConstants.MonsterHealthPerLevel * (mLevel - 1))) * mMaxHealth;
            if (zbBoss)
            {
                // Bosses are further scaled by the current quest's boss multiplier.
                mMaxHealth *= cQuestManager.Instance.mBossHealthMultiplier;
            }
        }
        mHealth = mMaxHealth;
    }
    public void StartAttack()
    {
        mAttack.SetAttacker(this);
        // A suicide attack sends its user into dying as the attack starts.
        if (mAttack.mbSuicide)
        {
            mTimer = 1f;
            SetState(eState.dying);
        }
        // Lets the attack state end once the attack object is gone.
        mbAttacked = true;
    }
    public void EnableHealthBar(bool zbEnable, float zTimer = 0f)
    {
        if (mHealthBar != null)
        {
            mHealthBar.gameObject.SetActive(zbEnable);
            // A timer of 0 leaves the bar in its new state until the next call, because Update
            // only counts down positive timers.
            mHealthBarTimer = zTimer;
        }
    }
    public void SetCountdownAttack(cAttack zAttack)
    {
        mCountdownAttack = zAttack;
        // Shows the countdown marker while the stored attack is pending.
        if (mCountdownEffectObj != null)
        {
            mCountdownEffectObj.SetActive(true);
        }
    }

    public void CureHarmfulStatusEffects()
    {
        // Zeroes twelve harmful types. Types not listed here, such as rage and protection, keep
        // their durations, and the icons only refresh at the end of the next status round.
        mStatusEffects[(int)cStatusEffect.eType.theft] = 0;
        mStatusEffects[(int)cStatusEffect.eType.bleed] = 0;
        mStatusEffects[(int)cStatusEffect.eType.blind] = 0;
        mStatusEffects[(int)cStatusEffect.eType.constrict] = 0;
        mStatusEffects[(int)cStatusEffect.eType.burn] = 0;
        mStatusEffects[(int)cStatusEffect.eType.countdown] = 0;
        mStatusEffects[(int)cStatusEffect.eType.poison] = 0;
        mStatusEffects[(int)cStatusEffect.eType.infect] = 0;
        mStatusEffects[(int)cStatusEffect.eType.petrify] = 0;
        mStatusEffects[(int)cStatusEffect.eType.confuse] = 0;
        mStatusEffects[(int)cStatusEffect.eType.sleep] = 0;
        mStatusEffects[(int)cStatusEffect.eType.stun] = 0;
    }

    public void DisplayName()
    {
        // Posts the translated name as a monster message. Appear calls this for every monster that
        // lands in battle.
        cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate(mName));
    }
}
