using UnityEngine;

public class cAchivementStamp : MonoBehaviour {

    public cMessageDisplay mMessageDisplay;

    // Use this for initialization
    void Start() {
        
    }
    
    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// Plays the achievement sound at full volume.
    /// </summary>
    public void Fanfare() {
        cAudio.Instance.PlayClip(cAudio.eSound.achievement, 1f);
    }

    public void DoneStamp() {
        mMessageDisplay.DoneStamp();
    }
}
