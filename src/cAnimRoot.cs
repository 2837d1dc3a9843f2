using UnityEngine;

public class cAnimRoot : MonoBehaviour {
	cDude mDude;

	// Use this for initialization
	void Awake () {
		// Finds the cDude anywhere under the same root object. One must exist there, or
		// StartAttack fails.
		mDude = transform.root.GetComponentInChildren<cDude>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void StartAttack()
	{
		mDude.StartAttack();
	}
}
