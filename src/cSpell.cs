using UnityEngine;

/// <summary>
/// Spell definition: the element combination that casts it, its attack object, and an optional
/// summon element.
/// </summary>
public class cSpell : MonoBehaviour
{
	public cGlyph.eType[] mElement;
	public GameObject mAttackObj;
	public int mIndex;

	/// <summary>
	/// numElementTypes means the spell summons nothing.
	/// </summary>
	public cGlyph.eType mSummonType = cGlyph.eType.numElementTypes;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
