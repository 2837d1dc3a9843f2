using UnityEngine;

/// <summary>
/// Button that opens or closes the options screen through the shared instance.
/// </summary>
public class cOptionsButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Tap() {
		cOptionsScreen.Instance.Toggle();
	}
}
