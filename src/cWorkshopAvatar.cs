using UnityEngine;

public class cWorkshopAvatar : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateAvatar()
    {
        // Requires the cWorkshop singleton to exist when called.
        cWorkshop.Instance.UpdateAvatar();
    }
}
