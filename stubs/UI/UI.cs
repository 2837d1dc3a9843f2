// Stand-in for the engine's UI components (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// they hold their state (text, font, colour, sprite, value, interactable) and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public class UnityEvent<T0>
	{
		readonly List<Action<T0>> mListeners = new List<Action<T0>>();
		public void AddListener(Action<T0> zCall) { mListeners.Add(zCall); }
		public void RemoveListener(Action<T0> zCall) { mListeners.Remove(zCall); }
		public void Invoke(T0 zArg) { foreach (Action<T0> a in mListeners.ToArray()) a(zArg); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour { public Color color = Color.white; }
	public class MaskableGraphic : Graphic { }
	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}
	public class Text : MaskableGraphic
	{
		public string text = string.Empty;
		public Font font;
	}
	public class Shadow : UIBehaviour { public Color effectColor = Color.black; }
	public class Outline : Shadow { }

	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, disabledSprite;
	}
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public SpriteState spriteState;
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
	}
	public class Button : Selectable { }
	public class Slider : Selectable { public float value; }
	public class InputField : Selectable
	{
		public string text = string.Empty;
		public int characterLimit;
		public Text textComponent;
		public void ForceLabelUpdate() { if (textComponent != null) textComponent.text = text; }
	}
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string zText) { text = zText; }
		}
		public Text captionText;
		public List<OptionData> options = new List<OptionData>();
		int mValue;
		/// <summary>The chosen option; the caption shows its text.</summary>
		public int value
		{
			get { return mValue; }
			set { mValue = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (captionText != null && mValue < options.Count) captionText.text = options[mValue].text; }
		}
		public void AddOptions(List<OptionData> zOptions) { options.AddRange(zOptions); }
	}
	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition, horizontalNormalizedPosition;
	}
}
