/*
 * Maps each named attachment point to a slot in mLocation by enum order.
 */
using UnityEngine;

public class cFrame : MonoBehaviour
{
    public GameObject[] mLocation;

    public enum eLocation
    {
        weapon,
        eye,
        mouth,
        body,
        head,
        knee,
        tail,
        ground,
    }

    public GameObject GetLocation( eLocation zLocation )
    {
        int tIndex = (int)zLocation;
        // A short array falls back to the root object; tail, index 6, needs seven entries.
        if( mLocation.Length > tIndex )
        {
            return mLocation[tIndex];
        }
        return transform.root.gameObject;
    }
}
