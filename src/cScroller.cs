using UnityEngine;
using UnityEngine.UI;

public class cScroller : MonoBehaviour {
	public RectTransform mAnchor;
	public float mMaxSpeed = 20;

	Vector3 mTapPos;
	float mVel;

	bool mbActive;
	
	// Use this for initialization
	void Start () 
	{
	}

	void FixedUpdate()
	{
		// The decay runs per physics step, so the coast-down rate does not depend on frame rate.
		mVel *= 0.95f;
	}

	// Update is called once per frame
	void Update () 
	{
		if(mbActive)
		{
			if(Input.GetMouseButtonDown(0))
			{
				mTapPos = Input.mousePosition;
			}

			if(Input.GetMouseButton(0))
			{
				// Pointer movement since the last frame adds to velocity, clamped to ±mMaxSpeed.
				Vector3 zDelta = Input.mousePosition - mTapPos;
				mTapPos = Input.mousePosition;

				mVel += zDelta.y;

				mVel = Mathf.Clamp(mVel, -mMaxSpeed, mMaxSpeed);
			}
		}

		Vector2 zPos = mAnchor.anchoredPosition;

		// Velocity still applies after release or deactivation, so the list coasts to a stop. It is
		// a move per physics step, as the decay is, so the coast is the same at any frame rate.
		zPos.y += mVel * Time.deltaTime / Time.fixedDeltaTime;

		mAnchor.anchoredPosition = zPos;
	}

	public void Activate(bool zbActive)
	{
		mbActive = zbActive;
	}

	public float GetPos()
	{
		return mAnchor.anchoredPosition.y;
	}

	public void SetPos(float zPos)
	{
		// Sets the position only. Any remaining velocity keeps moving the list afterwards.
		Vector2 zAnchorPos = mAnchor.anchoredPosition;
		zAnchorPos.y = zPos;
		mAnchor.anchoredPosition = zAnchorPos;
	}
}
