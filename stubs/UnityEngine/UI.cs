// Stand-in for the Unity engine: UI (Canvas, CanvasGroup, RectTransform, Text, Image, Button,
// Toggle, layout groups), UnityEvent/UnityAction and the pointer-down event interface.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool blocksRaycasts = true;
		public bool interactable = true;
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		// The rect takes the sprite's size in pixels.
		public void SetNativeSize()
		{
			RectTransform rt = transform as RectTransform;
			if (sprite != null && rt != null)
			{
				rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on = true;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on != value)
				{
					on = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	// No layout is computed here.
	public class LayoutGroup : Behaviour
	{
		/// <summary>
		/// Unity gathers the children's horizontal sizes in this call; here the body is empty, so
		/// every child keeps the size it was given.
		/// </summary>
		public void CalculateLayoutInputHorizontal()
		{
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			calls.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction a in calls.ToArray())
			{
				a();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			calls.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in calls.ToArray())
			{
				a(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public class PointerEventData
	{
	}
}
