/*
 * Floating world-anchored label that shows a damage or status value over a UI canvas. Init sets
 * its world position, text, colours and starting velocity, and Start then takes the shared canvas
 * and places the label. Each frame counts down a timer in two phases. First the label shrinks from
 * four times size and shifts from white to its target colour while FixedUpdate damps its rise.
 * When the timer runs out it unregisters from cMessageManager and gets one second to rise and fade
 * before it destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cDamageText : MonoBehaviour {
    public TextMeshProUGUI mText = null;
    public Image mIcon = null;

    private Vector3 mPos = new Vector3();
    private RectTransform mTransform = null;
    private RectTransform mCanvasTransform = null;
    private float mTimer = 0.0f;
    private float mVel = 0.0f;
    private Vector2 mViewportPos = new Vector2();
    private Vector2 mScreenPos = new Vector2();
    private Color mStartColour;
    private Color mTargetColour;
    private Color mFadeColour;
    private bool mbFade = false;

    // Start is called before the first frame update
    void Start() {
        mTimer = cConstants.DamageTimer;
        mTransform = GetComponent<RectTransform>();
        mCanvasTransform = cMessageManager.Instance.mCanvasTransform;
        mScreenPos = Vector2.zero;
        UpdateUIPos();
    }

    // Update is called once per frame
    void Update() {
        mTimer -= Time.deltaTime;

        if (mbFade) {
            // Colour holds until the last half second, then blends toward the fade colour; at
            // 0.25s left the lerp factor is 0.5.
            float fLerp = Mathf.Clamp(mTimer, 0f, 0.5f) * 2.0f;
            mText.color = Color.Lerp(mFadeColour, mTargetColour, fLerp);
            // Once damping has stopped, velocity grows each frame, so the fading label speeds up
            // as it rises.
            mVel += Time.deltaTime;
            if (mIcon.gameObject.activeSelf) {
                mIcon.color = Color.Lerp(Color.clear, Color.white, fLerp);
            }
            if (mTimer <= 0) {
                Destroy(gameObject);
            }
        } else if (mTimer <= 0) {
            cMessageManager.Instance.RemoveDamage(this);
            mbFade = true;
            mTimer = 1.0f;
        } else {
            // The pop covers only the first quarter of DamageTimer: at the full timer the factor
            // is 1 (white, scale 4), and by 75% remaining it reaches 0 (target colour, scale 1).
            float fLerp = Mathf.Clamp01((mTimer - cConstants.DamageTimer * 0.75f) / (cConstants.DamageTimer / 4f));
            mText.color = Color.Lerp(mTargetColour, mStartColour, fLerp);
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 4f, fLerp);
        }

        mPos.y += mVel * Time.deltaTime;
        UpdateUIPos();
    }

    private void FixedUpdate() {
        if (!mbFade) {
            // Cuts speed to 65% each physics step, so the initial upward speed dies off quickly.
            mVel *= 0.65f;
        }
    }

    public void Init(Vector3 zPos, string zText, Color zColor, float zVel = 40.0f) {
        Debug.Log("Initialising damage text " + zText);
        mPos = zPos;
        cText.Instance.SetString(mText, zText, false);
        mVel = zVel;
        mTargetColour = zColor;
        mStartColour = Color.white;
        mText.color = mStartColour;
        // The fade colour is the target at quarter brightness with zero alpha, so the text darkens
        // as it disappears.
        zColor.r /= 4f;
        zColor.g /= 4f;
        zColor.b /= 4f;
        mFadeColour = zColor;
        mFadeColour.a = 0;
        mIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Icon variant: the text takes the manager's status colour, fades in that hue without
    /// darkening, and keeps the icon's active state unchanged.
    /// </summary>
    public void Init(Vector3 zPos, string zText, Sprite zIcon, float zVel) {
        mPos = zPos;
        cText.Instance.SetString(mText, zText, false);
        mVel = zVel;
        mTargetColour = cMessageManager.Instance.mStatusColour;
        mStartColour = Color.white;
        mText.color = mStartColour;
        mFadeColour = mTargetColour;
        mFadeColour.a = 0;
        mIcon.sprite = zIcon;
    }

    private void UpdateUIPos() {
        mViewportPos = Camera.main.WorldToViewportPoint(mPos);
        // Maps viewport 0..1 to an offset from the canvas centre, e.g. viewport x 0.75 on an
        // 800-wide canvas gives 200.
        mScreenPos.Set(mViewportPos.x * mCanvasTransform.sizeDelta.x - mCanvasTransform.sizeDelta.x * 0.5f,
            mViewportPos.y * mCanvasTransform.sizeDelta.y - mCanvasTransform.sizeDelta.y * 0.5f);
        mTransform.anchoredPosition = mScreenPos;
    }
}
