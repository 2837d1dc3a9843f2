/*
 * Drives one quest entry on the map. Init fills its name, difficulty and quest-type flag and
 * schedules an entrance animation. Update eases the button's scale toward its selected or normal
 * size and fires that animation when the delay runs out. The Select and Leaderboard handlers pass
 * the index back to the map screen.
 */
using UnityEngine;
using TMPro;
using Facebook.Unity;
using UnityEngine.UI;

public class cQuestButton : MonoBehaviour
{
	public int mIndex;
	public Image[] mDifficultyIcon;
	public Image mCompleteIcon;
	public Image mLockedIcon;
	public Image mBanner;
	public string mName;
	public TextMeshProUGUI mText;
	public TextMeshProUGUI mLevelText;
	public TextMeshProUGUI mStartText;

	private bool mbSelected = false;
	public Image mFlag;
	public Sprite mBossSprite;
	public Sprite mDoomsdaySprite;
	public Sprite mMobSprite;
	private Animator mAnimator;
	private int mStartHash;
	private float mTimer = 0;
	public Button mButton;

	public Button mLeaderboardButton;
	public Image mLeaderImage;
	
	void Start()
	{
		cText.Instance.SetString( mStartText, cText.Instance.Translate("uiStart") );
		mStartText.gameObject.SetActive( false );
		mLevelText.gameObject.SetActive( false );

		mAnimator = GetComponent<Animator>();
		mStartHash = Animator.StringToHash("Start");

		mLeaderboardButton.gameObject.SetActive( false );
	}
	
	void Update ()
	{
		if( mbSelected )
		{
			// Per-frame lerps: a selected button grows toward 1.2x at twice the rate an unselected
			// one shrinks back to 1x.
			transform.localScale = Vector3.Lerp( transform.localScale, Vector3.one * 1.2f, 0.2f );
		}
		else
		{
			transform.localScale = Vector3.Lerp( transform.localScale, Vector3.one, 0.1f );
		}

		// Counts down once; the trigger, sound and leaderboard button fire only on the frame the
		// timer crosses zero.
		if( mTimer > 0 )
		{
			mTimer -= Time.deltaTime;
			if( mTimer <= 0 )
			{
				mAnimator.SetTrigger( mStartHash );

				if( mCompleteIcon.gameObject.activeSelf == true )
				{

					cAudio.Instance.PlayClip( cAudio.eSound.lowSwoosh );
				}
				else if( mLockedIcon.gameObject.activeSelf == true )
				{

					cAudio.Instance.PlayClip( cAudio.eSound.buttonNope );
				}

				if( FB.IsLoggedIn )
				{
					DisplayLeaderboardButton();
				}
			}
		}
	}

	public void Init( int zIndex, int zDifficulty, bool zbDoomsday, bool zbBoss, bool zbMob, string zName )
	{
		mIndex = zIndex;

		cTapTip vTip = mFlag.GetComponent<cTapTip>();

		// Only one flag shows, with doomsday taking priority over boss and boss over mob.
		if( zbDoomsday )
		{
			mFlag.gameObject.SetActive( true );
			mFlag.sprite = mDoomsdaySprite;
			vTip.mName = cText.Instance.Translate("tipDoomsdayQuest");
		}
		else if( zbBoss )
		{
			mFlag.gameObject.SetActive( true );
			mFlag.sprite = mBossSprite;
			vTip.mName = cText.Instance.Translate("tipBossQuest");
		}
		else if( zbMob )
		{
			mFlag.gameObject.SetActive( true );
			mFlag.sprite = mMobSprite;
			vTip.mName = cText.Instance.Translate("tipMobQuest");
		}
		else
		{
			mFlag.gameObject.SetActive( false );
		}

		mName = zName;
		cText.Instance.SetString( mText, mName, true );
		cText.Instance.SetString( mLevelText, cText.Instance.Translate("uiDifficulty") + " " + zDifficulty );
		// Staggers the entrance by index, e.g. index 2 starts after 0.5 + 0.5 = 1 second.
		mTimer = 0.5f + mIndex * 0.25f;
	}

	public void Select()
	{
		cAudio.Instance.PlayClip( cAudio.eSound.button );
		cMapScreen.Instance.SelectQuest( mIndex );
	}

	public void RotateIcon( Image zIcon )
	{
		zIcon.transform.localRotation = Quaternion.identity;
		// Resets, then tilts the icon by a random angle between -20 and 20 degrees about Z.
		zIcon.transform.Rotate( Vector3.forward * UnityEngine.Random.Range( -20f, 20f ));
	}

	public void Select( bool zbSelect )
	{
		mbSelected = zbSelect;

		mStartText.gameObject.SetActive( zbSelect );
		mLevelText.gameObject.SetActive( zbSelect );
		// While selected, the name is swapped for the start prompt and the difficulty.
		mText.gameObject.SetActive( !zbSelect );
	}

	public void Leaderboard()
	{
		cMapScreen.Instance.DisplayLeaderboard( mIndex );
	}

	private void DisplayLeaderboardButton()
	{
		mLeaderboardButton.gameObject.SetActive( true );
	}
}
