/*
 * Runs one spell or attack from charge through to status effects as a small state machine ticked
 * in Update. The caller adds defenders, and SetAttacker then activates the attack, splits damage
 * among several defenders and enters charge or attack. Charge waits for effects to finish or for
 * Charged. Attack spawns a muzzle flash plus one delivery: an arc, projectiles, reverse
 * projectiles or direct hit effects. Hit waits until mHits matches the defender count. Status
 * applies defender effects and then attacker effects half a second apart, then unregisters from
 * cAttackManager and destroys itself. Hit is the per-target callback that deals damage and reports
 * elemental strength or weakness.
 */
using System.Collections.Generic;
using UnityEngine;

public class cAttack : MonoBehaviour
{
    public string mName;
    private cDude mAttacker;
    private List<cDude> mDefenders;
    private List<cDude> mAllies;
    /// <summary>
    /// Stages only move forward: charge to attack through Update or Charged, attack to hit through
    /// CreateHitEffect, hit to status once the hits are counted.
    /// </summary>
    public enum eState
    {
        charge,
        attack,
        hit,
        status
    }
    private eState mState;
    public bool mbArea;
    public int mMinLevel;

    public GameObject mChargeEffectObj;
    public GameObject mAttackEffectObj;
    public GameObject mHitEffectObj;
    public GameObject mBackgroundEffectObj;
    public cFrame.eLocation mTargetLocation = cFrame.eLocation.body;
    public GameObject mMuzzleflashObj;
    public GameObject mArcObj;//If using an arc as an attack
    public GameObject mBoardEffectObj;
    public GameObject mReverseProjectileObj;
    private cArc mArc;
    public int mAttackFrameIndex;
    public float mAttackFrameTimer;
    public cFrame.eLocation mStartLocation;
    public bool mbActive;
    public float[] mDamageBase;
    private cDamage mDamage;
    public float mHeal;
    public cStatusEffect[] mDefenderStatusEffect;
    public cStatusEffect[] mAttackerStatusEffect;
    public cStatusEffect[] mCure;
    public int mInfluence;
    /// <summary>
    /// Defaults to numElementTypes, the same value SetElement stores when no second element is
    /// given.
    /// </summary>
    public cGlyph.eType mInfluenceType = cGlyph.eType.numElementTypes;
    /// <summary>
    /// Counts Hit calls plus one per reinforcement spawn, and the hit stage ends when this equals
    /// the defender count.
    /// </summary>
    private int mHits;
    public cMonsterManual.eMonsterType mReinforcementType;
    public int mMaxMonsters;
    public int mPowerUp;
    public int mCooldown;
    public bool mbTargetSelf;
    public bool mbSuicide;

    public cAttack mCountdownAttack;

    private int mStatusIndex;
    private float mStatusTimer;
    /// <summary>
    /// Null until SetElement is called, after which it always has two entries.
    /// </summary>
    private cGlyph.eType[] mElement;

    void Awake()
    {
        mDefenders = new List<cDude>();
        mAllies = new List<cDude>();
        mbActive = false;
        cEffectManager.Instance.AddDelay(0.1f);
        // Damage is built from the inspector base values at creation, and later multiplier,
        // aftertouch, gear and bonus calls all change this one object.
        mDamage = new cDamage(mDamageBase);
        // Registered here and removed again in the status stage just before the object is
        // destroyed.
        cAttackManager.Instance.AddAttack(this);
    }

