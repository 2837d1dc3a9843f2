/*
 * Animates one material icon that grows in, is flung upward with a random sideways push and falls
 * under gravity. Its velocity bounces once its next position drops below -150. One second after
 * that first bounce it tells its parent purchase effect to pop it and then destroys itself. Init
 * must run before the first Update, because Update relies on the RectTransform and parent that
 * Init caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class cMaterial : MonoBehaviour
{
	public enum eType
	{
		ore,
		bone,
		pelt,
		feathers,
		monsterBits,
		goop,
		slime,
		magicSparkle,
		scales,
		numMaterials,
	}
	public eType mType;
	public Image mImage; 
	float mScale;
	RectTransform mTrans;

	Vector2 mVel;
	cPurchaseEffect mPurchaseEffect;

	//Used to clean up materials that get stuck somewhere.
	bool mbDying;
	float mDeathTimer;

	void Start () 
	{
		mVel = new Vector2(Random.Range(-6, 6), Random.Range(20, 30));

		transform.localScale = Vector3.zero;
	}

	void Update () 
	{
		// Grows at 3 per second, so the icon reaches full size after a third of a second and is
		// then clamped at 1.
		mScale += Time.deltaTime *3f;
		transform.localScale =  Vector3.one * Mathf.Clamp01(mScale);

		mVel.y -= Time.deltaTime * 100;

		Vector2 pos = mTrans.anchoredPosition;
		pos += mVel;
		if (pos.y < -150) 
		{
			pos.y = -150;
			mVel.y *=-0.25f;
			mVel.x *= 0.3f;
			if (!mbDying) 
			{
				mbDying = true;
				mDeathTimer = 1f;
			}
		}
		mTrans.anchoredPosition += mVel;

		if (mbDying) 
		{
			mDeathTimer -= Time.deltaTime;
			if (mDeathTimer <= 0) 
			{
				mPurchaseEffect.PopMaterial();
				Destroy(gameObject);
			}
		}
	}

	public void Init(eType zType, cPurchaseEffect zParent)
	{
		mTrans = GetComponent<RectTransform>();
		mType = zType;
		mPurchaseEffect = zParent;
		mImage.sprite = cItemManager.Instance.mMaterialSprite[(int)mType];

		transform.SetParent(zParent.transform);
	}
}
