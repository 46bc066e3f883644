// Plain stand-in for Unity UI (UnityEngine.UI) and UnityEvent: graphics hold their colour, sprite and text and draw
// nothing; a Button keeps interactable and its onClick; a ScrollRect keeps content and velocity and raises
// onValueChanged when its content moves, as Unity's does in LateUpdate. A wired (persistent) listener names a
// target and a method and follows the copy when its object is instantiated, as a scene's wiring does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		/// <summary>The scene's wiring: calls target.methodName when raised.</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		protected void InvokePersistent()
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
				if (call.target) Engine.Call((Component)call.target, call.methodName);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void Invoke() { InvokePersistent(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg) { InvokePersistent(); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		Material materialField;
		public Material material
		{
			get { if (materialField == null) materialField = new Material((Shader)null); return materialField; }
			set { materialField = value; }
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public bool IsInteractable() { return interactable && isActiveAndEnabled; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : MonoBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		[NonSerialized] Vector2 lastPosition;
		[NonSerialized] bool seen;

		void LateUpdate()
		{
			if (content == null) return;
			if (seen && content.anchoredPosition != lastPosition) onValueChanged.Invoke(content.anchoredPosition);
			lastPosition = content.anchoredPosition;
			seen = true;
		}
	}
}
