// Stand-in for HyphenationJpn (a third-party line-break script for Japanese and Chinese text on a UI
// Text): it sets its Text's content; the line breaks of a real layout are left to the text as given.
using UnityEngine;
using UnityEngine.UI;

public class HyphenationJpn : MonoBehaviour
{
	public void GetText(string zText)
	{
		GetComponent<Text>().text = zText;
	}
}
