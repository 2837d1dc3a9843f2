/*
 * Plays a purchase celebration cloned by cMessageDisplay.PurchaseEffect. SetInfo fills in the
 * icons and labels and activates the object, and for crafting effects it also picks up to 50
 * random materials. StartSpawningMaterials starts a timer, and Update then spawns one cMaterial
 * per tick, adding each one to the player's inventory as it spawns. PopMaterial counts spawned
 * materials down; at zero it triggers the Close animation and grants any overflow above 50 as
 * random materials. After Kill, Update destroys the object once its particles finish.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cPurchaseEffect : MonoBehaviour
{
    public enum eType
    {
        item,
        resource,
        special,
        crafting,
        starterPack,
        bagOfHolding,
    }

    bool mbDying = false;
    ParticleSystem mParticle;

    public Image mItemIcon;
    public Image mCurrencyIcon;
    public TextMeshProUGUI mCurrencyText;
    public TextMeshProUGUI mPurchaseText;
    public TextMeshProUGUI mExtraText;

    public bool mbCrafting = false;
    public AudioClip mSFX;

    /// <summary>
    /// mMaterials holds the picked types and mMaterialIndex the next one to spawn. mNumMaterials
    /// counts the materials left to pop, capped at 50, and mExtraMaterials holds the count above
    /// that cap.
    /// </summary>
    cMaterial.eType[] mMaterials;
	int mMaterialIndex = 0;
    int mNumMaterials = 0;
    int mExtraMaterials = 0;

    Animator mAnimator = null;
    float mSpawnDelay = 0.0f;
    float mTimer = 0.0f;
    int mCloseHash = 0;

    public GameObject mMaterialObj;

    void Awake()
    {
    }
    void Start()
    {
        mParticle = GetComponentInChildren<ParticleSystem>();
        mAnimator = GetComponent<Animator>();
        mCloseHash = Animator.StringToHash("Close");
    }

    // Update is called once per frame
    void Update()
    {
        // The object is destroyed only after Kill and once the child particle system is no longer
        // alive.
        if (mbDying && !mParticle.IsAlive())
        {
            Destroy(gameObject);
        }

        if (mTimer > 0.0f)
        {
            mTimer -= Time.deltaTime;
            if (mTimer <= 0.0f)
            {
				// Spawns are spaced by mSpawnDelay, so 20 materials appear 0.1 s apart, about 2 s
				// in total.
				if (mMaterialIndex < mMaterials.Length)
				{
					AddMaterial( mMaterialIndex );
					mMaterialIndex++;
					mTimer = mSpawnDelay;
				}
            }
        }
    }

    public void SetInfo(Sprite zSprite, Sprite zCurrencySprite = null, string zText = "", string zPurchaseText = "", int zNumMaterials = 0)
    {
        if (zSprite != null)
        {
            mItemIcon.sprite = zSprite;
        }
        if (mCurrencyIcon != null)
        {
            mCurrencyIcon.sprite = zCurrencySprite;
        }
        if (mCurrencyText != null)
        {
            cText.Instance.SetString(mCurrencyText, zText);
        }

        if (mPurchaseText != null)
        {
            cText.Instance.SetString(mPurchaseText, zPurchaseText);
        }

        if (mbCrafting)
        {
            mNumMaterials = zNumMaterials;
            // Example: 70 materials spawn 50 visibly and grant the other 20 when the last one
            // pops.
            if (mNumMaterials > 50)
            {
                mNumMaterials = 50;
                mExtraMaterials = zNumMaterials - 50;
            }

            mMaterials = new cMaterial.eType[mNumMaterials];
            for (int i = 0; i < mNumMaterials; i++)
            {
                mMaterials[i] = cItemManager.Instance.GetRandomMaterial();
            }

            mSpawnDelay = 2.0f / mNumMaterials;
        }
        gameObject.SetActive(true);
    }
    public void SetText (string zText)
    {
        // Writes the text directly rather than through cText, and it needs mCurrencyText to be
        // set.
        mCurrencyText.text = zText;
    }

    public void Kill()
    {
        mbDying = true;

        // Crafting effects save the inventory that their materials added to.
        if (mbCrafting)
        {
            cPlayer.Instance.SavePlayerInventory();
        }
    }

    public void Pop()
    {
        if (mSFX != null)
        {
            cAudio.Instance.PlayClip(mSFX);
        }
    }

	public void AddMaterial(int zIndex)
	{
        // The material is counted into the inventory when it spawns, before its object plays out.
        cPlayer.Instance.mMaterials[ (int)mMaterials[zIndex] ]++;
        cAudio.Instance.PlayClip( cItemManager.Instance.mMaterialSound[ (int)mMaterials[zIndex] ] );

		GameObject effect = Instantiate(mMaterialObj) as GameObject;
		cMaterial material = effect.GetComponent<cMaterial>();

		material.Init( mMaterials[zIndex], this );
	}
    public void StartSpawningMaterials()
    {
        // The first material spawns 0.1 s after this call.
        mTimer = 0.1f;
    }
	public void PopMaterial()
	{
        mNumMaterials--;
        // At zero or below the close animation starts, so extra calls after that trigger it again.
        if (mNumMaterials <= 0)
        {
            mAnimator.SetTrigger(mCloseHash);

            for (int i = 0; i < mExtraMaterials; i++)
            {
                // Overflow materials go to random indexes across the whole inventory array, not to
                // the picked types.
                cPlayer.Instance.mMaterials[Random.Range(0, cPlayer.Instance.mMaterials.Length)]++;
            }
        }
	}
}
