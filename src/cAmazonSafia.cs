using UnityEngine;

public class cAmazonSafia : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Forwards an event to the inventory, typically called from an animation event.
    /// </summary>
    public void ItemArrives()
    {
        cInventory.Instance.ItemArrives();
    }
}
