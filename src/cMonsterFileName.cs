using UnityEngine;

/// <summary>
/// Holds a list of file names set in the inspector and has no behaviour of its own.
/// </summary>
public class cMonsterFileName : MonoBehaviour
{
    public string[] mFilename;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
