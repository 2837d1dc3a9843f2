/*
 * Holds the player's language, sound toggles and volumes in a singleton and keeps them in
 * CloudPrefs. Start checks the stored language: a value of 0 means nothing was saved, so
 * CreateOptions picks a language from the device and writes defaults; otherwise each field is read
 * back. Booleans are stored as ints, 1 for on and 0 for off. SaveOptions writes the current fields
 * under the same keys, and cOptionsScreen calls it when its panel closes.
 */
using UnityEngine;

public class cOptions : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so other scripts can reach it from their own Start.
	/// </summary>
	public static cOptions Instance;

	public cText.eLanguage mLanguage;
	public bool mbSFX;
	public bool mbMusic;
	public float mMusicVolume;
	public float mSFXVolume;

	public Sprite[] mFlag;

	// Use this for initialization
	void Awake() {
		Instance = this;
	}
	void Start () 
	{
		// Only create if doesn't exist
		if (CloudPrefs.GetInt("optionsLanguage") == 0) // Doesn't Exist
		{
			// Create
			CreateOptions();
		}
		else
		{
			Debug.Log("Restoring Options");
			// Restore
			mLanguage = (cText.eLanguage)CloudPrefs.GetInt("optionsLanguage");

			// Any stored value other than 1 turns SFX off.
			if (CloudPrefs.GetInt("optionsSFX") == 1)
			{
				mbSFX = true;
			}
			else {
				mbSFX = false;
			}

			if (CloudPrefs.GetInt("optionsMusic") == 1)
			{
				mbMusic = true;
			}
			else {
				mbMusic = false;
			}

			// Volumes are read back as stored, with no range check; the defaults write 1.
			mMusicVolume = CloudPrefs.GetFloat("optionsMusicVolume");
			mSFXVolume = CloudPrefs.GetFloat("optionsSFXVolume");
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	// Build your option options
	public void CreateOptions() {
		Debug.Log("Creating Options");
		// Language
		SystemLanguage language = Application.systemLanguage;
		// Unlisted system languages fall to the final else and get English. For example, a
		// Portuguese device starts in English.
		if (language == SystemLanguage.English) {
			mLanguage = cText.eLanguage.english;
		}
		else if (language == SystemLanguage.French) {
			mLanguage = cText.eLanguage.french;
		}
		else if (language == SystemLanguage.Italian) {
			mLanguage = cText.eLanguage.italian;
		}
		else if (language == SystemLanguage.German) {
			mLanguage = cText.eLanguage.german;
		}
		else if (language == SystemLanguage.Spanish) {
			mLanguage = cText.eLanguage.spanish;
		}
		else if (language == SystemLanguage.Japanese) {
			mLanguage = cText.eLanguage.japanese;
		}
		else if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified) {
			mLanguage = cText.eLanguage.simplifiedChinese;
		}
		else if (language == SystemLanguage.ChineseTraditional) {
			mLanguage = cText.eLanguage.traditionalChinese;
		}
		else if (language == SystemLanguage.Korean) {
			mLanguage = cText.eLanguage.korean;
		}
		else {
			// DEFAULT
			mLanguage = cText.eLanguage.english;
		}
		// Stores the detected language, which is never 0, so it also marks the options as existing.
		CloudPrefs.SetInt("optionsLanguage",(int)mLanguage);
		
		// SFX
		mbSFX = true;
		// Uses the same 1-for-on encoding that Start reads back.
		CloudPrefs.SetInt("optionsSFX",1);
		
		// Music
		mbMusic = true;
		CloudPrefs.SetInt("optionsMusic",1);
		
		// Music Volume
		mMusicVolume = 1;
		CloudPrefs.SetFloat("optionsMusicVolume",1);
		
		// SFX Volume
		mSFXVolume = 1;
		CloudPrefs.SetFloat("optionsSFXVolume",1);
	}

	// Save your options
	public void SaveOptions() {
		// Uses the same keys as CreateOptions, so values saved here are restored by the next
		// Start. Volumes are saved as the fields currently hold them.
		Debug.Log("Saving Options");
		// Language
		CloudPrefs.SetInt("optionsLanguage",(int)mLanguage);
		
		// SFX
		if (mbSFX) {
			CloudPrefs.SetInt("optionsSFX",1);
		}
		else {
			CloudPrefs.SetInt("optionsSFX",0);
		}
		
		// Music
		if (mbMusic) {
			CloudPrefs.SetInt("optionsMusic",1);
		}
		else {
			CloudPrefs.SetInt("optionsMusic",0);
		}
		
		// Music Volume
		CloudPrefs.SetFloat("optionsMusicVolume",mMusicVolume);
		
		// SFX Volume
		CloudPrefs.SetFloat("optionsSFXVolume",mSFXVolume);
	}
}