    // Start is called before the first frame update
    void Start()
    {
        mHits = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if(mbActive)
        {
            switch(mState)
            {
                case eState.charge:
                    // Charge ends when every effect has finished, or earlier if Charged is called.
                    if(cEffectManager.Instance.AllEffectsFinished())
                    {
                        SetState(eState.attack);
                    }
                break;
                case eState.attack:
                    // Arc attacks produce their hit only after the arc deactivates itself, and
                    // only the first defender gets a hit effect. Once the arc object is destroyed,
                    // mArc compares equal to null in Unity, so this runs once.
                    if(mArc != null && !mArc.mbActive)
                    {
                        CreateHitEffect(mDefenders[0]);
                        Destroy(mArc.gameObject);
                    }
                break;
                case eState.hit:
                    // mHits must equal the defender count exactly: two defenders need two counted
                    // hits.
                    if(mHits == mDefenders.Count)
                    {
                        SetState(eState.status);
                    }
                break;
                case eState.status:
                    mStatusTimer -= Time.deltaTime;
                    if(mStatusTimer <= 0.0f)
                    {
                        // Defender effects go first. Clearing the list afterwards sends later
                        // ticks to the attacker branch.
                        if(mDefenders.Count > 0)
                        {
                            if(mStatusIndex < mDefenderStatusEffect.Length)
                            {
                                foreach(cDude defender in mDefenders)
                                {
                                    // Dead defenders are skipped, but the index still advances.
                                    if(defender.mHealth > 0.0f)
                                    {
                                        defender.AddStatusEffect(mDefenderStatusEffect[mStatusIndex]);
                                    }
                                }
                                mStatusIndex++;
                                // Using += keeps the half-second spacing even when a frame
                                // overshoots.
                                mStatusTimer += 0.5f;
                            }
                            else
                            {
                                // The timer is still at or below zero here, so the attacker
                                // effects start on the next frame with no wait.
                                mDefenders.Clear();
                                mStatusIndex = 0;
                            }
                        }
                        else
                        {
                            if(mStatusIndex < mAttackerStatusEffect.Length)
                            {
                                mAttacker.AddStatusEffect(mAttackerStatusEffect[mStatusIndex]);
                                mStatusIndex++;
                                mStatusTimer += 0.5f;
                            }
                            else
                            {
                                // The final step unregisters the attack and destroys its own
                                // object.
                                cAttackManager.Instance.RemoveAttack(this);
                                Destroy(gameObject);
                            }
                        }
                    }
                break;
            }
        }
    }

    private void SetState(eState zState)
    {
        mState = zState;
        switch(mState)
        {
            case eState.charge:
                if(mChargeEffectObj != null)
                {
                    GameObject parent = mAttacker.GetLocation(mStartLocation);//Attach the charge effect to its start location
                    Vector3 pos = mAttacker.transform.position;
                    if(parent != null)
                    {
                        pos = parent.transform.position;
                    }
                    GameObject effect = (GameObject)Instantiate(mChargeEffectObj, pos - Vector3.forward, Quaternion.identity);
                    if(parent != null)
                    {
                        effect.transform.SetParent(parent.transform);
                    }
                    cEffect ec = effect.GetComponent<cEffect>();
                    ec.mAttack = this;
                    // The camera only turns to the attacker here when a charge effect exists.
                    cCamera.Instance.SetTarget(mAttacker.transform.position);
                }
            break;
            case eState.attack:
                
                if(mMuzzleflashObj != null)
                {
                    CreateMuzzleFlash();
                }
                // Only one delivery kind is used, chosen in this order: arc, projectile, reverse
                // projectile, then direct hit effects on every defender. The muzzle flash is
                // independent of that choice.
                if(mArcObj != null)
                {
                    CreateArc();
                }
                else if(mAttackEffectObj != null)
                {
                    foreach(cDude defender in mDefenders)
                    {
                        CreateProjectile(defender);
                    }
                    cCamera.Instance.SetTarget(mDefenders[0].transform.position);
                }
                else if(mReverseProjectileObj != null)
                {
                    foreach(cDude defender in mDefenders)
                    {
                        CreateReverseProjectile(defender);
                    }
                }
                else
                {
                    foreach(cDude defender in mDefenders)
                    {
                        CreateHitEffect(defender);
                    }
                }
            break;
            case eState.hit:
                if(mMaxMonsters > 0)
                {
                    // A reinforcement spawn counts as one hit toward the defender count.
                    cMonsterManual.Instance.SpawnMonster(mReinforcementType, -1, mAttacker.mMinLevel, true);
                    mHits++;
                }
                foreach(cStatusEffect sEffect in mCure)
                {
                    mAttacker.Cure(sEffect);
                    // Only the player's cures also clear the matching board effect.
                    if(mAttacker.mbPlayer)
                    {
                        cBoard.Instance.RemoveEffect(sEffect.mType);
                    }
                }
                break;
                case eState.status:
                mStatusIndex = 0;
            break;
        }
    }

    public void CreateHitEffect(cDude zDude)
    {
        if(mHitEffectObj != null)
        {
            // GetLocation must return an object here, because unlike the projectile paths this one
            // has no fallback to the dude's own object.
            Vector3 pos = zDude.GetLocation(mTargetLocation).transform.position;
            GameObject effect = (GameObject)Instantiate(mHitEffectObj, pos - Vector3.forward, Quaternion.identity);
            cEffect ec = effect.GetComponent<cEffect>();
            ec.SetTarget(zDude);
            ec.mAttack = this;
            // The effect takes the scale of the dude's parent, so the dude must have a parent.
            Vector3 parentScale = zDude.transform.parent.localScale;
            effect.transform.localScale = parentScale;
            cCamera.Instance.SetTarget(zDude.transform.position);
            // Board influence happens only when there is a hit effect object.
            if(mInfluence > 0)
            {
                cBoard.Instance.Influence(mInfluenceType, mInfluence);
            }
        }
        if(mBoardEffectObj != null)
        {
            Instantiate(mBoardEffectObj, cBoard.Instance.mAnchorObj.transform.position, Quaternion.identity);
        }
        // On the direct path this is called once per defender and re-enters the hit stage each
        // time, without resetting mHits.
        SetState(eState.hit);
    }

