using UnityEngine;

public class cTrumpets : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayTrumpet(int zIndex)
    {
        // Requires cResultsScreen.Instance to exist when called.
        cResultsScreen.Instance.TrumpetSpark(zIndex);
    }


}
