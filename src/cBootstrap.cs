/*
 * Survives scene loads, caps the frame rate and sets the cursor. It then loads one monster per
 * frame until the manual returns an empty name, and then opens the Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cBootstrap : MonoBehaviour
{
    public Texture2D mCursorTexture;

    public Text mLoadingText;
    public cBar mLoadingBar;
    int mProgress;

	// Use this for initialization
	void Start ()
    {
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
        if (mCursorTexture != null)
        {
            Cursor.SetCursor(mCursorTexture, new Vector3(64, 16), CursorMode.Auto);
        }

        mProgress = 0;
        mLoadingBar.Init(1.0f, 0.0f);
	}
	
	// Update is called once per frame
	void Update ()
    {
        string monsterName = cMonsterManual.Instance.LoadNextMonster();
        if (monsterName == string.Empty)
        {
            SceneManager.LoadScene("Title");
            // Disabling stops Update, so Title is loaded only once.
            enabled = false;
        }
        else
        {
            mProgress++;
        }
    }
}
