/*
 * Shows one achievement row and lets the player claim it. Claim records the claim for mType in
 * cProgressManager and hides the claim button and reward icon. It plays the sparks, and the
 * attached audio when sound effects are on, then greys the background and saves progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class cAchievementPanel : MonoBehaviour {

    public TextMeshProUGUI mName;
    public TextMeshProUGUI mInfo;
    public TextMeshProUGUI mRewardText;
    public TextMeshProUGUI mClaimText;
    public cBar mBar;
    public GameObject mComplete;
    public Image mRewardIcon;
    public Button mClaimButton;
    public cProgressManager.eAchievementType mType;
    public ParticleSystem mSparks;
    AudioSource mAudio;
    Image mBackground;

    /// <summary>
    /// Caches the AudioSource and Image on this same GameObject; Claim and Darken rely on both
    /// being present.
    /// </summary>
    void Awake() {
        mAudio = GetComponent<AudioSource>();
        mBackground = GetComponent<Image>();
    }

    void Start() {
        cText.Instance.SetString(mClaimText, cText.Instance.Translate("uiClaim"), false);
    }

    void Update() {
    }

    public void Claim() {
        cProgressManager.Instance.ClaimAchievement(mType);
        mClaimButton.gameObject.SetActive(false);
        cStatusPanel.Instance.CheckForAchievements();
        mSparks.Play();
        if (cOptions.Instance.mbSFX) {
            mAudio.Play();
        }
        mRewardIcon.gameObject.SetActive(false);
        Darken();
        cProgressManager.Instance.SaveProgress();
    }

    public void Darken() {
        mBackground.color = Color.grey;
    }
}
