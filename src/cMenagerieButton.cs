using UnityEngine;
using TMPro;
public class cMenagerieButton : MonoBehaviour 
{
	public GameObject mSelectObj;
	public cFamiliar.eType mType;
	public GameObject mFamiliarObj;

	public TextMeshProUGUI mLevelText;
	public TextMeshProUGUI mNameText;
	public TextMeshProUGUI mSelectedText;

	ParticleSystem mUpgradeParticles;
	void Start () {
		// Puts the familiar's sprites on the "Super HUD" layer so it draws over the HUD.
		cMonsterManual.Instance.SetSpriteLayers(mFamiliarObj, "Super HUD");
		// The particles must sit under the level text for Upgrade to find them.
		mUpgradeParticles = mLevelText.GetComponentInChildren<ParticleSystem>();
		cText.Instance.SetString(mNameText, cText.Instance.Translate(cFamiliarManager.Instance.mFamiliar[(int)mType].mName));


		UpdateInfo();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Select()
	{
		mSelectObj.SetActive(true);
		cMenagerie.Instance.SelectFamiliar(mType);
		cAudio.Instance.PlayClip(cAudio.eSound.button);
	}

	public void Deselect()
	{
		mSelectObj.SetActive(false);
	}

	public void UpdateInfo()
	{
		// At level 0 the whole level badge (the text's parent) is hidden instead of showing a
		// zero.
		if (cPlayer.Instance.mFamiliarLevel[(int)mType] > 0)
		{
			mLevelText.transform.parent.gameObject.SetActive(true);
			cText.Instance.SetString(mLevelText, cPlayer.Instance.mFamiliarLevel[(int)mType].ToString() );
		}
		else
		{
			mLevelText.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reads the level again before the effects, so a first level shows the badge its particles
	/// sit under; call this after the player's level has been raised.
	/// </summary>
	public void Upgrade()
	{
		UpdateInfo();
		mUpgradeParticles.Play();
		cAudio.Instance.PlayClip(cAudio.eSound.create);
	}

	/// <summary>
	/// Only changes the label. The highlight is handled by Select and Deselect.
	/// </summary>
	public void Choose(bool zbEnable)
	{
		if (zbEnable)
			cText.Instance.SetString(mSelectedText, cText.Instance.Translate("menagerieSelected"));
		else
			cText.Instance.SetString(mSelectedText, string.Empty);
	}
}
