using UnityEngine;

public class cTumble : MonoBehaviour {

    public Vector3 mTumble;

    void Start() {
        
    }
    
    // Update is called once per frame
    void Update() {
        // Scaled by frame time, so each component is degrees per second.
        transform.Rotate(mTumble * Time.deltaTime);
    }
}
