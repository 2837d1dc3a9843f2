using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds a gear index for selection; Select currently has no effect.
/// </summary>
public class cGearButton : MonoBehaviour
{
	Text						mName;
	Text						mDescription;
	Image						mIcon;

	public int					mIndex;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Select()
	{

	}
}
