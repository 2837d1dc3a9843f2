/*
 * The inventory button, which shows the item count against the pack size and opens the inventory
 * when tapped unless its lock icon is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cInventoryButton : MonoBehaviour {

	Button						mButton;
	TextMeshProUGUI				mText;

	public Image				mLock;
	public Image				mPackIcon;

	// Use this for initialization
	void Start ()
	{
		mButton = gameObject.GetComponentInChildren<Button>();
		mText	= gameObject.GetComponentInChildren<TextMeshProUGUI>();

		// Shows, for example, 3 / 8 for three items in an eight-slot pack. Update refreshes it
		// each frame and blanks it while the button is not interactable.
		cText.Instance.SetString(mText, cPlayer.Instance.mNumItems.ToString() + " / " + cPlayer.Instance.mPackSize.ToString());
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mButton.interactable)
			cText.Instance.SetString(mText, cPlayer.Instance.mNumItems.ToString() + " / " + cPlayer.Instance.mPackSize.ToString());
		else
			cText.Instance.SetString(mText, string.Empty);
	}

	public void Tap()
	{
		// While locked, a refusal sound plays and the theft tutorial is queued if theft is active,
		// otherwise the constrict one. Touch state is reset in every case.
		if (mLock.IsActive())
		{
			cAudio.Instance.PlayClip(cAudio.eSound.buttonNope, false);

			if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.theft) > 0)
			{
				cTutorial.Instance.AddTutorial(cTutorial.eType.Theft01);
			}
			else if (cPlayer.Instance.mDude.GetStatusDuration(cStatusEffect.eType.constrict) > 0)
			{
				cTutorial.Instance.AddTutorial(cTutorial.eType.Constrict01);
			}
		}
		else
		{
			cInventory.Instance.Enable(true);
			cAudio.Instance.PlayClip(cAudio.eSound.inventory, false);
		}

		cTouch.Instance.Reset();
	}
}
