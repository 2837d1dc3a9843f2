using UnityEngine;
using UnityEngine.UI;

public class cMonsterInfo : MonoBehaviour {


	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Relays the UI event to the bestiary so it refreshes its info sliders.
    /// </summary>
    public void UpdateMonsterInfo()
    {
        cBestiary.Instance.UpdateInfoSliders();
    }
}
