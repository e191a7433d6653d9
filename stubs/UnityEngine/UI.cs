// Stand-in for the Unity engine: the UI graphics and toggle, UnityEvent, and the two namespaces
// that the scripts only name in a `using`.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public sealed class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public sealed class RawImage : Graphic {
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public sealed class Text : Graphic {
		public string text = "";
		public int fontSize = 14;
	}

	public sealed class Toggle : Behaviour {
		public sealed class ToggleEvent : UnityEvent<bool> {}
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;

		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		/// <summary>
		/// Only listeners added in code are called here; Unity's Invoke also calls persistent
		/// listeners set in the inspector.
		/// </summary>
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}

	public abstract class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.Assertions {
	static class Unused {}
}

namespace UnityEngine.EventSystems {
	static class Unused {}
}
