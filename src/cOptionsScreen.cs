/*
 * Drives the options panel. Start translates the labels, caches the animator trigger hashes and
 * hides buttons that don't apply. Restore Purchases is hidden when not on iPhone, cloud save when
 * not logged into Facebook, and cloud load in every case. Toggle opens and closes the panel.
 * Opening blocks input, syncs the sliders from cOptions and picks which buttons to show. Closing
 * dismisses the credits overlay if it is up; otherwise it hides the panel, saves the options and
 * unblocks input. The other handlers flip cOptions flags or pass requests on to the audio, game,
 * purchase, server and cloud-save singletons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class cOptionsScreen : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so cOptionsButton.Tap can reach Toggle through it.
	/// </summary>
	public static cOptionsScreen Instance;
	public TextMeshProUGUI mHeaderText;

	// Animation
	Animator mAnimator;
	/// <summary>
	/// These hashes are computed once in Start, so SetTrigger is not handed strings on every call.
	/// </summary>
	int mToggleHash;
	int mAppearHash;
	int mDisappearHash;
	int mCreditsAppearHash;
	int mCreditsDisappearHash;
	
	// State
	public bool mbActive;
	
	// Options
	public TextMeshProUGUI mSFXText;
	public TextMeshProUGUI mMusicText;
	public TextMeshProUGUI mRestorePurchasesText;

	public TextMeshProUGUI mFleeButtonText;
	public TextMeshProUGUI mFacebookButtonText;
	public TextMeshProUGUI mAcademyButtonText;

	/// <summary>
	/// This is not assigned in the inspector. Start takes it from the flee label's parent, so the
	/// label must sit directly under its Button.
	/// </summary>
	Button mFleeButton;
	public Button mKillButton;
	public Button mFacebookButton;
	public Button mCloudSaveButton;
	public Button mCloudLoadButton;

	public Slider mMusicSlider;
	public Slider mSFXSlider;

	public Image mProfilePic;
	public Button mRestorePurchasesButton;

	public GameObject mCreditsObj;

	/// <summary>
	/// While this is true, the next Toggle closes only the credits overlay and leaves the panel
	/// open.
	/// </summary>
	bool mbCredits;
	bool mbProfilePic;
	/// <summary>
	/// Set after the first restore request; later taps on Restore Purchases do nothing.
	/// </summary>
	bool mbRestore;

	// Use this for initialization
	void Awake() {
		Instance = this;
	}
	void Start () {
		cText.Instance.SetString(mHeaderText,cText.Instance.Translate("uiOptions"));
	
		cText.Instance.SetString(mSFXText,cText.Instance.Translate("uiSFX"));
		cText.Instance.SetString(mMusicText,cText.Instance.Translate("uiMusic"));
		cText.Instance.SetString(mRestorePurchasesText,cText.Instance.Translate("uiRestorePurchases"));

		cText.Instance.SetString(mFleeButtonText,cText.Instance.Translate("uiFlee"));
		cText.Instance.SetString(mAcademyButtonText,cText.Instance.Translate("uiHowToPlay"));

		mFleeButton = mFleeButtonText.transform.parent.GetComponent<Button>();

		// Animation
		mAnimator = GetComponent<Animator>();
		mToggleHash = Animator.StringToHash("Toggle");
		mAppearHash = Animator.StringToHash("Appear");
		mDisappearHash = Animator.StringToHash("Disappear");
		mCreditsAppearHash = Animator.StringToHash("CreditsAppear");
		mCreditsDisappearHash = Animator.StringToHash("CreditsDisappear");

		UpdateText();
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			mRestorePurchasesButton.gameObject.SetActive(false);
		}
		// Deactivate Cloud Save/Load if fb not logged in
		if (!FB.IsLoggedIn) {
			mCloudSaveButton.gameObject.SetActive(false);
		}
		// Cloud load starts hidden whatever the platform or login state.
		mCloudLoadButton.gameObject.SetActive(false);
	}

	public void Update() {
	}

	public void Next() {
		// Load Map
		cTransitionManager.Instance.LoadLevel("Map");
	}

	public void Toggle() {
		if (mbActive) {
			// With the credits open, the first tap closes the credits and a second tap closes the
			// panel and saves.
			if (mbCredits) {
				// Disappear
				mAnimator.SetTrigger(mCreditsDisappearHash);
				mbCredits = false;
				cAudio.Instance.PlayClip(cAudio.eSound.menuOutSmall);
			}
			else {
				// Disappear
				mAnimator.SetTrigger(mDisappearHash);
				// Save Options
				cOptions.Instance.SaveOptions();
				// Input
				cMessageManager.Instance.BlockInput(false);
				cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
				// Cleared only on the full close, so closing the credits keeps the panel counted
				// as open.
				mbActive = false;
			}
		}
		else {
			// Appear
			mAnimator.SetTrigger(mAppearHash);
			// Disable Input
			cMessageManager.Instance.BlockInput(true);
			cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
			// Set Sliders
			mMusicSlider.value = cOptions.Instance.mMusicVolume;
			mSFXSlider.value = cOptions.Instance.mSFXVolume;

			// Activate Flee if normal Quest
			if (cGame.Instance != null && !cQuestManager.Instance.mQuest.mbTutorial) {
				// mbActive is still false at this point, so the HUD call receives true. The quest
				// check runs only when cGame.Instance exists, because of the short-circuit.
				cGame.Instance.EnableHUD(!mbActive);
				mFleeButton.gameObject.SetActive(true);
				mCloudLoadButton.gameObject.SetActive(false);
				mCloudSaveButton.gameObject.SetActive(false);
			}
			else {
				// Outside a game or during the tutorial there is no flee. Cloud save reappears
				// only when logged into Facebook.
				mFleeButton.gameObject.SetActive(false);

				if (FB.IsLoggedIn) {
					mCloudSaveButton.gameObject.SetActive(true);
				}
			}

			// If Cheatmode, activate kill button
			if (cPlayer.Instance.mbCheatMode) {
				mKillButton.gameObject.SetActive(true);
			}
			else {
				mKillButton.gameObject.SetActive(false);
			}
			
			mbActive = true;
		}
	}

	public void SFX() {
		// Changes only the shared flag. It is persisted when SaveOptions runs, for example on
		// panel close.
		cOptions.Instance.mbSFX = !cOptions.Instance.mbSFX;
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		UpdateText();
	}
	
	public void Music() {
		cOptions.Instance.mbMusic = !cOptions.Instance.mbMusic;
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		UpdateText();
	}

	public void Flee() {
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		// If the panel is open without credits, this closes it, saving options and unblocking
		// input, before the game flees.
		Toggle ();
		cGame.Instance.Flee();
	}

	private void UpdateText() {
	}

	public void ResetGame() {
		CloudPrefs.DeleteAll();
		// Options in memory are written back right after the wipe, so language and sound settings
		// survive the reset.
		cOptions.Instance.SaveOptions();
		cProgressManager.Instance.SaveProgress();
		// Destroy Game
		Destroy (cPlayer.Instance.gameObject);
		// Reload Boot
		UnityEngine.SceneManagement.SceneManager.LoadScene("_Bootstrap");
	}

	public void RestorePurchases() {
		if (!mbRestore) {
			cAudio.Instance.PlayClip(cAudio.eSound.button);
			Purchaser.Instance.RestorePurchases ();
			mbRestore = true;
		}
	}

	public void Feedback() {
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		// Feedback
		Application.OpenURL("https://feedback.example/help");
	}

	public void InstaKill() {
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		// A kill happens only when a game is running. In other scenes the tap just plays the
		// sound.
		if (cGame.Instance != null) {
			cGame.Instance.CheatKill();
		}
	}

	public void FacebookButton() {
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		cServerManager.Instance.FacebookButton();
	}

	public void SetMusicVolume() {
		cAudio.Instance.SetMusicVolume(mMusicSlider.value);

		// Only exactly 0 turns the music label red. Any higher value restores the default colour.
		if (mMusicSlider.value == 0) {
			cText.Instance.SetTextColour(mMusicText,Color.red);
		}
		else {
			cText.Instance.SetTextColour(mMusicText,cText.Instance.mDefaultTextColour);
		}
	}

	public void SetSFXVolume() {
		cAudio.Instance.SetSFXVolume(mSFXSlider.value);

		// Uses the same rule as music: 0 colours the SFX label red.
		if (mSFXSlider.value == 0) {
			cText.Instance.SetTextColour(mSFXText,Color.red);

		}
		else {
			cText.Instance.SetTextColour(mSFXText,cText.Instance.mDefaultTextColour);
		}
	}

	public void Credits() {
		// Animate
		mAnimator.SetTrigger(mCreditsAppearHash);
		mbCredits = true;
		cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
	}

	public void CloudSave() {
		CloudPrefs.UploadToCloud();
	}

	public void CloudLoad() {
		CloudPrefs.DownloadFromCloud();
	}
}
