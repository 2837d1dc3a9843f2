/*
 * Drives one on-screen message slot. Init shows a message's text, an optional icon, the appear
 * animation and a sound, End clears and hides the text, and PlayParticles fires an optional
 * particle effect on this object or a child. Awake caches the Animator, the particle system and
 * the trigger hash that Init and PlayParticles use, so those calls rely on Awake having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cMessage : MonoBehaviour
{
	public TextMeshProUGUI mText;
	public Image mIcon;
	/// <summary>
	/// True from Init until End; this class sets it in those two methods only.
	/// </summary>
	public bool mbActive;

	Animator mAnimator;
	int mAppearHash;
	ParticleSystem mParticle;

	//-----------------------------------------------------------
	// Awake
	//-----------------------------------------------------------
	void Awake()
	{
		// Cleared on wake so the label shows nothing before the first Init.
		cText.Instance.SetString(mText, string.Empty);

		mAnimator = GetComponent<Animator>();
		mParticle = GetComponentInChildren<ParticleSystem>();

		mAppearHash = Animator.StringToHash("Appear");
	}

	//-----------------------------------------------------------
	// Use this for initialization
	//-----------------------------------------------------------
	void Start () { }

	//-----------------------------------------------------------
	// Update is called once per frame
	//-----------------------------------------------------------
	void Update () { }

	//-----------------------------------------------------------
	// Init
	//-----------------------------------------------------------
	public void Init(cMessageManager.sMessage zMessage)
	{
		cText.Instance.SetString(mText, zMessage.mText);
		mText.gameObject.SetActive(true);
		mAnimator.SetTrigger(mAppearHash);

		mbActive = true;

		if (zMessage.mIcon != null) {
			mIcon.sprite = zMessage.mIcon;
			mIcon.gameObject.SetActive(true);
		} else if (mIcon != null) {
			mIcon.gameObject.SetActive(false);
		}

		cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh);
	}

	//-----------------------------------------------------------
	// End
	//-----------------------------------------------------------
	public void End()
	{
		cText.Instance.SetString(mText, string.Empty);
		mbActive = false;
		mText.gameObject.SetActive(false);
	}

	//-----------------------------------------------------------
	// PlayParticles
	//-----------------------------------------------------------
	public void PlayParticles()
	{
		if (mParticle != null) {
			mParticle.Play();
		}
	}
}
