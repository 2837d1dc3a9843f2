/*
 * Shows a prompt label, changing its text when Evolve is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class cFamiliarDemo : MonoBehaviour
{
    public Text mText;

	void Start ()
    {
        mText.text = "Choose Your Companion";
	}
	
	void Update ()
    {
	
	}

    public void Evolve()
    {
        mText.text = "Make Them Evolve";
    }
}
