/*
 * Controls a placed familiar: Init parents it to a ground object, then Update drops it onto that
 * ground unless it was placed for a shop.
 */
using UnityEngine;

public class cFamiliar : MonoBehaviour
{
    public enum eType
    {
        cat = 0,
        snake,
        owl,
        catsith,
        pard,
        guivre,
        ladon,
        ascalaphus,
        strix,

        numFamiliars,
    }

    public eType mType;

    cGround mGround;
    float mVel;
    bool mbOnGround;

    Animator mAnimator;
    int mSadHash;

    public cStatusEffect.eType[] mResist;

    public string mName;
    public string mInfo;

    public cMaterial.eType mFood;
    public int mTier;

    public cAttack mBreak;
    bool mbActive;
    bool mbShop = false;
    public Vector3 mShopOffset;

    void Awake()
    {
        mAnimator = GetComponentInChildren<Animator>();
        mSadHash = Animator.StringToHash( "Sad" );
    }

	void Start ()
    {
	
	}
	
    void Update ()
    {
        // Does nothing before Init, since mbActive starts false.
        if( !mbOnGround && mbActive )
        {
            // Speed grows by 0.5 each frame, not each second, so the fall accelerates faster at
            // higher frame rates.
            mVel += 0.5f;
            transform.Translate( Vector3.down * Time.deltaTime * mVel );
            // Once the familiar passes below the ground's height, it snaps onto the ground and
            // stops falling.
            if( ( mGround.transform.position - transform.position ).y > 0 )
            {
                transform.position = mGround.transform.position;
                mbOnGround = true;
            }
        }
	}

    public void Init( cGround zGround, bool zbShop = false )
    {
        mGround = zGround;
        mVel = 0.5f;
        if( zbShop )
        {
            mbShop = true;
            transform.position = mGround.transform.position + mShopOffset;
            mbOnGround = true;
        }
        else
        {
            // A normal familiar starts four units above the ground and falls.
            transform.position = mGround.transform.position + Vector3.up * 4;
        }
        transform.SetParent( mGround.transform );
        cMonsterManual.Instance.SetSpriteLayers( gameObject, mGround.GetSpriteLayerName() );
        mbActive = true;
    }

    public void MakeSad()
    {
        mAnimator.SetTrigger( mSadHash );
    }
}
