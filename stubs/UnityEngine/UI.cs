// Part of the stand-in for the Unity engine: the UnityEngine.UI components as data holders (no drawing, no layout).
using System;

namespace UnityEngine.UI
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		// Width of one character in the layout, as the stand-in measures text.
		const float CharWidth = 10f;

		public string text = "";
		public float preferredWidth { get { return (text ?? "").Length * CharWidth; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		public Graphic targetGraphic;

		// The target graphic as an Image; by default the Image beside it, as the editor sets it.
		public Image image { get { return (targetGraphic != null ? targetGraphic : GetComponent<Graphic>()) as Image; } set { targetGraphic = value; } }
	}

	public class Button : Selectable { }
}
