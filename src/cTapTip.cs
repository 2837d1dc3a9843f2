/*
 * When tapped, shows a dialogue. With mObj set it uses the translated mCharName and that object;
 * otherwise it uses only mIcon. Any open menagerie menu is then hidden.
 */
using UnityEngine;

public class cTapTip : MonoBehaviour {
	public string mName;
	public Sprite mIcon;

	public GameObject mObj;
	public string mCharName;


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Tap() {
		if (mObj != null)
		{
			cMessageManager.Instance.AddDialogue(new cDialogueData(mName, cText.Instance.Translate(mCharName), mObj));
		}
		else {
			cMessageManager.Instance.AddDialogue(new cDialogueData(mName, mIcon));
		}
		if (cMenagerie.Instance != null) {
			cMenagerie.Instance.HideMenu();
		}
	}
}
