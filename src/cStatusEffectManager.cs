/*
 * Exposes inspector-set status effect objects, spawn locations, sprites and an icon prefab through
 * a static instance set in Awake, with no other behaviour.
 */
using UnityEngine;

public class cStatusEffectManager : MonoBehaviour {
	public static cStatusEffectManager Instance;
	//-------------------------
	public GameObject[] mStatusEffectObj;
	public cFrame.eLocation[] mEffectSpawnLocation;
	public Sprite[] mStatusEffectSprite;
	public GameObject mStatusEffectIconObj;
	//-------------------------

	void Awake(){
		Instance = this;
	}
	// Use this for initialization
	void Start () {
	
	}
	//-------------------------
}
