/*
 * Drives a bag-of-holding panel whose contents and timer live on cPlayer.Instance. Awake publishes
 * the component as Instance. Start caches the Animator, trigger hashes, localized labels and the
 * purchase cost, then fills the resource counters. Each frame, Update either enables the shake
 * button once mBOHRatio reaches 1 or shows the remaining wait as a countdown. AddResource grows
 * the stored rewards and saves them, Shake records the shake time, and Open and Close toggle the
 * panel through mbActive while hiding or showing the obvitix button.
 */
using UnityEngine;

public class cBagOfHolding : MonoBehaviour 
{
	public static cBagOfHolding Instance;

	public TMPro.TextMeshProUGUI[] mResourceText;
	public TMPro.TextMeshProUGUI mShakeButtonText;
	public TMPro.TextMeshProUGUI mBuyButtonText;
	public TMPro.TextMeshProUGUI mShakeTimerText;
	public TMPro.TextMeshProUGUI mCostText;
	public TMPro.TextMeshProUGUI mTitleText;

	private Animator mAnimator;
	private int mAppearHash;
	private int mDisappearHash;
	private int mShakeHash;

	public bool mbActive;
	private UnityEngine.UI.Button mShakeButton;
	public GameObject mSparkObj;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		mAnimator = GetComponent<Animator>();
		mAppearHash = Animator.StringToHash("Appear");
		mDisappearHash = Animator.StringToHash("Disappear");
		mShakeHash = Animator.StringToHash("Shake");

		cText.Instance.SetString(mShakeButtonText, cText.Instance.Translate("uiShake"));
		cText.Instance.SetString(mBuyButtonText, cText.Instance.Translate("uiBuy"));
		cText.Instance.SetString(mTitleText, cText.Instance.Translate("uiBagOfHolding"));
		cText.Instance.SetString(mCostText, Purchaser.Instance.GetCost(Purchaser.eIAPType.bagOfHolding));

		mShakeButton = mShakeButtonText.GetComponentInParent<UnityEngine.UI.Button>();

		UpdateText();
	}

	// Update is called once per frame
	void Update () 
	{
		if (cPlayer.Instance.mBOHRatio >= 1.0f)
		{
			// Can shake
			cText.Instance.SetString(mShakeButtonText, cText.Instance.Translate("uiShake"));
			mShakeButton.interactable = true;
		}
		else
		{
			// Can't shake yet
			System.TimeSpan fromS = System.TimeSpan.FromSeconds(cConstants.BOHTime - cPlayer.Instance.mTimeToBOH);
			// Example: 3725 seconds remaining gives a TimeSpan of 1h 2m 5s and the label 1:02:05.
			// Hours carries no day part and is not zero-padded.
			string str = string.Format("{0}:{1}:{2}", fromS.Hours, fromS.Minutes.ToString("D2"), fromS.Seconds.ToString("D2"));
			cText.Instance.SetString(mShakeButtonText, str);
			mShakeButton.interactable = false;
		}
	}

	/// <summary>
	/// zResource selects 0 gems, 1 gold or 2 materials. Any other value adds nothing but still
	/// refreshes the text and saves.
	/// </summary>
	public void AddResource(int zResource)
	{
		switch (zResource)
		{
		case 0:	// gems
			cPlayer.Instance.mBOHGems += 1;
			cAudio.Instance.PlayClip(cAudio.eSound.gems);
			break;
		case 1:	// gold
			// Random.Range with ints excludes the maximum, so gold rises by 10 to 24 here, and
			// materials below rise by 1 to 3.
			cPlayer.Instance.mBOHGold += UnityEngine.Random.Range(10, 25);
			cAudio.Instance.PlayClip(cAudio.eSound.gold);
			break;
		case 2:	// materials
			cPlayer.Instance.mBOHMaterials += UnityEngine.Random.Range(1,4);
			cAudio.Instance.PlayClip(cAudio.eSound.materialGet);
			break;
		}

		UpdateText();

		cPlayer.Instance.SaveBagOfHolding();
	}

	public void Shake()
	{
		mAnimator.SetTrigger(mShakeHash);

		// Save the time it occurred
		cPlayer.Instance.mBOHTime = System.DateTime.Now.ToFileTime() / 10000000;
		CloudPrefs.SetString("playerBOHTime", cPlayer.Instance.mBOHTime.ToString());
	}

	public void Open()
	{
		if (cPlayer.Instance.mLevel < cConstants.UnlockBagOfHolding)
		{
			cAudio.Instance.PlayClip(cAudio.eSound.buttonNope);
		}
		else
		{
			// The mbActive guard stops the Appear trigger from firing again and stops the
			// obvitix button from being hidden twice.
			if (!mbActive)
			{
				mAnimator.SetTrigger(mAppearHash);
				mbActive = true;
				cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
				mSparkObj.SetActive(true);

				cObvitixButton.Instance.Disappear(true);
			}
		}
	}

	public void Close()
	{
		if (mbActive)
		{
			mAnimator.SetTrigger(mDisappearHash);
			mbActive = false;
			cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
			mSparkObj.SetActive(false);

			cObvitixButton.Instance.Appear();
		}
	}

	private void UpdateText()
	{
		cText.Instance.SetString(mResourceText[0], "+" + cPlayer.Instance.mBOHGems.ToString());
		cText.Instance.SetString(mResourceText[1], "+" + cPlayer.Instance.mBOHGold.ToString());
		cText.Instance.SetString(mResourceText[2], "+" + cPlayer.Instance.mBOHMaterials.ToString());
	}

	/// <summary>
	/// Close runs first, so the panel's Disappear trigger and the obvitix button's return happen
	/// before the purchase call.
	/// </summary>
	public void Buy()
	{
		Close();
		Purchaser.Instance.Buy(Purchaser.eIAPType.bagOfHolding);
		UpdateText();
	}
}
