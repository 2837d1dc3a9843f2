/*
 * Slides an object toward a portrait or landscape position. Start registers it with
 * cOrientationManager and picks the target from that manager's current mode, and Update then
 * covers half the remaining distance each frame.
 */
using UnityEngine;

public class cAnchor : MonoBehaviour {
	public Vector3 mPortraitPos;
	public Vector3 mLandscapePos;

	private Vector3 mTargetPos;

	public bool mbUI;
	
	// Use this for initialization
	void Start () {
		cOrientationManager.Instance.AddAnchor(this);
		SetOrientation(cOrientationManager.Instance.mbPortrait);
	}
	
	// Update is called once per frame
	void Update () {
		if (mbUI)
		{
			var rect = transform as RectTransform;

			rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, mTargetPos, 0.5f);
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, mTargetPos, 0.5f);
		}
	}

	public void SetOrientation(bool zbPortrait)
	{
		if (zbPortrait)
		{
			mTargetPos = mPortraitPos;
		}
		else
		{
			mTargetPos = mLandscapePos;
		}

		if (mbUI)
		{
			// UI positions are fractions of the screen: (0.5, 0.25) on a 1080x1920 screen gives
			// (540, 480).
			mTargetPos.x *= Screen.width;
			mTargetPos.y *= Screen.height;
		}
	}
}
