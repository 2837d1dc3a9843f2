using UnityEngine;

public class cOneShotAnimation : MonoBehaviour {
	public bool mbKillRoot;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void EndAnimation()
	{
		// With mbKillRoot set, the topmost object of the hierarchy is destroyed, not only this
		// one.
		if(mbKillRoot)
		{
			Destroy(transform.root.gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
