using UnityEngine;

public class cTimedDestroy : MonoBehaviour {

	public float mTimer;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Counts down in scaled time. A start value of zero or less destroys the object on the
		// first Update.
		mTimer -= Time.deltaTime;

		if(mTimer <= 0)
			Destroy(gameObject);
	}
}
