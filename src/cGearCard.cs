/*
 * A clickable card for one piece of gear, identified by gear type and index, whose icon, border,
 * affordability overlays and level badge are set by outside callers through its setters. Init must
 * run before SetActive, because it fetches the Button that SetActive toggles. Select sends the
 * pick to the player screen if one exists, otherwise to the workshop.
 */
using UnityEngine;
using UnityEngine.UI;

public class cGearCard : MonoBehaviour
{
	public bool					mbSelected;		// Whether the player has the card selected in their hand
	public cGear.eType			mType;
	public int					mIndex;
	public GameObject			mBorder;
	public Image				mIcon;
	public Image				mCraftableIcon;
	public Image				mAffordableIcon;				// Overlay if the player cannot craft this gear
	public bool					mbCrafted;	// Whether the player has crafted this gear
	public Button				mButton;
	public TMPro.TextMeshProUGUI mLevelText;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Init(cGear.eType zType, int zIndex)
	{
		cGear gear = cGearManager.Instance.GetGear(zType, zIndex);

		mIcon.sprite = cGearManager.Instance.GetGearIcon(zType, zIndex);
		mIndex = zIndex;
		mType = zType;

		mButton = gameObject.GetComponent<Button>();
	}

	public void Select()
	{
		if (cPlayerScreen.Instance != null)
		{
			cPlayerScreen.Instance.SelectGear(mIndex);
		}
		else if (cWorkshop.Instance != null)
		{
			cWorkshop.Instance.SelectGear(mType, mIndex);
			// Only the workshop path records this card as the current card; the player screen path
			// stores nothing.
			cWorkshop.Instance.mCurrentCard = this;
		}
	}

	public void SetCrafted(bool zbCrafted)
	{
		mbCrafted = zbCrafted;

		// Crafted gear hides the border and uncrafted gear shows it, and Highlight drives the same
		// border, so the two calls overwrite each other.
		if (mbCrafted)
		{
			mBorder.SetActive(false);
		}
		else
		{
			mBorder.SetActive(true);
		}
	}

	public void Highlight(bool zbHighlight)
	{
		mBorder.SetActive(zbHighlight);
	}

	public void SetActive(bool zbActive)
	{
		// Inactive cards are drawn as a black silhouette and cannot be clicked.
		if (zbActive)
		{
			mIcon.color = Color.white;
		}
		else
		{
			mIcon.color = Color.black;
		}

		mButton.interactable = zbActive;
	}

	public void SetAffordable(bool zbMaterial, bool zbGold)
	{
		mCraftableIcon.gameObject.SetActive(zbMaterial);
		mAffordableIcon.gameObject.SetActive(zbGold);
	}

	public void SetLevel(int zLevel)
	{
		// A level of zero hides the whole badge by deactivating the text's parent; any other value
		// is shown as its number.
		if (zLevel == 0)
		{
			mLevelText.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			mLevelText.transform.parent.gameObject.SetActive(true);
			cText.Instance.SetString(mLevelText, zLevel.ToString());
		}
	}
}
