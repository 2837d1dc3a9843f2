/*
 * Character-select button that shows its selection marker and reports its index to cCharSelect. It
 * also shrinks its avatar to zero or grows it back to the scale captured in Start, easing 25% per
 * frame.
 */
using UnityEngine;

public class cCharSelectButton : MonoBehaviour {

	public int mIndex;
	public GameObject mSelectImage;
	public UnityEngine.UI.Image mElementImage;
	public cAvatar mAvatar;
	private Vector3 mFullScale;
	private bool mbHidden;

	void Start () {
		mFullScale = mAvatar.transform.localScale;
	}

	void Update () {
		if (mbHidden) {
			mAvatar.transform.localScale = Vector3.Lerp (mAvatar.transform.localScale, Vector3.zero, 0.25f);
		} else {
			mAvatar.transform.localScale = Vector3.Lerp (mAvatar.transform.localScale, mFullScale, 0.25f);
		}
	}

	public void Select() {
		mSelectImage.SetActive (true);
		cCharSelect.Instance.SelectChar (mIndex);
	}

	public void Deselect() {
		mSelectImage.SetActive (false);
	}

	public void HideAvatar(bool zbHide) {
		mbHidden = zbHide;
	}
}
