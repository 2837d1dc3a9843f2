/*
 * Moves the main camera through a small state machine. Idle and toTarget ease toward a target,
 * drift slides at a constant velocity, move interpolates linearly between two points, and shake
 * jitters with decaying strength. The setters change the state, and Update advances it each frame.
 * toTarget and move hand over to drift, shake or idle depending on the flags set by the setters.
 * The orthographic size also eases toward the orientation manager's size times the zoom factor.
 */
using UnityEngine;

public class cCamera : MonoBehaviour {
	public static cCamera Instance;
	private GameObject mTargetObj;
	private Vector3 mTargetPos;
	private float mTargetZoom;
	public enum eState {
		idle,
		toTarget,
		drift,
		move,
		shake
	}
	public eState mState;
	private Vector3 mDrift;
	private bool mbDrift;
	private float mSpeed;
	private Vector3 mStartPos;
	private float mRatio;
	private float mShakeMagnitude;
	private float mShakeDuration;
	private float mShakeTimer;
	private Vector3 mShakeVel;
	private bool mbShake;

	private void Awake() {
		Instance = this;
	}

	void Start () {
		mTargetPos = new Vector3 (0, 0, -10);
		mTargetZoom = 1.0f;
	}

	void Update () {
		switch (mState) {
		case eState.idle:
			// Moves 10% of the remaining distance per frame, so it approaches the target without
			// ever overshooting it.
			transform.position = Vector3.Lerp (transform.position, mTargetPos, 0.1f);
			break;
		case eState.toTarget:
			if (mTargetObj != null) {
				mTargetPos = mTargetObj.transform.position - Vector3.forward * 10;
			}
			transform.position = Vector3.Lerp (transform.position, mTargetPos, 0.1f);
			Vector3 dir = mTargetPos - transform.position;
			// Within 0.1 units it hands over to drift first, then shake, then idle.
			if (dir.magnitude < 0.1f) {
				if (mbDrift) {
					mState = eState.drift;
				} else if (mbShake) {
					mState = eState.shake;
				} else {
					mState = eState.idle;
				}
			}
			break;
		case eState.drift:
			transform.Translate (mDrift * Time.deltaTime);
			break;
		case eState.move:
			// mSpeed is in path fractions per second, so a speed of 1 completes the move in one
			// second. The ratio is clamped at 1 so the final Lerp lands exactly on the target.
			mRatio += mSpeed * Time.deltaTime;
			if (mRatio >= 1.0f) {
				mRatio = 1.0f;
				if (mbShake) {
					mState = eState.shake;
					mTargetPos = transform.position;
				} else {
					mState = eState.idle;
				}
			}
			transform.position = Vector3.Lerp (mStartPos, mTargetPos, mRatio);
			break;
		case eState.shake:
			mShakeTimer -= Time.deltaTime;
			// Strength falls linearly with the time left. For example, a magnitude of 0.5 over 1
			// second gives 0.125 with 0.25 seconds left. A random rotation of forward gives a
			// random direction; z is zeroed so the jitter stays in the view plane while the Lerp
			// pulls back toward mTargetPos.
			float currMagnitude = Mathf.Max (0, mShakeTimer) / mShakeDuration * mShakeMagnitude;
			Quaternion rot = Random.rotation;
			mShakeVel = rot * Vector3.forward * currMagnitude;
			mShakeVel.z = 0.0f;
			transform.Translate (mShakeVel);
			transform.position = Vector3.Lerp (transform.position, mTargetPos, 0.1f);
			if (currMagnitude == 0.0f) {
				mState = eState.idle;
			}
			break;
		}

		if (cOrientationManager.Instance != null) {
			Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, cOrientationManager.Instance.mSize * mTargetZoom, 0.1f);
		}

	}

	private void FixedUpdate() {
		mShakeVel *= 0.75f;
	}

	public void SetTarget(Vector3 zPos) {

	}

	public void SetTarget(GameObject zObj) {

	}

	public void SetDrift(Vector3 zDrift) {
		mDrift = zDrift;
		mbDrift = true;
	}

	/// <summary>
	/// Switches to toTarget with no object, so the camera eases back to (0, 0, -10) at full zoom.
	/// </summary>
	public void Reset() {
		mTargetPos.Set (0, 0, -10);
		mTargetZoom = 1.0f;
		mbDrift = false;
		mState = eState.toTarget;
		mTargetObj = null;
		mbShake = false;
	}

	public void SetMove(Vector3 zStart, Vector3 zEnd, float zSpeed = 1.0f) {
		mStartPos = zStart;
		// z is forced to -10 so the camera stays at its viewing depth in front of the board.
		mStartPos.z = -10;
		mTargetPos = zEnd;
		mTargetPos.z = -10;
		mSpeed = zSpeed;
		mState = eState.move;
		mRatio = 0.0f;
		mbDrift = false;
		mbShake = false;
		mTargetZoom = 0.9f;
	}

	/// <summary>
	/// Starts shaking right away around the current mTargetPos, which SetShake leaves unchanged.
	/// </summary>
	public void SetShake(float zMagnitude, float zDuration) {
		mShakeMagnitude = zMagnitude;
		mShakeDuration = zDuration;
		mShakeTimer = zDuration;
		mbShake = true;
		mState = eState.shake;
	}
}
