using UnityEngine;

/// <summary>
/// Holds the UI icon slots in mIcon.
/// </summary>
public class cBackfire : MonoBehaviour 
{
	public UnityEngine.UI.Image[] mIcon;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
