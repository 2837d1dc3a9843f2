/*
 * Turns the first touch on iOS or Android, or the left mouse button elsewhere, into tap, hold and
 * release flags, positions and an accumulated drag vector, which is classified as a left or right
 * swipe on release. Nothing here clears the flags except Reset, so they stay set until it is
 * called, and ResetSwipe clears the swipe result separately. Other scripts reach it through the
 * static Instance set in Awake.
 */
using UnityEngine;

public class cTouch : MonoBehaviour {
    public static cTouch Instance;

    public bool mbTap;
    public bool mbHold;
    public bool mbRelease;
    public Vector3 mTouchPos;
    public Vector3 mHoldPos;
    public Vector2 mSwipe;

    Vector3 mLastMousePos;
    public bool mbSwipeLeft;
    public bool mbSwipeRight;

    float mSwipeDist;

    void Awake() {
        Instance = this;
    }

    void Start() {
        // The threshold is stored squared so CalculateSwipe can compare it with sqrMagnitude; a
        // 1080 pixel wide screen gives 216 pixels, stored as 46656.
        mSwipeDist = Screen.width / 5;
        mSwipeDist *= mSwipeDist;
    }

    void Update() {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            if (Input.touchCount > 0) {
                Touch lTouch = Input.GetTouch(0);
                mHoldPos = lTouch.position;
                if (lTouch.phase == TouchPhase.Began) {
                    mbTap = true;
                    mTouchPos = lTouch.position;
                    mSwipe = Vector2.zero;
                    mbSwipeLeft = false;
                    mbSwipeRight = false;
                }
                else if (lTouch.phase == TouchPhase.Ended) {
                    mbRelease = true;
                    mbHold = false;
                    CalculateSwipe();
                }
                else if (lTouch.phase == TouchPhase.Moved) {
                    mSwipe += lTouch.deltaPosition;
                }
                // Because mbTap stays set, hold is only reported on later frames, after Reset has
                // cleared the tap flag.
                if (!mbTap && !mbRelease) {
                    mbHold = true;
                }
            }
            return;
        }
        if (Input.GetMouseButtonDown(0)) {
            mbTap = true;
            mTouchPos = Input.mousePosition;
            mSwipe = Vector2.zero;
            mLastMousePos = mTouchPos;
            mbSwipeLeft = false;
            mbSwipeRight = false;
        }
        if (Input.GetMouseButton(0)) {
            mbHold = true;
            mHoldPos = Input.mousePosition;
            mSwipe += (Vector2)mHoldPos - (Vector2)mLastMousePos;
            mLastMousePos = mHoldPos;
        }
        if (Input.GetMouseButtonUp(0)) {
            mbRelease = true;
            mbHold = false;
            CalculateSwipe();
        }
    }

    public void Reset() {
        mbTap = false;
        mbHold = false;
        mbRelease = false;
    }

    public void ResetSwipe() {
        mbSwipeLeft = false;
        mbSwipeRight = false;
        mSwipe = Vector2.zero;
    }

    void CalculateSwipe() {
        // A drag counts only when it lies near horizontal, with its cosine to vertical under 0.25;
        // the vertical part is then dropped, so only horizontal distance is tested against the
        // threshold.
        if (Mathf.Abs(Vector2.Dot(mSwipe.normalized, Vector2.up)) < 0.25f) {
            mSwipe.y = 0;
            if (mSwipe.sqrMagnitude >= mSwipeDist) {
                if (mSwipe.x < 0) {
                    mbSwipeLeft = true;
                }
                else {
                    mbSwipeRight = true;
                }
            }
        }
    }

}