    public void Hit(cDude zDude)
    {
        // The attacker never damages itself, but the heal and power-up below still apply and the
        // hit is still counted.
        if(zDude != mAttacker)
        {
            zDude.Damage(mDamage);
            
            if(mElement != null && !zDude.mbPlayer)
            {
                bool bGood = false;
                bool bBad = false;
                // This check runs for monsters only. An element matching a strong type marks a
                // poor attack and one matching a weak type marks a critical hit. When both match
                // they cancel out and no message is shown.
                foreach(var strong in zDude.mStrong)
                {
                    for(int i=0;i<mElement.Length;i++)
                    {
                        if((int)mElement[i] == (int)strong)
                        {
                            bBad = true;
                        }
                    }
                }
                foreach(var weak in zDude.mWeak)
                {
                    for(int i=0;i<mElement.Length;i++)
                    {
                        if((int)mElement[i] == (int)weak)
                        {
                            bGood = true;
                        }
                    }
                }
                if(bGood && !bBad)
                {
                    cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiCriticalHit"));
                    cSpellBook.Instance.mbGoodAttack = true;
                    cAudio.Instance.PlayClip(cAudio.eSound.criticalHit);
                }
                else if(bBad && !bGood)
                {
                    cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiPoorAttack"));
                    cSpellBook.Instance.mbBadAttack = true;
                    cAudio.Instance.PlayClip(cAudio.eSound.poorAttack);
                }
            }
        }
        if(mHeal > 0.0f)
        {
            // Healing is applied as negative pure damage to the attacker, once per Hit call.
            mAttacker.Damage(new cDamage(cDamage.eType.pure, -mHeal));
        }
        if(mPowerUp > 0)
        {
            cBoard.Instance.PowerUp(mPowerUp);
        }
        mHits++;
    }

    public void SetAttacker(cDude zAttacker)
    {
        mAttacker = zAttacker;
        mbActive = true;
        // Defenders must be added before this call, because mDefenders[0] is used to aim the
        // camera and place the background effect.
        Vector3 defDir = mDefenders[0].transform.position - mAttacker.transform.position;
        // Aims the camera one unit from the attacker toward the first defender.
        cCamera.Instance.SetTarget(mAttacker.transform.position + defDir.normalized);
        if(mChargeEffectObj != null)
        {
            SetState(eState.charge);
        }
        else
        {
            SetState(eState.attack);
        }
        Debug.Log("Attack " + name + " starting");
        Vector3 middle = (mDefenders[0].transform.position + mAttacker.transform.position) / 2.0f;
        if(mBackgroundEffectObj != null)
        {
            Instantiate(mBackgroundEffectObj, middle, Quaternion.identity);
        }

        // Several defenders split the damage between them, while a single defender takes it whole.
        if(mDefenders.Count > 1)
        {
            mDamage.SplitDamage(mDefenders.Count);
        }
        if(mCountdownAttack != null)
        {
            mAttacker.SetCountdownAttack(mCountdownAttack);
        }       
    }

    public void SetElement(cGlyph.eType zElement1, cGlyph.eType zElement2 = cGlyph.eType.numElementTypes)
    {
        // There are always two slots, and a one-element spell stores numElementTypes in the
        // second.
        mElement = new cGlyph.eType[2];
        mElement[0] = zElement1;
        mElement[1] = zElement2;
    }

    public void AddDefender(cDude zDefender)
    {
        Debug.Log("Adding defender " + zDefender.name);
        mDefenders.Add(zDefender);
    }

    public void AddAlly(cDude zAlly)
    {
        mAllies.Add(zAlly);
    }

    public void SetMultiplier(float zMultiplier)
    {
        // Scales the damage and the heal alike.
        mDamage.ApplyMultiplier(zMultiplier);
        mHeal *= zMultiplier;
    }

    public void AddAftertouch(float[] zAftertouch)
    {
        // Adds damage type by type, so zAftertouch must be no longer than the damage array.
        for(int i=0;i<zAftertouch.Length;i++)
        {
            mDamage.mDamage[i] += zAftertouch[i];
        }
    }

