// Stand-in for the Unity engine (not rebuilt): UI widgets, events, event system and scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

	/// <summary>
	/// Imitates Unity's UI widgets, events and scene loading; a requested scene is built by its
	/// registered builder when Process runs.
	/// </summary>
	public delegate void UnityAction ();

	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) { listeners.Add (call); }

		public void Invoke () {
			foreach (UnityAction a in listeners.ToArray ()) {
				a ();
			}
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
		public Color color = Color.black;
	}

	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Button : Behaviour {
		public bool interactable = true;
		[NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent ();

		public class ButtonClickedEvent : Events.UnityEvent { }
	}

	public class Toggle : Behaviour {
		public bool isOn;
	}

	public class Slider : Behaviour {
		float _value;
		[NonSerialized] public Events.UnityEvent onValueChanged = new Events.UnityEvent ();

		/// <summary>A change calls the onValueChanged handlers.</summary>
		public float value {
			get { return _value; }
			// Unlike Unity, the value is not clamped to a range, and listeners get no value
			// argument.
			set {
				if (_value != value) {
					_value = value;
					onValueChanged.Invoke ();
				}
			}
		}
	}

	public class Scrollbar : Behaviour {
		public float value;
	}

	public class ScrollRect : Behaviour {
		public float verticalNormalizedPosition;
	}

	public class InputField : Behaviour {
		public string text = "";
	}

	public class CanvasScaler : Behaviour {
		public float scaleFactor = 1f;
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem {
		public static EventSystem current = new EventSystem ();

		/// <summary>No touch reaches the UI here.</summary>
		public bool IsPointerOverGameObject (int pointerId) {
			// Always false, unlike Unity, which reports whether the pointer is over UI.
			return false;
		}
	}
}

namespace UnityEngine.SceneManagement {

	public class AsyncOperation { }

	/// <summary>The start program registers a builder a scene, in build order; a load happens at the end of the frame.</summary>
	public static class SceneManager {
		static List<string> names = new List<string> ();
		static Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		static string pending;
		public static string current;

		public static void Register (string name, Action build) {
			names.Add (name);
			builders [name] = build;
		}

		public static void LoadScene (string name) { pending = name; }
		public static void LoadScene (int index) { pending = names [index]; }

		public static AsyncOperation LoadSceneAsync (string name) {
			pending = name;
			return new AsyncOperation ();
		}

		internal static void Process () {
			if (pending == null) {
				return;
			}
			current = pending;
			pending = null;
			Engine.Clear ();
			Console.WriteLine ("scene: " + current);
			Engine.building = true;
			try {
				builders [current] ();
			} finally {
				Engine.building = false;
			}
			Engine.SyncAll ();
		}
	}
}
