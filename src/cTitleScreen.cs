/*
 * Runs the title scene. Start loads player data and music, and after a 2-second delay Update
 * reveals the start button and interface. The screen also handles the language picker and routes
 * StartGame to character select or the main scene; when logged in to Facebook, it first starts a
 * cloud-save download. The Escape key quits.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class cTitleScreen : MonoBehaviour
{
	public static cTitleScreen Instance;

	public TextMeshProUGUI	mStartButtonText;
	public Text				mVersionText;
	public GameObject		mBetaMessageObj;
	public Button			mStartButton;
	public Button			mUpdateButton;
	public Text				mIntroText;
	public Text				mUpdateText;
	private float			mTimer;
	private bool			mbLanguageSelect;
	public Animator			mAnimator;
	private int				mAppearHash;
	private	int				mDisappearHash;
	public Image			mFlag;
	public GameObject		mInterfaceObj;
	public TextMeshProUGUI	mLangSelectText;
	public TextMeshProUGUI	mLangText;
	public TextMeshProUGUI	mTestText;
	public Button			mFacebookButton;

	private void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	private void Start ()
	{
		if (cPlayer.Instance == null)
		{
			SceneManager.LoadScene("_Bootstrap");
			// Returning here stops the rest of Start from using singletons that only exist after
			// the bootstrap scene.
			return;
		}

		cPlayer.Instance.LoadPlayerData();
		cAudio.Instance.PlayMusic(cAudio.eMusic.splashIntro);
		cMonsterManual.Instance.ProcessMonsters();

		// Counted down in Update; when it reaches zero, the start button and interface appear.
		mTimer = 2f;
		mAppearHash = Animator.StringToHash("Appear");
		mDisappearHash = Animator.StringToHash("Disappear");
		UpdateText();
		// Language values start at 1 while the flag array starts at 0, so language 1 uses flag 0;
		// SelectLanguage applies the reverse offset.
		mFlag.sprite = cOptions.Instance.mFlag[(int)cOptions.Instance.mLanguage - 1];
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Hides the login button once a login is active.
		if (Facebook.Unity.FB.IsLoggedIn && mFacebookButton.gameObject.activeSelf)
		{
			mFacebookButton.gameObject.SetActive (false);
		}

		if (mTimer > 0)
		{
			mTimer -= Time.deltaTime;
			if (mTimer <= 0)
			{
				mStartButton.gameObject.SetActive(true);
				mInterfaceObj.SetActive (true);
			}
		}

		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Application.Quit ();
		}
	}

	public void StartGame()
	{
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		cPlayer.Instance.mbDebug = false;
		cPlayer.Instance.mbDemo = false;
		cMonsterManual.Instance.GetEnvironmentStrings();

		// When logged in, this method only starts the cloud download and does not call
		// ProfileLoaded itself.
		if (Facebook.Unity.FB.IsLoggedIn)
		{
			CloudPrefs.DownloadFromCloud ();
		}
		else
		{
			ProfileLoaded ();
		}
	}

	/// <summary>
	/// A player with no character type goes to "Character Select"; everyone else goes to "Obvitix".
	/// </summary>
	public void ProfileLoaded ()
	{
		if (cPlayer.Instance.mCharacterType == cAvatarManager.eType.none)
		{
			cTransitionManager.Instance.LoadLevel("Character Select");
		}
		else
		{
			cTransitionManager.Instance.LoadLevel("Obvitix");
		}
	}
	
	/// <summary>
	/// Clears both CloudPrefs and PlayerPrefs and destroys the player object, then reloads the
	/// bootstrap scene.
	/// </summary>
	public void ResetGame()
	{
		CloudPrefs.DeleteAll ();
		PlayerPrefs.DeleteAll ();
		Destroy(cPlayer.Instance.gameObject);
		SceneManager.LoadScene("_Bootstrap");
	}

	public void ActivateUpdateText()
	{
		mIntroText.gameObject.SetActive(false);
		mUpdateText.gameObject.SetActive(true);
	}

	public void LanguageSelectButton()
	{
		// Each press toggles the picker; a second press closes it through CloseLanguageSelection.
		mbLanguageSelect = !mbLanguageSelect;
		if (mbLanguageSelect)
		{
			mAnimator.SetTrigger(mAppearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
		}
		else
		{
			CloseLanguageSelection();
		}
	}

	/// <summary>
	/// zLanguage is a zero-based flag index, and the stored language is that index plus 1. Text and
	/// status strings are refreshed before the options are saved.
	/// </summary>
	public void SelectLanguage(int zLanguage)
	{
		mFlag.sprite = cOptions.Instance.mFlag[zLanguage];
		cOptions.Instance.mLanguage = (cText.eLanguage)(zLanguage + 1);
		CloseLanguageSelection();
		UpdateText();
		cMessageManager.Instance.GetStatusStrings();
		cOptions.Instance.SaveOptions();
	}

	public void CloseLanguageSelection()
	{
		mbLanguageSelect = false;
		mAnimator.SetTrigger(mDisappearHash);
		cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
	}

	private void UpdateText()
	{
		cText.Instance.SetString(mStartButtonText, cText.Instance.Translate("uiStart"));
		cText.Instance.SetString(mLangSelectText, cText.Instance.Translate("uiLanguageSelect"));
		cText.Instance.SetString(mLangText, cText.Instance.GetLanguageString());
		cText.Instance.SetString(mTestText, cText.Instance.Translate("testLineBreak"));

		TextMeshProUGUI facebookLoginText = mFacebookButton.GetComponentInChildren<TextMeshProUGUI> ();
		cText.Instance.SetString(facebookLoginText, cText.Instance.Translate("uiLogin"));
	}

	public void FacebookButton()
	{
		cOptionsScreen.Instance.FacebookButton ();
	}

	public void TestAd(bool zbInterstitial)
	{
		cAdManager.Instance.ShowAdPlacement(zbInterstitial);
	}
}
