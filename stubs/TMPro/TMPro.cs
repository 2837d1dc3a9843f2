// Stand-in for TextMesh Pro (TMPro): a text component that holds its text, font and colour and draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject { }
	public class TMP_Text : MaskableGraphic
	{
		public string text = string.Empty;
		public TMP_FontAsset font;
		public void SetText(string zText) { text = zText; }
	}
	public class TextMeshProUGUI : TMP_Text { }
}
