// Stand-in for the Unity engine: the UI components; they hold their values and raise their events, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		/// <summary>
		/// A plain field here, so setting it neither clamps it nor raises onValueChanged, as
		/// Unity's Slider does.
		/// </summary>
		public float value;
	}

	public class Toggle : Selectable
	{
		public bool isOn;
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;
		}

		private readonly List<OptionData> options = new List<OptionData>();
		public int value;

		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
	}
}
