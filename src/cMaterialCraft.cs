/*
 * Puts a material's sprite on every child image. Sparks plays the particles and then either adds
 * the material at its index to the workshop, or, when transmuting, plays a sound and refreshes the
 * target amount. Update destroys the object once those particles finish.
 */
using UnityEngine;
using UnityEngine.UI;

public class cMaterialCraft : MonoBehaviour 
{
	Image[] mMaterialImage;
	ParticleSystem mParticle;
	bool mbEnd;
	int mIndex;
	public bool mbTransmute;

	void Start () 
	{
	}

	void Update () 
	{
		if (mbEnd && !mParticle.IsAlive()) 
		{
			Destroy(gameObject);
		}
	}

	public void Init(cMaterial.eType zType, int zIndex = -1)
	{
		mMaterialImage = GetComponentsInChildren<Image>();
		mParticle = GetComponentInChildren<ParticleSystem>();

		foreach (Image img in mMaterialImage) 
		{
			img.sprite = cItemManager.Instance.mMaterialSprite[(int)zType];
		}
		mIndex = zIndex;
	}

	public void Sparks()
	{
		mParticle.Play();
		mbEnd = true;
		if (!mbTransmute) 
			cWorkshop.Instance.AddMaterial(mIndex);
		else
		{
			cAudio.Instance.PlayClip(cAudio.eSound.create, false);
			cWorkshop.Instance.UpdateTargetMaterialAmount();
		}
	}
}
