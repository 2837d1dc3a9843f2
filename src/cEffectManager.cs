/*
 * Tracks running effects plus a short timer; AllEffectsFinished is true only once the list is
 * empty and the timer has run out.
 */
using System.Collections.Generic;
using UnityEngine;

public class cEffectManager : MonoBehaviour
{
    public static cEffectManager Instance;
    
    List<cEffect> mEffectList;

    float mTimer;

	// Use this for initialization
	void Awake ()
    {
        Instance = this;
        mEffectList = new List<cEffect>();
	}
	
	void Start ()
    {
	
	}

    // Update is called once per frame
    void Update ()
    {
		if (mTimer > 0.0f)
        {
            mTimer -= Time.deltaTime;
        }
	}

    public void AddEffect(cEffect zEffect)
    {
        mEffectList.Add(zEffect);
    }

    public void RemoveEffect(cEffect zEffect)
    {
        mEffectList.Remove(zEffect);
        // Each removal starts a 0.1-second delay unless one is already running, so
        // AllEffectsFinished stays false briefly after the last effect ends.
        if (mTimer <= 0.0f)
        {
            mTimer = 0.1f;
        }
    }

    public bool AllEffectsFinished()
    {
        if (mTimer > 0.0f)
        {
            return false;
        }
        if (mEffectList.Count > 0)
        {
            return false;
        }
        return true;
    }

    public void AddDelay(float zDelay = 0.1f)
    {
        // Overwrites any running delay, even a longer one.
        mTimer = zDelay;
    }

}
