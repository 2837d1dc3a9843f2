using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton spell parser. Turns a glyph formation into one spell from mSingleSpell or mComboSpell,
/// and tracks chains, reversals, backfires and leftover glyphs.
/// </summary>
public class cSpellBook : MonoBehaviour {
	public static cSpellBook Instance;
	//-------------------------
	public cSpell[] mSingleSpell;					//Spells cast with 3-6 glyphs of 1 type
	public cSpell[] mComboSpell;					//Spells cast with 4 glyphs of 2 types
	private List<cSpell> mCastList;					//Spells matching the cast command
	private cSpell mCast;
	private int[] mElements;						//Stores how many of each element we have to cast with
	private cGlyph.eType mPrimaryElement;
	private cGlyph.eType mSecondaryElement;
	public int mAftertouch;
	public bool mbBackfire;							//If the spell is a failure
	public float mMultiplier;						//Damage multiplier for crits
	//-------------------------
	public int mChain;								//Consecutive spells using the same element
	private bool mbReversal;						//If the last spell chained and this is a reversal over an entirely new element
	public cGlyph.eType[] mPrevElement;				//Remember up to 2 prev elements
	//-------------------------
	public int mNumSpells;							//Total number of spells the player can cast
	public cGlyph.eType[] mBackfireElement;			//The elements the player failed with
	//-------------------------
	public int[] mUpgradeLevel;						//Damage multiplier for each spell from upgrades
	public int mPowerUps;
	//-------------------------
	public bool mbGoodAttack;						//Sound effects
	public bool mbBadAttack;
	//-------------------------

