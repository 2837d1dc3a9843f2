/*
 * Tracks attacks that are in progress. Attacks join the list with AddAttack and leave with
 * RemoveAttack, and AllAttacksComplete is true only when the list is empty.
 */
using UnityEngine;

using System.Collections.Generic;

public class cAttackManager : MonoBehaviour
{
    public static cAttackManager Instance;

    public List<cAttack> mAttackList;

	// Use this for initialization
	void Awake ()
    {
        Instance = this;
        mAttackList = new List<cAttack>();
	}
	
	void Start ()
    {
	
	}

    // Update is called once per frame
    void Update ()
    {
	
	}

    public void AddAttack(cAttack zAttack)
    {
        mAttackList.Add(zAttack);
    }

    public void RemoveAttack(cAttack zAttack)
    {
        // List.Remove drops only the first match, so an attack added twice must be removed twice.
        mAttackList.Remove(zAttack);
    }

    public bool AllAttacksComplete()
    {
        if (mAttackList.Count > 0)
        {
            return false;
        }
        return true;
    }
}
