using UnityEngine;

/// <summary>
/// Forwards a tap to the results screen to advance its info panel.
/// </summary>
public class cResultsInfo : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void NextInfo()
	{
		cResultsScreen.Instance.NextInfo();
	}
}