	void Awake(){
		Instance = this;
	}
	// Use this for initialization
	void Start () {
		mCastList = new List<cSpell>();
		// Eight slots, one per element. IsBackfire and IsReversal find an element's opposite by
		// adding 4 and wrapping at 8.
		mElements = new int[(int)cGlyph.eType.numElementTypes];

		mPrevElement = new cGlyph.eType[2];
		// numElementTypes marks "no previous element", so the first spell of a game can't chain or
		// reverse.
		mPrevElement[0] = cGlyph.eType.numElementTypes;
		mPrevElement[1] = cGlyph.eType.numElementTypes;

		mNumSpells = mSingleSpell.Length + mComboSpell.Length;
		mBackfireElement = new cGlyph.eType[2];

		mUpgradeLevel = new int[mNumSpells];

		// Spell indices run singles first, then combos. GetSpell and the discovery checks depend
		// on this order.
		SetSpellIndeces();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	//-------------------------
	//-------------------------
	public cSpell ParseSpell(List<cGlyph> zGlyphList){
		//Reset sound flags
		mbGoodAttack = false;
		mbBadAttack = false;

		mMultiplier = 1.0f;
		// A formation under 2 glyphs returns null before mCast is cleared, so nothing downstream
		// runs and the chain state is untouched.
		if(zGlyphList.Count < 2){
			return null;
		}
		mCast = null;
		mCastList.Clear();
		List<cGlyph> lStrippedFormation = new List<cGlyph>();

		//Strip out the tmp glyphs
		foreach(cGlyph glyph in zGlyphList){
			if(glyph.mType != cGlyph.eType.numElementTypes){
				lStrippedFormation.Add(glyph);
			}
		}

		// Counting must happen before the parsers run, because they subtract the glyphs a spell
		// uses. Whatever is left becomes aftertouch.
		CountElements(lStrippedFormation);

		//Check backfire
		mbBackfire = IsBackfire(lStrippedFormation);
		// A backfire returns before any chain update or Cast call, so mChain and mPrevElement keep
		// their old values.
		if(mbBackfire){
			Debug.Log("BACKFIRE!");
			cProgressManager.Instance.Backfire();
			return null;
		}

		//Parse combo spells
		if(lStrippedFormation.Count >= 4 && cPlayer.Instance.mbComboSpells){
			mCast = ParseComboSpell(lStrippedFormation);
		}

		//Parse single element spells
		if(mCast == null){
			mCast = ParseSingleSpell(lStrippedFormation);
		}

		if(mCast != null){
			//Check chain/reversal
			if(IsChain()){
				mChain ++;
				// With mChain 3, the multiplier becomes 1 + 3 * ChainDamageMultiplierBase. This
				// replaces any power-up bonus added in CountElements.
				mMultiplier = (1.0f + mChain * cConstants.ChainDamageMultiplierBase);
				cProgressManager.Instance.Chain(mChain);
			}
			else if(IsReversal()){
				cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("spellReversal"));
				// A reversal uses the chain bonus before halving the chain. A chain of 1 drops to
				// 0 rather than staying at 0 by integer division.
				mMultiplier = ((1.0f + mChain * cConstants.ChainDamageMultiplierBase) * cConstants.ReversalDamageMultiplierBase);
				if(mChain > 1){
					mChain /= 2;
				}
				else{
					mChain = 0;
				}
				cProgressManager.Instance.Reversal();
			}
			else{
				mChain = 0;
			}
			// This runs only on a successful cast, so a failed parse leaves the previous elements
			// in place for the next check.
			mPrevElement[0] = mCast.mElement[0];
			mPrevElement[1] = mCast.mElement[1];

			cProgressManager.Instance.UseGlyphs(zGlyphList);

			int lIndex = mCast.mIndex;
			if(!cPlayer.Instance.IsSpellDiscovered(lIndex)){
				cPlayer.Instance.DiscoverSpell(mCast);
				cMessageManager.Instance.AddMonsterMessage(cText.Instance.Translate("uiNewSpell"));

				cPlayer.Instance.AddQuestXP(cConstants.DiscoveryXP);
			}
		}
		// Cast is reported even when mCast is null.
		cProgressManager.Instance.Cast(mCast);

		//Check Aftertouch
		mAftertouch = 0;
		for(int i = 0; i < mElements.Length; i++){
			// The sum of the glyphs left after the chosen spell subtracted its share.
			mAftertouch += mElements[i];
		}
		Debug.Log("Aftertouch + " + mAftertouch);
		if(mCast != null){
			cProgressManager.Instance.Aftertouch(mAftertouch);
		}

		return mCast;
	}
	//-------------------------
	public void AddAftertouch(cAttack zAttack){
		float[] lDamage = new float[mElements.Length];
		for(int i = 0; i < mElements.Length; i++){
			lDamage[i] = mElements[i] * cConstants.AftertouchDamage;	//[BALANCE]
		}

		zAttack.AddAftertouch(lDamage);
	}
	//-------------------------
	//Matches based on a repeated xyxy, needs 4 elements
	public cSpell ParseComboSpell(List<cGlyph> zGlyphList){
		Debug.Log("Parsing combo spell");
		cGlyph.eType[] lElement = new cGlyph.eType[2];
		lElement[0] = cGlyph.eType.numElementTypes;
		lElement[1] = cGlyph.eType.numElementTypes;

		for(int i = 0; i < 3; i++){
			if(GetGlyphAtIndex(zGlyphList, i) == GetGlyphAtIndex(zGlyphList, i + 2)){
				lElement[0] = GetGlyphAtIndex(zGlyphList, i);
				Debug.Log("First matching glyph " + lElement[0]);
				if(GetGlyphAtIndex(zGlyphList, i + 1) == GetGlyphAtIndex(zGlyphList, i + 3)){
					lElement[1] = GetGlyphAtIndex(zGlyphList, i + 1);
					Debug.Log("Second matching glyph " + lElement[1]);
					if(lElement[0] != lElement[1]){
						int lSpellIndex = 0;
						// Element order is ignored, so a combo defined as (a,b) also matches
						// b,a,b,a.
						while(lSpellIndex < mComboSpell.Length){
							cSpell lSpell = mComboSpell[lSpellIndex];
							if((lSpell.mElement[0] == lElement[0] && lSpell.mElement[1] == lElement[1]) ||//AND
							   (lSpell.mElement[1] == lElement[0] && lSpell.mElement[0] == lElement[1])){//OR
								// Removes the four glyphs the combo used from the aftertouch
								// count.
								mElements[(int)lElement[0]] -= 2;
								mElements[(int)lElement[1]] -= 2;
								Debug.Log("Combo spell " + lSpell.name + " found");
								cProgressManager.Instance.ComboType(lSpellIndex);
								return lSpell;
							}
							lSpellIndex ++;
						}
					}
				}
			}
		}

		return null;
	}
	//-------------------------
	//Figure out which spell from the array we've cast based on the most common glyph and how many of them
	private cSpell ParseSingleSpell(List<cGlyph> zGlyphList){
		Debug.Log("Parsing single spell");

		int lNumSimilarGlyphs = 1;
		int lBestNumGlyphs = 0;
		cGlyph.eType lType = cGlyph.eType.numElementTypes;
		cGlyph lGlyph = null;

		for(int i = 1; i < zGlyphList.Count; i++){
			if(zGlyphList[i].mType == zGlyphList[i - 1].mType){
				lNumSimilarGlyphs ++;
				if(lNumSimilarGlyphs > lBestNumGlyphs){
					lBestNumGlyphs = lNumSimilarGlyphs;
					lType = zGlyphList[i].mType;
					lGlyph = zGlyphList[i];
				}
			}
			else{
				lNumSimilarGlyphs = 1;
			}
		}
		if(lBestNumGlyphs > 1){
			// While a summon element is set, a run of 6 is treated as 5.
			if(cPlayer.Instance.mSummonElement != cGlyph.eType.numElementTypes && lBestNumGlyphs == 6){
				lBestNumGlyphs = 5;
			}
			mElements[(int) lType] -= lBestNumGlyphs;
			// Each element owns 5 consecutive entries for run lengths 2 to 6. For example, type 1
			// with a run of 4 gives index 1*5+2 = 7.
			int lIndex = (int) lType * 5 + (lBestNumGlyphs - 2);
			mCast = mSingleSpell[lIndex];

			// lGlyph is the last glyph of the best run.
			if(lBestNumGlyphs == 4){
				lGlyph.PowerUp(true);
			}
		}
		return mCast;
	}
	//-------------------------
	//Count how many of each element are cast
	private void CountElements(List<cGlyph> zGlyphList){
		for(int i = 0; i < mElements.Length; i++){
			mElements[i] = 0;
		}
			
		foreach(cGlyph glyph in zGlyphList){
			// Skips placeholder and out-of-range types, so they never index past the array.
			if((int) glyph.mType < (int) cGlyph.eType.numElementTypes){
				mElements[(int) glyph.mType] ++;
			}
		}

		// This is added onto the 1.0 that ParseSpell has just set.
		mMultiplier += (cConstants.PowerUpDamageMultiplier * mPowerUps);//Total multiplier from powerups
	}
	//-------------------------
	//Useful for checking past the end of the list
	private cGlyph.eType GetGlyphAtIndex(List<cGlyph> zGlyph, int zIndex){
		if(zIndex < zGlyph.Count){
			return zGlyph[zIndex].mType;
		}
		return cGlyph.eType.numElementTypes;
	}
	//-------------------------
	//Compare the glyphs we're casting and see if they contain a matching opposite element pair
	private bool IsBackfire(List<cGlyph> zGlyphList){
		Debug.Log("Checking backfire");
		for(int first = 0; first < zGlyphList.Count - 1; first ++){
			for(int second = first; second < zGlyphList.Count; second ++){
				int lFirstType = (int) zGlyphList[first].mType;
				int lOppositeType = (lFirstType + 4);
				// For example, type 6 pairs with 6 + 4 - 8 = 2.
				if(lOppositeType >= (int) cGlyph.eType.numElementTypes){
					lOppositeType -= (int) cGlyph.eType.numElementTypes;
				}
				int lSecondType = (int) zGlyphList[second].mType;
				if(lOppositeType == lSecondType){
					Debug.Log("Contains " + (cGlyph.eType) lFirstType + " and " + (cGlyph.eType) lSecondType);
					mBackfireElement[0] = (cGlyph.eType) lFirstType;
					mBackfireElement[1] = (cGlyph.eType) lSecondType;
					return true;
				}
			}
		}
		return false;
	}
	//-------------------------
	//If the spell we've specified is the same element as the previous spell. Light->Light->Light->?
	private bool IsChain(){
		for(int i = 0; i < mPrevElement.Length; i++){
			for(int j = 0; j < mCast.mElement.Length; j++){
				if(mPrevElement[i] == mCast.mElement[j]){
					return true;
				}
			}
		}
		return false;
	}
	//-------------------------
	//Check if chain is broken but with elements that have a close relation. Light->Light->Light->Dark
	private bool IsReversal(){
		if(mChain == 0){
			Debug.Log("No chain - no reversal");
			return false;
		}
		for(int i = 0; i < mPrevElement.Length; i++){
			// A numElementTypes entry gives a value that no spell element should equal.
			int lOppositeType = (int) mPrevElement[i] + 4;
			if(lOppositeType >= (int) cGlyph.eType.numElementTypes){
				lOppositeType -= (int) cGlyph.eType.numElementTypes;
			}
			for(int j = 0; j < mCast.mElement.Length; j++){
				if((int) mCast.mElement[j] == lOppositeType){
					return true;
				}
			}
		}
		return false;
	}
	//-------------------------
	public void StartGame(){
		mChain = 0;
		mPrevElement[0] = cGlyph.eType.numElementTypes;
		mPrevElement[1] = cGlyph.eType.numElementTypes;
	}
	//-------------------------
	//Find a spell from the library based on its index
	//Used for displaying spell icons
	public cSpell GetSpell(int zIndex){
		if(zIndex < mSingleSpell.Length){
			return mSingleSpell[zIndex];
		}
		else{
			// Indices at or past the single count map into the combo list.
			return mComboSpell[(zIndex - mSingleSpell.Length)];
		}
	}
	//-------------------------
	private void SetSpellIndeces(){
		int lIndex = 0;
		foreach(cSpell lSpell in mSingleSpell){
			lSpell.mIndex = lIndex ++;
		}
		foreach(cSpell lSpell in mComboSpell){
			lSpell.mIndex = lIndex ++;
		}
	}
	//-------------------------
	//Tier is elements required to cast
	public int GetSpellTier(int zIndex){
		cSpell lSpell = GetSpell(zIndex);
		int lTier = lSpell.mElement.Length - 1;
		if(lSpell.mElement[0] != lSpell.mElement[1]){
			lTier ++;
		}
		return lTier;
	}
}
