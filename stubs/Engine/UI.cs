// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): texts, images,
// buttons with onClick, input fields that raise onValueChanged, scroll rects and grid layouts.
// Nothing is drawn; the host reads the texts and presses the buttons.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string value = string.Empty;
		/// <summary>Setting a different text raises onValueChanged, as typing does.</summary>
		public string text
		{
			get { return value; }
			set
			{
				string v = value ?? string.Empty;
				if (v == this.value) return;
				this.value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : Behaviour
	{
		public bool vertical = true;
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
	}
}
