/*
 * Spell list button that forwards its index to cSpellScreen and shows a "new" marker plus one gem
 * icon per upgrade level of its spell.
 */
using UnityEngine;
using UnityEngine.UI;

public class cSpellButton : MonoBehaviour
{
	private int mIndex;
	public GameObject mNewSprite;

	public GameObject mGemIconRoot;
	private Image[] mGemIcon;

	void Awake()
	{
		mGemIcon = mGemIconRoot.GetComponentsInChildren<Image>();
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Select()
	{
		cSpellScreen.Instance.SelectSpell( mIndex );
	}

	public void SetNew( bool zbNew )
	{
		if( zbNew == true )
		{
			mNewSprite.gameObject.SetActive( true );
		}
		else
		{
			mNewSprite.gameObject.SetActive( false );
		}
	}

	public void SetIndex( int zIndex )
	{
		mIndex = zIndex;

		// Shows the first N gem icons, where N is the spell's upgrade level, e.g. level 2 shows
		// icons 0 and 1.
		for( int i = 0; i < mGemIcon.Length; i++ )
		{
			if( i < cSpellBook.Instance.mUpgradeLevel[ mIndex ] )
			{
				mGemIcon[ i ].gameObject.SetActive( true );
			}
			else
			{
				mGemIcon[ i ].gameObject.SetActive( false );
			}
		}
	}
}