    public void AddGearModifiers()
    {
        // One gear item is read per gear type slot, chosen by the player's equipped index.
        for(int i=0;i<cPlayer.Instance.mGearIndex.Length;i++)
        {
            cGear gear = cGearManager.Instance.GetGear((cGear.eType)i, cPlayer.Instance.mGearIndex[i]);
            int level = cGearManager.Instance.GetGearLevel((cGear.eType)i, cPlayer.Instance.mGearIndex[i]);
            foreach(var attack in gear.mAttack)
            {
                // Gear raises only damage types the spell already deals, by GearAttack per level:
                // level 3 adds 3 * GearAttack.
                if(mDamage.mDamage[(int)attack] > 0.0f)
                {
                    mDamage.mDamage[(int)attack] += cConstants.GearAttack * level;
                }
                // Non-physical gear also lowers the opposite element when the spell deals it, and
                // lowers it more at low levels: level 5 removes nothing, level 1 removes 4 *
                // GearNegativeAttack.
                if(attack != cDamage.eType.physical)
                {
                    cGlyph.eType opposite = cGlyphManager.Instance.GetOppositeType((cGlyph.eType)attack);
                    if(mDamage.mDamage[(int)opposite] > 0.0f)
                    {
                        mDamage.mDamage[(int)opposite] -= cConstants.GearNegativeAttack * (5-level);
                    }
                }
            }
        }
    }

    private void CreateProjectile(cDude zTarget)
    {
        //Get the starting location
        GameObject parent = mAttacker.GetLocation(mStartLocation);
        Vector3 pos = mAttacker.transform.position;
        if(parent != null)
        {
            pos = parent.transform.position;
        }
        GameObject effect = (GameObject)Instantiate(mAttackEffectObj, pos - Vector3.forward, Quaternion.identity);//Place it in front of its target by 1.0f
        cEffect ec = effect.GetComponent<cEffect>();
        ec.mAttack = this;
        // Aims at the named body location if the target has one, and otherwise at the target
        // itself.
        GameObject location = zTarget.GetLocation(mTargetLocation);
        if(location != null)
        {
            ec.SetTarget(location, zTarget);
        }
        else
        {
            ec.SetTarget(zTarget.gameObject, zTarget);
        }
        
    }

    private void CreateReverseProjectile(cDude zTarget)
    {
        // Reverse projectiles start at the target and fly back to the attacker, who receives the
        // effect's target.
        GameObject parent = zTarget.GetLocation(mStartLocation);
        Vector3 pos = zTarget.transform.position;
        if(parent != null)
        {
            pos = parent.transform.position;
        }
        GameObject effect = (GameObject)Instantiate(mReverseProjectileObj, pos - Vector3.forward, Quaternion.identity);//Place it in front of its target by 1.0f
        cEffect ec = effect.GetComponent<cEffect>();
        ec.mAttack = this;
        GameObject location = mAttacker.GetLocation(mTargetLocation);
        if(location != null)
        {
            ec.SetTarget(location, mAttacker);
        }
        else
        {
            ec.SetTarget(mAttacker.gameObject, mAttacker);
        }
    }

    private void CreateMuzzleFlash()
    {
        GameObject parent = mAttacker.GetLocation(mStartLocation);
        Vector3 pos = mAttacker.transform.position;
        if(parent != null)
        {
            pos = parent.transform.position;
        }
        GameObject flash = (GameObject)Instantiate(mMuzzleflashObj, pos - Vector3.forward, Quaternion.identity);
        // Parented so the flash follows the start location.
        if(parent != null)
        {
            flash.transform.SetParent(parent.transform);
        }
    }

    private void CreateArc()
    {
        GameObject arc = Instantiate(mArcObj);
        mArc = arc.GetComponent<cArc>();
        GameObject start = mAttacker.GetLocation(mStartLocation);
        if(start == null)
        {
            start = mAttacker.gameObject;
        }
        mArc.mStart = start.transform;
        // An arc only ever reaches the first defender.
        GameObject end = mDefenders[0].GetLocation(mTargetLocation);
        if(end == null)
        {
            end = mDefenders[0].gameObject;
        }
        mArc.mEnd = end.transform;
        mArc.GenerateMesh();
    }

    public void Charged()
    {
        
        // Ignored outside the charge stage, so a late call cannot restart the attack.
        if(mState == eState.charge)
        {
            SetState(eState.attack);
        }
    }

    public void AddBonusDamage(float zDamage)
    {
        Debug.Log("Adding " + zDamage + " bonus damage to spell");
        mDamage.AddBonusDamage(zDamage);
        // The bonus is also added to healing, but only for spells that already heal.
        if(mHeal > 0.0f)
        {
            mHeal += zDamage;
        }
    }
}
