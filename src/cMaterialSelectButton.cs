/*
 * Workshop button for choosing a material, showing its sprite and the player's stock. A tap passes
 * the type, and whether this is the target slot, to the workshop; Select toggles the border
 * highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class cMaterialSelectButton : MonoBehaviour 
{
	Button mButton;
	public Image mBorder;
	public Image mIcon;
	TextMeshProUGUI mQuantityText;

	cMaterial.eType mType;
	bool mbTarget;
	void Awake () 
	{
		mButton = GetComponent<Button>();
		mQuantityText = GetComponentInChildren<TextMeshProUGUI>();
	}

	void Start()
	{
	}

	void Update () {
	
	}

	public void Init(cMaterial.eType zType, bool zbTarget = false)
	{
		mType = zType;
		mIcon.sprite = cItemManager.Instance.mMaterialSprite[(int)zType];
		mbTarget = zbTarget;
		mBorder.enabled = false;

		UpdateQuantity();
	}

	public void UpdateQuantity()
	{
		int mat = cPlayer.Instance.mMaterials[(int)mType];
		// Target buttons show no count. Other buttons show the stock in red while it is below the
		// transmute amount: with an amount of 5, a stock of 4 is red and 5 uses the default
		// colour.
		if (mbTarget) 
		{
			cText.Instance.SetString(mQuantityText, string.Empty);
		}
		else
		{
			cText.Instance.SetString(mQuantityText, mat.ToString());

			if (mat < cConstants.TransmuteAmount)
			{
				cText.Instance.SetTextColour(mQuantityText, Color.red);
			}
			else
			{
				cText.Instance.SetTextColour(mQuantityText, cText.Instance.mDefaultTextColour);
			}
		}
	}

	public void Tap()
	{
		cWorkshop.Instance.SelectMaterial(mType, mbTarget);
	}

	public void Select(bool zbEnable)
	{
		mBorder.enabled = zbEnable;
	}
}
