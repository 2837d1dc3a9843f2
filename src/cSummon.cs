using UnityEngine;

public class cSummon : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The int is cast to cGlyph.eType. Nothing happens when no player exists.
    /// </summary>
    public void Summon(int zType)
    {
        Debug.Log(this.name + " summoning...");

        if (cPlayer.Instance != null)
        {
            cPlayer.Instance.Summon((cGlyph.eType)zType);
        }
    }


}
