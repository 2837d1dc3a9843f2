/*
 * Fades the screen to black before loading a scene and back from black after one loads, blocking
 * input for the duration. LoadLevel starts the outgoing fade and Update counts a half-second timer
 * down, then calls SceneManager.LoadScene; OnLevelWasLoaded starts the incoming fade, which
 * unblocks input when done unless a dialogue is showing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cTransitionManager : MonoBehaviour {
	public static cTransitionManager Instance;
	//-------------
	public GameObject mBookCoverObj;
	private Image mFadeImage;
	private string mTargetScene;
	private float mTimer;
	public bool mbActive;
	public bool mbIn;
	private RectTransform mCanvasTransform;
	private string mPrevScreen;
	//-------------

	void Awake(){
		Instance = this;
		mTargetScene = string.Empty;
	}
	// Use this for initialization
	void Start () {
	
	}
	/// <summary>
	/// The Lerp factor is twice the remaining time: on the way out, at 0.5 s left the image is
	/// clear, at 0.25 s half black, at 0 fully black.
	/// </summary>
	void Update () {
		if(mbActive && mFadeImage != null){
			mTimer -= Time.deltaTime;
			if(mbIn){
				mFadeImage.color = Color.Lerp(Color.clear, Color.black, Mathf.Clamp01(mTimer) * 2);
				if(mTimer <= 0){
					mbActive = false;
					if(!cMessageDisplay.Instance.mbDialogue){
						cMessageManager.Instance.BlockInput(false);
					}
				}
			}else{
				mFadeImage.color = Color.Lerp(Color.black, Color.clear, Mathf.Clamp01(mTimer) * 2);
				if(mTimer <= 0){
					mbActive = false;
					SceneManager.LoadScene(mTargetScene);
				}
			}
		}
	}
	//-------------------------
	void OnLevelWasLoaded(int zLevel){
		mbActive = true;
		mbIn = true;
		mTimer = 0.5f;
		cMessageManager.Instance.BlockInput(true);

		CreateFadeObject();
	}
	//-------------------------
	public void LoadLevel(string zTargetScene){
		Debug.Log("Transitioning to level " + zTargetScene);
		// The previous target is kept for LoadPrevious only once an earlier target exists.
		if(mTargetScene.Length > 0){
			mPrevScreen = string.Copy(mTargetScene);
		}
		mTargetScene = zTargetScene;
		mbActive = true;
		mbIn = false;
		mTimer = 0.5f;
		cMessageManager.Instance.BlockInput(true);

		CreateFadeObject();

		Color lColour = mFadeImage.color;
		// Starts transparent so the outgoing fade does not show black on its first frame.
		lColour.a = 0;
		mFadeImage.color = lColour;
	}
	//-------------------------
	private void CreateFadeObject(){
		GameObject lCanvasObj = GameObject.FindGameObjectWithTag("Canvas");
		if(lCanvasObj != null){
			GameObject lFadeObj = GameObject.Instantiate(mBookCoverObj) as GameObject;
			mCanvasTransform = lCanvasObj.GetComponent<RectTransform>();
			lFadeObj.transform.SetParent(mCanvasTransform, false);
			mFadeImage = lFadeObj.GetComponent<Image>();
		}
	}
	//-------------------------
	public void LoadPrevious(){
		LoadLevel(mPrevScreen);
	}
}
