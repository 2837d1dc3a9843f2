using UnityEngine;

/// <summary>
/// This is a world-following bar with two layers. The back layer marks where the front layer is
/// moving to, or moving back from, after a change. Scale 0 to 1 on x represents mValue divided by
/// mMaxValue.
/// </summary>
public class cBar : MonoBehaviour 
{
	// Values
	public float mValue;			// Current Value
	public float mMaxValue;			// Maximum value
	// Visual Elements
	public GameObject mBarFront;	// Bar Visible to player
	public GameObject mBarBack;		// Bar Hidden to player
	// Position
	private Vector2 mViewportPos;	// Position on viewport
	private Vector2 mScreenPos;		// Position on screen
	private RectTransform mTransform;	// Bar transform
	public RectTransform mCanvasTransform;	// Canvas transform


	// Front bar animates on change, back bar is static until front bar meets it
	private float mTargetValue;		// Bar's desired value
	private float mTimer;			// Timer for bar animation delay
	public float mSpeed;			// Bar animation speed
	public bool mbFinished;			// Bar animation is finished

	private float mCost;			// Bar's invisible section that is sized based on cost of an action
	public bool mbInstantBar;		// Bar will animate instantly

	void Awake()
	{
		if (mCanvasTransform == null && cMessageManager.Instance != null)
		{
			mCanvasTransform = cMessageManager.Instance.mCanvasTransform;
		}

		mTransform = GetComponent<RectTransform>();
		mScreenPos = Vector2.zero;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While a cost preview is set, that is, while mCost is not 0, the animation is frozen.
		if (!mbInstantBar)
		{
			// Timer prevents immediately starting the animation
			if (mTimer > 0.0f)
			{
				mTimer -= Time.deltaTime;
			}
			else if (mCost == 0.0f)
			{
				// Get distance front bar should travel
				float lSpeed = mSpeed * Time.deltaTime;
				// Get bar scales
				Vector3 lFrontScale = mBarFront.transform.localScale;
				Vector3 lBackScale = mBarBack.transform.localScale;

				// Determine which bar to move
				if (mTargetValue < mValue)
				{
					// If health was lost front bar should stay still, back bar moves to front
					if (lBackScale.x > lFrontScale.x + lSpeed)
					{
						lBackScale.x -= lSpeed;
					}
					else
					{
						lBackScale.x = lFrontScale.x;
						mValue = mTargetValue;
					}
				}
				else if (mTargetValue > mValue)
				{
					// If health was gained front bar should animate, back bar stays still
					if (lFrontScale.x < lBackScale.x - lSpeed)
					{
						lFrontScale.x += lSpeed;
					}
					else
					{
						lFrontScale.x = lBackScale.x;
						mValue = mTargetValue;
					}
				}
				else
				{
					// Bar has finished animation
					mbFinished = true;
				}

				// Update bar scales
				SetBarScale(mBarBack, lBackScale.x);
				SetBarScale(mBarFront, lFrontScale.x);
			}
		}
	}

	// Set Max Bar value (Ex: health)
	public void Init(float zMaxValue, float zValue = 0.0f)
	{
		mMaxValue = zMaxValue;
		mValue = zValue;
		mTargetValue = mValue;

		// A mMaxValue of 0 gives NaN or infinity here, so it must be positive.
		float lScale = Mathf.Clamp01(zValue/mMaxValue);
		SetBarScale(mBarBack, lScale);
		SetBarScale(mBarFront, lScale);
	}

	// Sets bar value, instant change or animated
	public void SetValue(float zValue)
	{
		// The front bar leaves out the cost preview. For example, with a maximum of 100, a value
		// of 60 and a cost of 20, the front bar is at 0.4 and the back bar at 0.6.
		float lScale = Mathf.Clamp01((zValue - mCost) / mMaxValue);

		if (mbInstantBar)
		{
			SetBarScale(mBarFront, lScale);
			float lBackScale = Mathf.Clamp01(zValue / mMaxValue);
			SetBarScale(mBarBack, lBackScale);
		}
		else
		{
			// Each new value restarts the delay, so the animation begins only after the changes
			// stop.
			mTimer = cConstants.HealthBarDelayTimer;

			if (mTargetValue < zValue)
			{
				SetBarScale(mBarBack, zValue / mMaxValue);
			}
			else if (mTargetValue > zValue)
			{
				SetBarScale(mBarFront, lScale);
			}
		}

		mTargetValue = zValue;
		mbFinished = false;
	}

	public void UpdateUIPos(Vector3 zPos)
	{
		mViewportPos = Camera.main.WorldToViewportPoint(zPos);
		// This converts the viewport position, which runs from 0 to 1, into coordinates centred on
		// the canvas. For example, a viewport x of 0.75 on an 800-wide canvas becomes +200. It
		// assumes the bar's anchor is at the centre of the canvas.
		mScreenPos.Set((mViewportPos.x * mCanvasTransform.sizeDelta.x) - (mCanvasTransform.sizeDelta.x * 0.5f),
		               (mViewportPos.y * mCanvasTransform.sizeDelta.y) - (mCanvasTransform.sizeDelta.y * 0.5f));
		mTransform.anchoredPosition = mScreenPos;
	}

	// Bar is now x-axis scaled instead of y-axis
	private void SetBarScale(GameObject zBarObj, float zScale)
	{
		Vector3 lScale = zBarObj.transform.localScale;
		lScale.x = Mathf.Clamp01(zScale);
		zBarObj.transform.localScale = lScale;
	}

	public void SetCost(float zCost)
	{
		mCost = zCost;
		float lScale = Mathf.Clamp01((mValue - mCost) / mMaxValue);
		SetBarScale(mBarFront, lScale);
		lScale = Mathf.Clamp01(mValue / mMaxValue);
		SetBarScale(mBarBack, lScale);
	}

	public void Fill()
	{
		// This sets the target but not mValue, so the next Update sees a gain and sets mValue to
		// the maximum once the bars already match.
		mTargetValue = mMaxValue;
		SetBarScale(mBarFront, 1.0f);
		SetBarScale(mBarBack, 1.0f);
	}
}
