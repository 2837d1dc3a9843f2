using UnityEngine;

/// <summary>
/// Holds the element list a player starts with.
/// </summary>
public class cStartingElements : MonoBehaviour
{
	public cGlyph.eType[] mElement;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
