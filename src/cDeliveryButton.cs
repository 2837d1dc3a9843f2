using UnityEngine;
using UnityEngine.UI;

public class cDeliveryButton : MonoBehaviour {
    public cItem.eType mItem;
    public Image mIcon = null;

    // Start is called before the first frame update
    void Start() {
        // Assumes mItem[] is indexed by cItem.eType order.
        mIcon.sprite = cItemManager.Instance.mItem[(int)mItem].mIcon;
    }

    // Update is called once per frame
    void Update() {

    }

    public void Tap() {
        cInventory.Instance.SelectItemForDelivery(mItem);
    }

    public void SetItem(cItem zItem) {
        mItem = zItem.mType;
        mIcon.sprite = zItem.mIcon;
    }
}
