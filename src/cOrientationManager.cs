/*
 * Tracks whether the screen is portrait or landscape, sets the main camera's orthographic size to
 * match, and passes each change on to registered anchors. Awake picks the starting mode and
 * creates the anchor list, Start records the screen size, and Update compares that stored width
 * with the current width every frame. Other code reaches the one Instance, and anchors register
 * through AddAnchor once Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class cOrientationManager : MonoBehaviour
{
    public static cOrientationManager Instance;
    private List<cAnchor> mAnchorList;
    private Vector2 mScreenSize;
    
    public bool mbPortrait = false;
    public float mSize;
    /// <summary>
    /// Swipe distance in pixels, a fifth of the screen width by integer division, so a width of
    /// 1080 gives 216.
    /// </summary>
    public int mSwipeDist = 0;
    
    private float mSizePortrait = 6f;
    private float mSizeLandscape = 4f;
    
    
	void Awake() 
    {
        Instance = this;
        
        mAnchorList = new List<cAnchor>();
        
        // A square screen counts as landscape.
        if (Screen.width < Screen.height)
        {
            mbPortrait = true;
            Camera.main.orthographicSize = mSizePortrait;
            mSize = mSizePortrait;
        }
        else
        {
            mbPortrait = false;
            Camera.main.orthographicSize = mSizeLandscape;
            mSize = mSizeLandscape;
        }
        
        mSwipeDist = Screen.width / 5;
	}
    
    void Start()
    {
        mScreenSize = new Vector2(Screen.width, Screen.height);
    }

 
	void Update() 
    {

        CheckOrientation();
	}

    private void CheckOrientation()
    {
        // Only a change in width is noticed, and a new height alone does nothing. A wider screen
        // means landscape and a narrower one means portrait, without comparing width to height.
        if (mScreenSize.x != Screen.width)
        {
            // THIS IS CHANGING THE SCREEN
            if(mScreenSize.x < Screen.width)
            {
                // Changing to landscape mode
                Camera.main.orthographicSize = mSizeLandscape;
                mbPortrait = false;
                mSize = mSizeLandscape;
                Debug.Log("Changing to landscape mode");
            }
            else
            {
                // Changing to portrait mode
                Camera.main.orthographicSize = mSizePortrait;
                mbPortrait = true;
                mSize = mSizePortrait;
                Debug.Log("Changing to portrait mode");                
            }
            
            // Reset the screen size
            mScreenSize.x = Screen.width;
            mScreenSize.y = Screen.height;
      
            // CHANGE ALL PANELS IN THE ANCHOR LIST
            foreach(cAnchor anchor in mAnchorList)
            {
                // Destroyed Unity objects compare equal to null, so they are skipped here and
                // removed below.
                if(anchor != null)
                {
                    anchor.SetOrientation(mbPortrait);
                }
            }           
            
            // Remove null entries
            for(int i = mAnchorList.Count - 1; i >= 0; i--)
            {
                if(mAnchorList[i]==null)
                {
                    mAnchorList.RemoveAt(i);
                }
            }
            
            // Set the new Swipe
            mSwipeDist = Screen.width / 5;
        }
    }
    
    public void AddAnchor(cAnchor zAnchor)
    {
        mAnchorList.Add(zAnchor);
    }
}
