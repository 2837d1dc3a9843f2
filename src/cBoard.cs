/*
 * Builds and runs the hexagonal glyph board and the four ground slots that monsters stand on.
 * GenerateBoard places the glyphs, links neighbours by distance, spawns the grounds for the quest
 * environment and may rig the opening glyphs for a tutorial. During play, other code passes
 * spelled chains to FlipGlyphs, CleanNeighbours, SpreadInfection and InvalidateGlyphs, and applies
 * board-wide effects through the random pickers. mGlyphList is the shared state; its order is
 * creation order, and RigBoard depends on that order. Collapse hands glyphs to Update, which
 * destroys them one by one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class cBoard : MonoBehaviour {
	public static cBoard Instance;
	/// <summary>
	/// Glyphs in creation order: index 0 is the centre, then rings in walk order. Indexes are also
	/// used in the "GlyphNN" names.
	/// </summary>
	private List<cGlyph> mGlyphList;
	/// <summary>
	/// Glyphs still waiting to be killed by Update after Collapse. Only valid while mbCollapse is
	/// set.
	/// </summary>
	private List<cGlyph> mCollapseList;
	public GameObject mGlyphObj;
	public GameObject mAnchorObj;
	/// <summary>
	/// Stagger counter shared by CreateGlyph and FlipGlyphs; each glyph's mTimer is set from it so
	/// glyphs animate in sequence.
	/// </summary>
	private float mDelay;
	public GameObject[] mGroundObj;
	public Transform[] mGroundPos;
	public cGround[] mGround;
	public Transform mSummonGround;
	public Image[] mFiligree;
	public Sprite[] mFiligreeTop;
	public Sprite[] mFiligreeBottom;
	/// <summary>
	/// Sorting layer per ground slot, indexed like mGround and mGroundPos. SortGround reapplies it
	/// when grounds change slots.
	/// </summary>
	private string[] mSortingLayerName;
	public float[] mGroundScale;
	private bool mbCollapse;
	private float mCollapseTimer;
	/// <summary>
	/// Glyphs that FlipGlyphs forced for a tutorial. CheckHighlightList extends and consumes it,
	/// and HighlightInfectedNeighbours empties it.
	/// </summary>
	public List<cGlyph> mHighlightList;

	private void Awake() {
		Instance = this;
		mGlyphList = new List<cGlyph> ();
		// Fixed at four slots. Start sizes mSortingLayerName from this length, so it must be
		// allocated here before Start runs.
		mGround = new cGround[4];
	}

	void Start () {
		// The quest environment enum is used as an index into the sprite arrays, so they need one
		// entry per environment in enum order.
		mFiligree [0].sprite = mFiligreeTop [(int)cQuestManager.Instance.mQuest.mEnvironment];
		mFiligree [1].sprite = mFiligreeTop [(int)cQuestManager.Instance.mQuest.mEnvironment];
		mFiligree [2].sprite = mFiligreeBottom [(int)cQuestManager.Instance.mQuest.mEnvironment];
		mFiligree [3].sprite = mFiligreeBottom [(int)cQuestManager.Instance.mQuest.mEnvironment];
		mSortingLayerName = new string[mGround.Length];
		// These names must match the layers GenerateBoard uses per slot: slots 0 and 1 are front,
		// 2 is mid and 3 is back.
		mSortingLayerName [0] = "Monster / Front";
		mSortingLayerName [1] = "Monster / Front";
		mSortingLayerName [2] = "Monster / Mid";
		mSortingLayerName [3] = "Monster / Back";
		mHighlightList = new List<cGlyph> ();
	}

	void Update () {
		if (mbCollapse) {
			// Kills one random remaining glyph every 0.1 seconds at most one per frame. Adding 0.1
			// rather than resetting keeps leftover time, so 37 glyphs take about 3.7 seconds. Once
			// the list is empty the collapse ends.
			if (mCollapseList.Count > 0) {
				if (mCollapseTimer <= 0) {
					cGlyph glyph = mCollapseList [Random.Range (0, mCollapseList.Count)];
					glyph.SetState (cGlyph.eState.die);
					mCollapseTimer += 0.1f;
					mCollapseList.Remove (glyph);
				} else {
					mCollapseTimer -= Time.deltaTime;
				}
			} else {
				mbCollapse = false;
			}
		}
	}

	public void GenerateBoard() {
		mGlyphList.Clear ();
		mDelay = 0.0f;

		Debug.Log ("Generating board");

		mGlyphList = new List<cGlyph> ();

		float spacing = 1.0f;

		transform.position = mAnchorObj.transform.position;
		transform.rotation = Quaternion.identity;
		int count = 0;

		// numElementTypes is passed as a sentinel that makes CreateGlyph choose a random element.
		CreateGlyph (mAnchorObj.transform.position, cGlyph.eType.numElementTypes);
		// Each ring starts ring units above the anchor, turns 120 degrees, then walks six sides of
		// ring steps, turning 60 degrees after each side. This traces a hexagon. Translate moves
		// along the rotated local up axis.
		for (int ring = 1; ring < 6; ring++) {
			transform.position = mAnchorObj.transform.position + Vector3.up * ring * spacing;
			transform.rotation = Quaternion.identity;
			transform.Rotate (Vector3.forward * 120);
			for (int segment = 0; segment < 6; segment++) {
				for (int step = 0; step < ring; step++) {
					transform.Translate (Vector3.up * spacing);
					// Only the first 36 walk positions get a glyph, which covers rings 1 to 3 (6 +
					// 12 + 18). Rings 4 and 5 only move the transform. The board therefore has 37
					// glyphs including the centre.
					if (count++ < 36) {
						CreateGlyph (transform.position, cGlyph.eType.numElementTypes);
					}
				}
				transform.Rotate (Vector3.forward * 60);
			}
		}

		// The board transform was used as a walking cursor, so it is reset before links are
		// measured from glyph positions.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		GenerateLinks ();

		for (int i = 0; i < mGlyphList.Count; i++) {
			mGlyphList[i].name = "Glyph" + i.ToString("D2");
		}

		Debug.Log ("Creating ground for " + cQuestManager.Instance.mQuest.mEnvironment);
		for (int i = 0; i < mGroundPos.Length; i++) {
			// Each slot spawns the environment's ground prefab at its position. Slot 0 gets its
			// child BoxCollider turned off; GetGround hands this slot to the player.
			GameObject groundObj = (GameObject)Instantiate (mGroundObj [(int)cQuestManager.Instance.mQuest.mEnvironment], mGroundPos [i].position, Quaternion.identity);
			switch (i) {
			case 0:
				cMonsterManual.Instance.SetSpriteLayers (groundObj, "Monster / Front");

				BoxCollider collider = groundObj.GetComponentInChildren<BoxCollider> ();
				collider.enabled = false;

				break;
			case 1:
				cMonsterManual.Instance.SetSpriteLayers (groundObj, "Monster / Front");
				break;
			case 2:
				cMonsterManual.Instance.SetSpriteLayers (groundObj, "Monster / Mid");
				break;
			case 3:
				cMonsterManual.Instance.SetSpriteLayers (groundObj, "Monster / Back");
				break;
			}
			mGround [i] = groundObj.GetComponent<cGround> ();
			mGround [i].mTargetScale = Vector3.one * mGroundScale [i];
		}

		// && binds tighter than ||, so the board is rigged when the tutorial for the current spell
		// length is unseen. Lengths 3 to 6 each map to one tutorial. The combo rig is tried only
		// when none of those applies.
		if (cPlayer.Instance.mSpellLength == 3 && !cTutorial.Instance.HasViewed (cTutorial.eType.Cast2Or3) ||
			cPlayer.Instance.mSpellLength == 4 && !cTutorial.Instance.HasViewed (cTutorial.eType.Cast4) ||
			cPlayer.Instance.mSpellLength == 5 && !cTutorial.Instance.HasViewed (cTutorial.eType.Cast5) ||
			cPlayer.Instance.mSpellLength == 6 && !cTutorial.Instance.HasViewed (cTutorial.eType.CastSummon)) {
			RigBoard (cPlayer.Instance.mSpellLength);
		} else if (cPlayer.Instance.mSpellLength == 4 && cPlayer.Instance.mbComboSpells && !cTutorial.Instance.HasViewed (cTutorial.eType.CastCombo)) {
			RigBoard (cPlayer.Instance.mSpellLength, true);
		}
	}

	/// <summary>
	/// Overwrites the first glyphs in creation order. Glyph 0 is the centre and glyphs 1 to 6
	/// follow ring one in walk order, each next to the one before, so indexes 0 to zSpellLength-1
	/// form one connected chain. The glyph types come from the equipped helm's pouch.
	/// </summary>
	public void RigBoard(int zSpellLength, bool zbCombo = false) {
		cGear gear = cGearManager.Instance.GetGear (cGear.eType.helm, cPlayer.Instance.mGearIndex [(int)cGear.eType.helm]);
		List<cGlyph> rigList = new List<cGlyph> ();
		if (zbCombo) {
			// The combo rig alternates pouch entries 0 and 2 along the chain of glyphs 0 to 3.
			mGlyphList [0].SetType (gear.mPouch [0], true);
			mGlyphList [1].SetType (gear.mPouch [2], true);
			mGlyphList [2].SetType (gear.mPouch [0], true);
			mGlyphList [3].SetType (gear.mPouch [2], true);
			for (int i = 0; i < 4; i++) {
				rigList.Add (mGlyphList [i]);
			}
		} else {
			for (int i = 0; i < zSpellLength; i++) {
				mGlyphList [i].SetType (gear.mPouch [0], true);
				rigList.Add (mGlyphList [i]);
			}
		}
		cPlayer.Instance.SavePlayerData ();

		Debug.Log ("Highlighting Rigged board");
		cGame.Instance.HighlightGlyphs (rigList, true);
	}

	/// <summary>
	/// The default numElementTypes means a random element from the player's list. The creation
	/// delay grows by 0.025 per glyph, so the 37th glyph starts about 0.9 seconds after the first.
	/// </summary>
	private void CreateGlyph(Vector3 zPos, cGlyph.eType zType = cGlyph.eType.numElementTypes) {
		GameObject g = (GameObject)Instantiate (mGlyphObj, zPos, Quaternion.identity);
		g.transform.parent = mAnchorObj.transform;
		cGlyph glyph = g.GetComponent<cGlyph>();
		if (zType == cGlyph.eType.numElementTypes) {
			glyph.SetType (GetRandomGlyphType (), true);
		} else {
			glyph.SetType (zType, true);
		}
		mGlyphList.Add (glyph);
		glyph.mTimer = mDelay;
		mDelay += 0.025f;
		glyph.Fade (true);
	}

	private void ClearBoard() {
		foreach (cGlyph glyph in mGlyphList) {
			Destroy (glyph.gameObject);
		}
		mGlyphList.Clear ();
	}

	public void RestoreBoard() {
		foreach (cGlyph glyph in mGlyphList) {
			glyph.Select (false);
			glyph.SetState (cGlyph.eState.idle);
		}
	}

	/// <summary>
	/// Each ordered pair is tested, so every link is made in both directions. With spacing 1,
	/// adjacent cells have a squared distance of about 1 and are linked. Next-nearest cells are at
	/// squared distance 3 and are not.
	/// </summary>
	public void GenerateLinks() {
		foreach (cGlyph glyph in mGlyphList) {
			foreach (cGlyph otherglyph in mGlyphList) {
				if (glyph != otherglyph) {
					float dist = (otherglyph.transform.position - glyph.transform.position).sqrMagnitude;
					if (dist < 1.1f) {
						glyph.LinkTo (otherglyph);
					}
				}
			}
		}
	}

	public cGlyph.eType GetRandomGlyphType() {
		int n = Random.Range (0, cPlayer.Instance.mElementList.Count);
		return cPlayer.Instance.mElementList [n];
	}

	/// <summary>
	/// Starts at a random index and wraps around, returning the first glyph with mInvalid 0. For
	/// example, with 37 glyphs and a start of 35, it checks 35, 36, 0, 1 and so on. It returns null
	/// when every glyph is invalid. GetRandomGlyphOfType and GetFrozenGlyph use the same scan.
	/// </summary>
	public cGlyph GetRandomActiveGlyph() {
		int start = Random.Range (0, mGlyphList.Count);
		for (int i = 0; i < mGlyphList.Count; i++) {
			cGlyph glyph = mGlyphList[start];
			if (glyph.mInvalid == 0) {
				return glyph;
			}
			start++;
			if (start >= mGlyphList.Count) {
				start = 0;
			}
		}
		return null;
	}

	/// <summary>
	/// Retypes a spelled chain and changes the caller's list: one glyph that copies a neighbour is
	/// removed from zGlyphList before the rest get new types.
	/// </summary>
	public void FlipGlyphs(List<cGlyph> zGlyphList) {
		if (zGlyphList.Count == 0) {
			return;
		}

		cGlyph targetGlyph = null;
		cGlyph newGlyph = null;
		cGlyph replacedGlyph = null;

		for (int i = 0; i < zGlyphList.Count; i++) {
			zGlyphList [i].mTimer = 0.1f * i;
		}

		if (zGlyphList.Count > 1) {
			// dir points from the second glyph to the first, so the target is the cell just past
			// the chain's head, continuing its line.
			Vector3 dir = zGlyphList [0].transform.position - zGlyphList [1].transform.position;
			targetGlyph = GetGlyphAtPos (zGlyphList [0].transform.position + dir);
			// Special glyphs (numElementTypes and above) that are invalidated are not copied.
			if (targetGlyph != null && targetGlyph.mType >= cGlyph.eType.numElementTypes && targetGlyph.mInvalid > 0) {
				targetGlyph = null;
			}
		}

		// If there is no usable cell past the head, the code searches from a random chain glyph.
		// It looks through that glyph's links, starting at a random link and wrapping, for an
		// element-type neighbour outside the chain. When a root is blind, or none of its links
		// qualify, it tries the next chain glyph.
		if (targetGlyph != null) {
			replacedGlyph = zGlyphList[0];
			zGlyphList [0].SetType (targetGlyph.mType, false, targetGlyph);
			zGlyphList.RemoveAt (0);
		} else {
			int replaceGlyphStart = Random.Range (0, zGlyphList.Count);
			cGlyph replaceGlyphRoot = zGlyphList [replaceGlyphStart];
			for (int n = 0; n < zGlyphList.Count; n++) {
				int linkIndex = Random.Range (0, replaceGlyphRoot.mLinks.Count);
				for (int m = 0; m < replaceGlyphRoot.mLinks.Count; m++) {
					if (!zGlyphList.Contains (replaceGlyphRoot.mLinks [linkIndex]) && replaceGlyphRoot.mLinks [linkIndex].mType < cGlyph.eType.numElementTypes && !replaceGlyphRoot.mbBlind) {
						newGlyph = replaceGlyphRoot.mLinks [linkIndex];
						break;
					}
					linkIndex++;
					if (linkIndex >= replaceGlyphRoot.mLinks.Count) {
						linkIndex = 0;
					}
				}
				if (newGlyph != null) {
					break;
				} else {
					replaceGlyphStart++;
					if (replaceGlyphStart >= zGlyphList.Count) {
						replaceGlyphStart = 0;
					}
					replaceGlyphRoot = zGlyphList [replaceGlyphStart];
				}
			}
			if (newGlyph != null) {
				replaceGlyphRoot.SetType (newGlyph.mType, false, newGlyph);
				zGlyphList.Remove (replaceGlyphRoot);
				// newGlyph is reassigned to the retyped chain glyph, so the curse step below marks
				// the glyph that changed, not the neighbour it copied.
				newGlyph = replaceGlyphRoot;
			}
		}

		mDelay = 0.0f;

		// Powered-up glyphs keep their own type. Unseen Chain04 forces the previous spell element,
		// and unseen Reversal01 on chain 1 forces its opposite. Both forced cases are recorded in
		// mHighlightList. All other glyphs get a random element. Each glyph reappears 0.1 seconds
		// after the one before.
		foreach (cGlyph glyph in zGlyphList) {
			if (glyph.mPowerUp >= 1)
				glyph.SetType(glyph.mType, false);
			else if (!cTutorial.Instance.HasViewed (cTutorial.eType.Chain04) && cSpellBook.Instance.mPrevElement[0] != cGlyph.eType.numElementTypes) {
				glyph.SetType (cSpellBook.Instance.mPrevElement[0], false);
				mHighlightList.Add(glyph);
			}
			else if (!cTutorial.Instance.HasViewed (cTutorial.eType.Reversal01) && cSpellBook.Instance.mChain == 1) {
				cGlyph.eType t = cGlyphManager.Instance.GetOppositeType (cSpellBook.Instance.mPrevElement [0]);
				glyph.SetType (t, false);
				mHighlightList.Add (glyph);
			} else {
				cGlyph.eType type = GetRandomGlyphType ();
				glyph.SetType (type, false);
			}
			glyph.mTimer = mDelay;
			mDelay += 0.1f;
		}

		if (cPlayer.Instance.mDude.mStatusEffects [(int)cStatusEffect.eType.curse] > 0) {
			foreach (cGlyph glyph in zGlyphList) {
				glyph.Curse (cConstants.CurseDuration);
			}
			if (replacedGlyph != null) {
				replacedGlyph.Curse (cConstants.CurseDuration);
			}
			if (newGlyph != null) {
				newGlyph.Curse (cConstants.CurseDuration);
			}
		}
	}

	/// <summary>
	/// Collects each neighbour of the chain once, excluding chain members. Any of these that is
	/// invalid, blind, infected, burning, petrified or of the numElementTypes type is validated.
	/// Chain glyphs themselves are validated only for burn or blind.
	/// </summary>
	public void CleanNeighbours(List<cGlyph> zGlyphList) {

		Debug.Log ("Cleaning glyphs");

		List<cGlyph> cleanList = new List<cGlyph>();

		foreach (cGlyph glyph in zGlyphList) {
			foreach (cGlyph neighbour in glyph.mLinks) {
				if (!cleanList.Contains (neighbour) && !zGlyphList.Contains (neighbour)) {
					cleanList.Add (neighbour);
				}
			}
		}

		foreach (cGlyph glyph in cleanList) {
			if (glyph.mInvalid > 0 || glyph.mbBlind || glyph.mbInfected || 
				glyph.mbBurn || glyph.mbPetrified || glyph.mType == cGlyph.eType.numElementTypes) {
				Debug.Log ("Validating " + glyph.name);
				glyph.Validate (false);
			}
		}

		foreach (cGlyph glyph in zGlyphList) {
			if (glyph.mbBurn || glyph.mbBlind) {
				Debug.Log ("Validating " + glyph.name + " for burn or blind");
				glyph.Validate (false);
			}
		}
	}

	public void InvalidateGlyphs(List<cGlyph> zGlyphList) {
		foreach (cGlyph glyph in zGlyphList) {
			glyph.Invalidate (cConstants.InvalidateTimer);
		}
	}

	/// <summary>
	/// Slot 0 is reserved for the player. Enemies get the first unused slot from 1 up, or null when
	/// slots 1 to 3 are all in use.
	/// </summary>
	public cGround GetGround(bool zbPlayer = false) {
		if (zbPlayer) {
			return mGround [0];
		} else {
			for (int i = 1; i < mGround.Length; i++) {
				cGround g = mGround[i];
				if (!g.mbInUse) {
					return g;
				}
			}
		}
		return null;
	}

	public void UpdateGlyphs() {
		foreach (cGlyph glyph in mGlyphList) {
			glyph.UpdateTimers ();
		}
	}

	/// <summary>
	/// An empty board counts as ready.
	/// </summary>
	public bool IsBoardReady() {
		foreach (cGlyph glyph in mGlyphList) {
			if (glyph.mState != cGlyph.eState.idle && glyph.mState != cGlyph.eState.invalid) {
				return false;
			}
		}
		return true;
	}

	public void Influence(cGlyph.eType zType, int zNumGlyphs = 1) {
		List<cGlyph> influenceGlyphList = new List<cGlyph> ();
		// Each pick is independent, so the same glyph can be chosen more than once and fewer than
		// zNumGlyphs glyphs may change. The random timers scatter the changes over one second.
		for (int i = 0; i < zNumGlyphs; i++) {
			cGlyph glyph  = GetRandomActiveGlyph ();
			if (glyph != null) {
				influenceGlyphList.Add (glyph);
			}
		}
		foreach (cGlyph glyph in influenceGlyphList) {
			glyph.SetType (zType, false);
			glyph.mTimer = Random.Range (0.0f, 1.0f);
		}
	}

	public void Burn(int zNumGlyphs) {
		for (int i = 0; i < zNumGlyphs; i++) {
			cGlyph glyph = GetRandomActiveGlyph ();
			glyph.Burn ();
		}
	}

	public void Infect(int zNumGlyphs) {
		for (int i = 0; i < zNumGlyphs; i++) {
			cGlyph glyph = GetRandomActiveGlyph ();
			glyph.Infect ();
		}
	}

	public int CountInfection() {
		int count = 0;
		foreach (cGlyph glyph in mGlyphList) {
			if (glyph.mbInfected) {
				count++;
			}
		}
		return count;
	}

	public int CountBurn() {
		int count = 0;
		foreach (cGlyph glyph in mGlyphList) {
			if (glyph.mbBurn) {
				count++;
			}
		}
		return count;
	}

	public int CountPowerUp() {
		int count = 0;
		foreach (cGlyph glyph in mGlyphList) {
			if (glyph.mPowerUp > 0) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// An infected glyph infects the glyph after it in chain order. Targets are collected first, so
	/// glyphs infected in this pass do not spread further along the chain in the same call.
	/// </summary>
	public void SpreadInfection(List<cGlyph> zGlyphList) {
		List<cGlyph> infectList = new List<cGlyph>();
		for (int i = 0; i < zGlyphList.Count - 1; i++) {
			if (zGlyphList [i].mbInfected) {
				infectList.Add (zGlyphList [i+1]);
			}
		}
		foreach (cGlyph glyph in infectList) {
			glyph.Infect ();
		}
	}

	/// <summary>
	/// Matches a glyph within a squared distance of 0.5, which is about 0.71 units, well under the
	/// spacing of 1.
	/// </summary>
	public cGlyph GetGlyphAtPos(Vector3 zPos) {
		foreach (cGlyph glyph in mGlyphList) {
			Vector3 diff = glyph.transform.position - zPos;
			if (diff.sqrMagnitude <= 0.5f) {
				Debug.Log ("Found glyph " + glyph.name + " of type " + glyph.mType + " at " + zPos);
				return glyph;
			}
		}
		return null;
	}

	public void PowerUp(cGlyph.eType zType) {

		Debug.Log ("Powering up " + zType);

		int i = 0;
		foreach (cGlyph glyph in mGlyphList) {
			if (glyph.mType == zType) {
				glyph.PowerUp (true, true);
				i++;
			}
		}

		Debug.Log (string.Empty + i + " " + zType + " glyphs found");
	}

	public void PowerUp(int zNumPowerUps) {
		for (int i = 0; i < zNumPowerUps; i++) {
			cGlyph glyph = GetRandomActiveGlyph ();
			glyph.PowerUp (true, true);
		}
	}

	/// <summary>
	/// Fading in skips selected glyphs so the current chain stays visible; fading out clears all
	/// glyphs.
	/// </summary>
	public void GreyOutGlyphs(bool zbFade) {
		if (zbFade) {
			foreach (cGlyph glyph in mGlyphList) {
				if (!glyph.mbSelected) {
					glyph.Fade (zbFade);
				}
			}
		} else {
			foreach (cGlyph glyph in mGlyphList) {
				glyph.Fade (false);
			}
		}
	}

	public cGlyph GetRandomGlyphOfType(cGlyph.eType zType) {
		int start = Random.Range (0, mGlyphList.Count);
		for (int i = 0; i < mGlyphList.Count; i++) {
			cGlyph glyph = mGlyphList[start];
			if (glyph.mType == zType) {
				return glyph;
			}
			start++;
			if (start >= mGlyphList.Count) {
				start = 0;
			}
		}
		return null;
	}

	public cGlyph GetFrozenGlyph() {
		int start = Random.Range (0, mGlyphList.Count);
		for (int i = 0; i < mGlyphList.Count; i++) {
			cGlyph glyph = mGlyphList[start];
			if (glyph.mbFrozen) {
				return glyph;
			}
			start++;
			if (start >= mGlyphList.Count) {
				start = 0;
			}
		}
		return null;
	}

	/// <summary>
	/// Validates with false, while RemoveEffect validates with true. In RemoveEffect,
	/// numStatusEffects matches every glyph.
	/// </summary>
	public void Cure(cStatusEffect.eType zType) {
		foreach (cGlyph glyph in mGlyphList) {
			if ((zType == cStatusEffect.eType.burn && glyph.mbBurn) ||
				(zType == cStatusEffect.eType.infect && glyph.mbInfected) ||
				(zType == cStatusEffect.eType.blind && glyph.mbBlind)) {
				glyph.Validate (false);
			}
		}
	}

	public void Confuse(int zStrength) {
		// Makes three picks per strength point, each with an even chance to invalidate or retype.
		// For example, strength 2 gives six picks.
		for (int i = 0; i < zStrength * 3; i++) {
			cGlyph glyph = GetRandomActiveGlyph();
			if (Random.value < 0.5f) {
				glyph.Invalidate (1);
			} else {
				glyph.SetType (GetRandomGlyphType (), false);
			}
		}
	}

	/// <summary>
	/// Spreads from an existing stone glyph to one of its valid neighbours, tried from a random
	/// link and wrapping. If every neighbour is invalid, nothing changes. With no stone glyph on
	/// the board, a random active glyph is petrified. Freeze follows the same pattern using frozen
	/// glyphs.
	/// </summary>
	public void Petrify() {
		cGlyph glyph = GetRandomGlyphOfType (cGlyph.eType.stone);
		if (glyph != null) {
			int linkIndex = Random.Range (0, glyph.mLinks.Count);
			for (int i = 0; i < glyph.mLinks.Count; i++) {
				cGlyph neighbour = glyph.mLinks [linkIndex];
				if (neighbour.mInvalid == 0) {
					neighbour.Petrify ();
					break;
				} else {
					linkIndex++;
					if (linkIndex >= glyph.mLinks.Count) {
						linkIndex = 0;
					}
				}
			}
		} else {
			glyph = GetRandomActiveGlyph ();
			glyph.Petrify ();
		}
	}

	public void Freeze() {
		cGlyph glyph = GetFrozenGlyph ();
		if (glyph != null) {
			int linkIndex = Random.Range (0, glyph.mLinks.Count);
			for (int i = 0; i < glyph.mLinks.Count; i++) {
				cGlyph neighbour = glyph.mLinks [linkIndex];
				if (neighbour.mInvalid == 0) {
					neighbour.Freeze ();
					break;
				} else {
					linkIndex++;
					if (linkIndex >= glyph.mLinks.Count) {
						linkIndex = 0;
					}
				}
			}
		} else {
			glyph = GetRandomActiveGlyph ();
			glyph.Freeze ();
		}
	}

	public void RemoveEffect(cStatusEffect.eType zEffect) {
		foreach (cGlyph glyph in mGlyphList) {
			if ((zEffect == cStatusEffect.eType.burn && glyph.mbBurn) ||
				(zEffect == cStatusEffect.eType.blind && glyph.mbBlind) ||
				(zEffect == cStatusEffect.eType.curse && glyph.mbCursed) ||
				(zEffect == cStatusEffect.eType.freeze && glyph.mbFrozen) ||
				(zEffect == cStatusEffect.eType.infect && glyph.mbInfected) ||
				(zEffect == cStatusEffect.eType.petrify && glyph.mbPetrified) ||
				zEffect == cStatusEffect.eType.numStatusEffects) {
				glyph.Validate (true);
			}
		}
	}

	/// <summary>
	/// Stable partition: in-use grounds move to the front slots in their current order, then free
	/// ones. For example, in-use flags F,T,F,T give the order 1,3,0,2. Each ground then takes that
	/// slot's position, sorting layer and scale.
	/// </summary>
	public void SortGround() {
		List<int> activeGround = new List<int>();
		List<int> inactiveGround = new List<int>();

		for (int i = 0; i < mGround.Length; i++) {
			if (mGround[i].mbInUse) {
				activeGround.Add (i);
			} else {
				inactiveGround.Add (i);
			}
		}

		List<cGround> sortedGround = new List<cGround> ();
		foreach (int n in activeGround) {
			sortedGround.Add (mGround [n]);
		}
		foreach (int n in inactiveGround) {
			sortedGround.Add (mGround [n]);
		}

		for (int i = 0; i < mGround.Length; i++) {
			mGround [i] = sortedGround [i];
			mGround [i].mTargetPos = mGroundPos [i].position;

			cMonsterManual.Instance.SetSpriteLayers (mGround[i].gameObject, mSortingLayerName[i]);

			mGround [i].mTargetScale = Vector3.one * mGroundScale [i];
		}
	}

	public void Collapse() {
		mbCollapse = true;
		mCollapseList = new List<cGlyph> ();
		foreach (cGlyph glyph in mGlyphList) {
			mCollapseList.Add (glyph);
		}
		mCollapseTimer = 0.0f;
	}

	/// <summary>
	/// Highlights each healthy neighbour of an infected or burning glyph once, passing false to
	/// HighlightGlyphs, and then discards any tutorial highlights.
	/// </summary>
	public void HighlightInfectedNeighbours() {
		List<cGlyph> infectedList = new List<cGlyph>();
		List<cGlyph> highlightList = new List<cGlyph> ();
		foreach (cGlyph glyph in mGlyphList) {
			if (glyph.mbInfected || glyph.mbBurn) {
				infectedList.Add (glyph);
			}
		}

		foreach (cGlyph glyph in infectedList) {
			foreach (cGlyph neighbour in glyph.mLinks) {
				if (!neighbour.mbInfected && !neighbour.mbBurn && !highlightList.Contains(neighbour)) {
					highlightList.Add (neighbour);
				}
			}
		}

		cGame.Instance.HighlightGlyphs (highlightList, false);

		mHighlightList.Clear ();
	}

	/// <summary>
	/// Reads the last entry, so it needs at least one glyph from FlipGlyphs whenever the count is
	/// below the spell length. It adds at most one valid neighbour of the same type before
	/// highlighting with true and emptying the list.
	/// </summary>
	public void CheckHighlightList() {
		if (mHighlightList.Count < cPlayer.Instance.mSpellLength) {
			cGlyph glyph = mHighlightList [mHighlightList.Count - 1];
			foreach (cGlyph neighbour in glyph.mLinks) {
				if (!mHighlightList.Contains (neighbour) && neighbour.mInvalid == 0 && neighbour.mType == glyph.mType) {
					mHighlightList.Add (neighbour);
					break;
				}
			}
		}

		cGame.Instance.HighlightGlyphs (mHighlightList, true);
		mHighlightList.Clear ();
	}
}
