/*
 * Holds per-element glyph sprites and effect prefabs, each array indexed by the glyph type's enum
 * value, plus translated glyph and summon names. The spawn methods clone an effect prefab at a
 * glyph's position and, for projectiles, send it toward a target through cEffect.SetTarget. The
 * cast and projectile spawns skip glyphs of type numElementTypes, which has no prefab entry.
 * GetOppositeType pairs each element with the one four places further along, wrapping past the
 * end.
 */
using UnityEngine;

public class cGlyphManager : MonoBehaviour {
	public static cGlyphManager Instance;
	public Sprite[] mGlyphSprite;
	public GameObject[] mCastObj;
	public GameObject[] mNeighbourEffectObj;
	public GameObject[] mProjectileEffectObj;
	public GameObject[] mSummonObj;
	public GameObject[] mLimitBreakObj;
	// Use this for initialization
	void Awake () {
		Instance = this;
	}
	
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

	}
	public Sprite GetSprite(cGlyph.eType zType){
		return mGlyphSprite [(int)zType];
	}
	public void SpawnNeighbourEffect(cGlyph zGlyph, cGlyph zNeighbour){
		// The effect starts at the neighbour, one unit toward the camera along z, and flies to
		// zGlyph itself.
		GameObject vObj = (GameObject)Instantiate(mProjectileEffectObj[(int)zGlyph.mType], zNeighbour.transform.position - Vector3.forward, Quaternion.identity);
		cEffect vEffect = vObj.GetComponent<cEffect>();
		vEffect.SetTarget (zGlyph.gameObject, null);
	}
	public void SpawnCastEffect(cGlyph zGlyph){
		// numElementTypes has no prefab entry, so that type spawns nothing.
		if(zGlyph.mType != cGlyph.eType.numElementTypes)
			Instantiate (mCastObj [(int)zGlyph.mType], zGlyph.transform.position, Quaternion.identity);
	}
	public void SpawnProjectileEffect(cGlyph zGlyph){
		if (zGlyph.mType != cGlyph.eType.numElementTypes) {
			GameObject vObj = (GameObject)Instantiate (mProjectileEffectObj [(int)zGlyph.mType], zGlyph.transform.position - Vector3.forward, Quaternion.identity);
			cEffect vEffect = vObj.GetComponent<cEffect> ();
			// The projectile flies from the glyph to the weapon location of the player's
			// character.
			vEffect.SetTarget (cPlayer.Instance.mDude.GetLocation (cFrame.eLocation.weapon), null);
		}
	}
	public cGlyph.eType GetOppositeType(cGlyph.eType zType){
		// Adds four and wraps once past numElementTypes, so applying the method twice returns the
		// original type whenever the element count is eight.
		int vType = (int)zType + 4;

		if (vType >= (int)cGlyph.eType.numElementTypes)
			vType -= (int)cGlyph.eType.numElementTypes;

		return (cGlyph.eType)vType;
	}
	public string GetGlyphName(cGlyph.eType zType){
		// Any type not listed, such as numElementTypes, gives an empty string.
		string vString = string.Empty;
		if (zType == cGlyph.eType.sun) {
			vString = cText.Instance.Translate ("glyphSun");
		} else if (zType == cGlyph.eType.air) {
			vString = cText.Instance.Translate ("glyphAir");
		} else if (zType == cGlyph.eType.water) {
			vString = cText.Instance.Translate ("glyphWater");
		} else if (zType == cGlyph.eType.arcane) {
			vString = cText.Instance.Translate ("glyphArcane");
		} else if (zType == cGlyph.eType.moon) {
			vString = cText.Instance.Translate ("glyphMoon");
		} else if (zType == cGlyph.eType.earth) {
			vString = cText.Instance.Translate ("glyphEarth");
		} else if (zType == cGlyph.eType.fire) {
			vString = cText.Instance.Translate ("glyphFire");
		} else if (zType == cGlyph.eType.primal) {
			vString = cText.Instance.Translate ("glyphPrimal");
		}
		return vString;
	}
	/// <summary>
	/// Uses the level-six spell text key of each element; unlisted types give an empty string.
	/// </summary>
	public string GetSummonName(cGlyph.eType zType){
		string vString = string.Empty;
		if (zType == cGlyph.eType.sun) {
			vString = cText.Instance.Translate ("spellSun6");
		} else if (zType == cGlyph.eType.air) {
			vString = cText.Instance.Translate ("spellAir6");
		} else if (zType == cGlyph.eType.water) {
			vString = cText.Instance.Translate ("spellWater6");
		} else if (zType == cGlyph.eType.arcane) {
			vString = cText.Instance.Translate ("spellArcane6");
		} else if (zType == cGlyph.eType.moon) {
			vString = cText.Instance.Translate ("spellMoon6");
		} else if (zType == cGlyph.eType.earth) {
			vString = cText.Instance.Translate ("spellEarth6");
		} else if (zType == cGlyph.eType.fire) {
			vString = cText.Instance.Translate ("spellFire6");
		} else if (zType == cGlyph.eType.primal) {
			vString = cText.Instance.Translate ("spellPrimal6");
		}
		return vString;
	}
}
