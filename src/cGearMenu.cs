using UnityEngine;

public class cGearMenu : MonoBehaviour {

	/// <summary>
	/// The most recently awakened menu becomes the instance.
	/// </summary>
	public static cGearMenu Instance;

	// Gear type being viewed in the menu
	cGear.eType					mGearType;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Takes an int so it can be wired to a UI button event; the value is cast straight to a gear
	/// type without a range check.
	/// </summary>
	public void SelectType(int zTypeIndex)
	{
		mGearType = (cGear.eType)zTypeIndex;
	}
}
