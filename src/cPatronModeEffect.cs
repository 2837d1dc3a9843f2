/*
 * Sets the translated patron-mode title and thanks text at start; Fanfare plays the patron-mode
 * sound clip.
 */
using UnityEngine;
using TMPro;
public class cPatronModeEffect : MonoBehaviour 
{
	public TextMeshProUGUI mTitleText;
	public TextMeshProUGUI mThanksText;

	void Start () {
		cText.Instance.SetString(mTitleText, cText.Instance.Translate("uiPatronMode"));
		cText.Instance.SetString(mThanksText, cText.Instance.Translate("uiThanks"));
	}
	
	void Update () {
	
	}

	public void Fanfare()
	{
		cAudio.Instance.PlayClip(cAudio.eSound.patronMode, true);
	}
}
