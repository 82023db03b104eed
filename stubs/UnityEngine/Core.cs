// Stand-in for the Unity engine (not rebuilt): objects, components, hierarchy, lifecycle messages, coroutines and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage (AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public class Object {
		string _name = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static implicit operator bool (Object o) {
			return !ReferenceEquals (o, null) && !o.destroyed;
		}

		public static bool operator == (Object a, Object b) {
			bool la = a, lb = b;
			if (!la || !lb) {
				return la == lb;
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static T Instantiate<T> (T original) where T : Object {
			return Engine.Clone (original, null);
		}

		public static T Instantiate<T> (T original, Transform parent) where T : Object {
			return Engine.Clone (original, parent);
		}

		public static void Destroy (Object o) {
			if (o) {
				Engine.destroyQueue.Add (o);
			}
		}

		public static void DestroyImmediate (Object o) {
			Engine.DestroyNow (o);
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool active = true, wasActive;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject (string name, params Type[] types) {
			this.name = name;
			transform = (Transform)Engine.Add (this, Array.IndexOf (types, typeof (RectTransform)) >= 0 ? typeof (RectTransform) : typeof (Transform));
			Engine.objects.Add (this);
			Engine.Sync (this);
			foreach (Type t in types) {
				if (!typeof (Transform).IsAssignableFrom (t)) {
					AddComponent (t);
				}
			}
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (destroyed || active == value) {
				return;
			}
			active = value;
			Engine.Sync (this);
		}

		public bool CompareTag (string t) {
			return tag == t;
		}

		public T GetComponent<T> () where T : Component {
			foreach (Component c in components) {
				if (c is T found) {
					return found;
				}
			}
			return null;
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type t) {
			Component c = Engine.Add (this, t);
			if (!Engine.building && c is MonoBehaviour b && activeInHierarchy) {
				Engine.Wake (b);
			}
			return c;
		}

		public void SendMessage (string method, object value = null) {
			bool found = false;
			foreach (Component c in components.ToArray ()) {
				MethodInfo m = c is MonoBehaviour ? Engine.Method (c.GetType (), method, value == null ? 0 : 1) ?? Engine.Method (c.GetType (), method, value == null ? 1 : 0) : null;
				if (m == null) {
					continue;
				}
				found = true;
				ParameterInfo[] ps = m.GetParameters ();
				// Engine.Convert parses a string argument into the parameter's type (number, bool
				// or enum), while Unity's SendMessage passes the value as given.
				Engine.Invoke ((MonoBehaviour)c, m, ps.Length == 0 ? new object[0] : new[] { Engine.Convert (value, ps [0]) });
			}
			if (!found) {
				Debug.Log ("SendMessage " + method + " has no receiver!");
			}
		}

		public static GameObject Find (string name) {
			string[] parts = name.Split (new[] { '/' }, 2);
			foreach (GameObject g in Engine.objects) {
				if (g.name == parts [0] && g.activeInHierarchy) {
					if (parts.Length == 1) {
						return g;
					}
					Transform t = g.transform.Find (parts [1]);
					if (t && t.gameObject.activeInHierarchy) {
						return t.gameObject;
					}
				}
			}
			return null;
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T> () where T : Component {
			return go.GetComponent<T> ();
		}

		public bool CompareTag (string t) {
			return go.tag == t;
		}

		internal virtual void CopyFrom (Component source) { }
	}

	public class Behaviour : Component {
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				if (this is MonoBehaviour b && b.awake && go.activeInHierarchy) {
					Engine.Call (b, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && !destroyed && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awake, started;

		public Coroutine StartCoroutine (IEnumerator routine) {
			return Engine.StartRoutine (this, routine);
		}

		public void StopCoroutine (Coroutine routine) {
			Engine.StopRoutine (routine);
		}

		public static void print (object message) {
			Debug.Log (message);
		}
	}

	public class Coroutine {
		internal object routine;
	}

	public class Transform : Component {
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		Vector3 _euler;

		public Vector3 position {
			// Adds only the parent's position, ignoring parent rotation and scale; Unity applies
			// the parent's full transform, both here and in the setter.
			get { return _parent ? _parent.position + localPosition : localPosition; }
			set { localPosition = _parent ? value - _parent.position : value; }
		}

		public Vector3 localEulerAngles {
			get { return Norm (_euler); }
			set { _euler = value; }
		}

		public Vector3 eulerAngles {
			// Adds the Euler angles of parent and child and wraps each to 0–360; Unity composes
			// rotations as quaternions, which agrees with this only for turns about a single
			// shared axis.
			get { return Norm (_parent ? _parent.eulerAngles + _euler : _euler); }
			set { _euler = _parent ? value - _parent.eulerAngles : value; }
		}

		static Vector3 Norm (Vector3 v) {
			return new Vector3 ((v.x % 360 + 360) % 360, (v.y % 360 + 360) % 360, (v.z % 360 + 360) % 360);
		}

		public Transform parent {
			get { return _parent; }
			set { SetParent (value); }
		}

		public void SetParent (Transform p) {
			SetParent (p, true);
		}

		public void SetParent (Transform p, bool worldPositionStays) {
			Vector3 world = position, angles = eulerAngles;
			if (_parent) {
				_parent.children.Remove (this);
			}
			_parent = p;
			if (p) {
				p.children.Add (this);
			}
			if (worldPositionStays) {
				position = world;
				eulerAngles = angles;
			}
			Engine.Sync (go);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int i) {
			return children [i];
		}

		public Transform Find (string path) {
			Transform t = this;
			foreach (string part in path.Split ('/')) {
				t = t.children.Find (c => c.name == part);
				if (t == null) {
					return null;
				}
			}
			return t;
		}

		public void SetAsLastSibling () {
			if (_parent) {
				_parent.children.Remove (this);
				_parent.children.Add (this);
			}
		}

		public void LookAt (Transform target) {
			Vector3 d = target.position - position;
			// Turns the object about z so that its x axis points at the target; Unity's LookAt
			// turns the forward (z) axis toward the target.
			eulerAngles = new Vector3 (0, 0, MathF.Atan2 (d.y, d.x) * 180f / MathF.PI);
		}
	}

	public class RectTransform : Transform {
		/// <summary>
		/// Plain fields here, so setting them moves nothing; in Unity these properties move and
		/// resize the rectangle.
		/// </summary>
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}

	/// <summary>What Unity's player does: the objects, the frame loop, messages and coroutines. Used by the start program.</summary>
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Object> destroyQueue = new List<Object> ();
		static List<Routine> routines = new List<Routine> ();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		public static bool building;
		public static bool quit;
		public static int frameCount;
		public static List<string> labels = new List<string> ();
		public static List<string> errors = new List<string> ();

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator e;
			public int frame;
			public float until;
			public WWW www;
		}

		public static IEnumerable<GameObject> Objects { get { return objects.ToArray (); } }

		/// <summary>
		/// Unlike Unity's player loop, this frame sends no FixedUpdate or LateUpdate and calls no
		/// physics step.
		/// </summary>
		public static void Frame () {
			frameCount++;
			Time.deltaTime = Time.step * Time.timeScale;
			Time.time += Time.deltaTime;
			for (int i = 0; i < behaviours.Count; i++) {
				MonoBehaviour b = behaviours [i];
				if (!b.started && b.awake && b.isActiveAndEnabled) {
					b.started = true;
					Call (b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray ()) {
				if (b.started && b.isActiveAndEnabled) {
					Call (b, "Update");
				}
			}
			foreach (Routine r in routines.ToArray ()) {
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) {
					routines.Remove (r);
				} else if (frameCount >= r.frame && Time.time >= r.until) {
					if (r.www != null) {
						r.www.Wait ();
					}
					if (!Step (r)) {
						routines.Remove (r);
					}
				}
			}
			labels.Clear ();
			foreach (MonoBehaviour b in behaviours.ToArray ()) {
				if (b.started && b.isActiveAndEnabled) {
					// OnGUI runs once a frame here; Unity calls it once for each GUI event, at
					// least for layout and repaint, so often several times a frame.
					Call (b, "OnGUI");
				}
			}
			Input.EndFrame ();
			foreach (Object o in destroyQueue.ToArray ()) {
				DestroyNow (o);
			}
			destroyQueue.Clear ();
			SceneManagement.SceneManager.Process ();
		}

		/// <summary>A contact reported by the start program: trigger messages if either collider is a trigger, else collision messages;
		/// none when an object's colliders are all disabled.</summary>
		public static void Contact (GameObject a, GameObject b, string phase) {
			Collider2D ca = Enabled (a), cb = Enabled (b);
			if ((!ca && a.GetComponent<Collider2D> ()) || (!cb && b.GetComponent<Collider2D> ())) {
				return;
			}
			if ((ca && ca.isTrigger) || (cb && cb.isTrigger)) {
				Send (a, "OnTrigger" + phase + "2D", cb);
				Send (b, "OnTrigger" + phase + "2D", ca);
			} else {
				Send (a, "OnCollision" + phase + "2D", new Collision2D (b));
				Send (b, "OnCollision" + phase + "2D", new Collision2D (a));
			}
		}

		/// <summary>The first enabled collider of an object (contacts and raycasts).</summary>
		internal static Collider2D Enabled (GameObject g) {
			foreach (Component c in g.components) {
				if (c is Collider2D collider && collider.enabled) {
					return collider;
				}
			}
			return null;
		}

		static void Send (GameObject g, string method, object arg) {
			if (!g.activeInHierarchy) {
				return;
			}
			foreach (Component c in g.components.ToArray ()) {
				if (c is MonoBehaviour b) {
					Call (b, method, arg);
				}
			}
		}

		internal static Coroutine StartRoutine (MonoBehaviour owner, IEnumerator e) {
			// A routine starts even when its owner is inactive: it runs up to its first yield and
			// is dropped at the next frame. Unity refuses to start a coroutine on an inactive
			// object and logs an error.
			Routine r = new Routine { owner = owner, e = e };
			if (Step (r)) {
				routines.Add (r);
			}
			return new Coroutine { routine = r };
		}

		internal static void StopRoutine (Coroutine c) {
			((Routine)c.routine).owner = null;
		}

		static bool Step (Routine r) {
			try {
				if (!r.e.MoveNext ()) {
					return false;
				}
			} catch (Exception ex) {
				Error (ex);
				return false;
			}
			r.frame = frameCount + 1;
			r.www = r.e.Current as WWW;
			r.until = r.e.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			return true;
		}

		internal static Component Add (GameObject go, Type t) {
			Component c = (Component)Activator.CreateInstance (t, true);
			c.go = go;
			go.components.Add (c);
			if (c is MonoBehaviour b) {
				behaviours.Add (b);
				for (Type type = t; type != typeof (MonoBehaviour); type = type.BaseType) {
					foreach (FieldInfo f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (Serialized (f) && f.GetValue (c) == null) {
							if (f.FieldType == typeof (string)) {
								f.SetValue (c, "");
							} else if (f.FieldType.IsArray) {
								f.SetValue (c, Array.CreateInstance (f.FieldType.GetElementType (), 0));
							} else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition () == typeof (List<>)) {
								f.SetValue (c, Activator.CreateInstance (f.FieldType));
							}
						}
					}
				}
			}
			return c;
		}

		static bool Serialized (FieldInfo f) {
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined (typeof (SerializeField)));
		}

		internal static void Wake (MonoBehaviour b) {
			if (!b.awake) {
				b.awake = true;
				Call (b, "Awake");
			}
			if (b.enabled && !b.destroyed) {
				Call (b, "OnEnable");
			}
		}

		/// <summary>Sends Awake/OnEnable or OnDisable where an object's activity in the hierarchy changed.</summary>
		internal static void Sync (GameObject go) {
			if (building || go.destroyed) {
				return;
			}
			bool now = go.activeInHierarchy;
			if (now != go.wasActive) {
				go.wasActive = now;
				foreach (Component c in go.components.ToArray ()) {
					if (c is MonoBehaviour b && !b.destroyed) {
						if (now) {
							Wake (b);
						} else if (b.awake && b.enabled) {
							Call (b, "OnDisable");
						}
					}
				}
			}
			foreach (Transform t in go.transform.children.ToArray ()) {
				Sync (t.gameObject);
			}
		}

		public static void SyncAll () {
			foreach (GameObject g in objects.ToArray ()) {
				if (g.transform.parent == null) {
					Sync (g);
				}
			}
		}

		internal static T Clone<T> (T original, Transform parent) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			bool wasBuilding = building;
			building = true;
			GameObject copy = CopyTree (source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component c) {
					CopyFields (c, (Component)pair.Value, map);
				}
			}
			building = wasBuilding;
			if (parent) {
				copy.transform.SetParent (parent, false);
			} else {
				Sync (copy);
			}
			return (T)map [original];
		}

		static GameObject CopyTree (GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject (source.name, source.transform is RectTransform ? new[] { typeof (RectTransform) } : new Type[0]);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			map [source] = copy;
			map [source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					map [c] = Add (copy, c.GetType ());
				}
			}
			foreach (Transform child in source.transform.children) {
				Transform t = CopyTree (child.gameObject, map).transform;
				t._parent = copy.transform;
				copy.transform.children.Add (t);
			}
			return copy;
		}

		static void CopyFields (Component source, Component copy, Dictionary<Object, Object> map) {
			for (Type type = source.GetType (); type != typeof (Component); type = type.BaseType) {
				bool engine = type.Assembly == typeof (Object).Assembly;
				foreach (FieldInfo f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsNotSerialized && !f.IsInitOnly && (engine || Serialized (f))) {
						f.SetValue (copy, Map (f.GetValue (source), map));
					}
				}
			}
			copy.CopyFrom (source);
		}

		static object Map (object v, Dictionary<Object, Object> map) {
			if (v is Object o) {
				return map.TryGetValue (o, out Object m) ? m : o;
			}
			if (v is Array a && a.Rank == 1) {
				Array n = Array.CreateInstance (a.GetType ().GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++) {
					n.SetValue (Map (a.GetValue (i), map), i);
				}
				return n;
			}
			if (v is IList l && v.GetType ().IsGenericType) {
				IList n = (IList)Activator.CreateInstance (v.GetType ());
				foreach (object x in l) {
					n.Add (Map (x, map));
				}
				return n;
			}
			return v;
		}

		internal static void DestroyNow (Object o) {
			if (!o) {
				return;
			}
			if (o is GameObject g) {
				foreach (Transform child in g.transform.children.ToArray ()) {
					DestroyNow (child.gameObject);
				}
				foreach (Component c in g.components.ToArray ()) {
					DestroyNow (c);
				}
				if (g.transform._parent) {
					g.transform._parent.children.Remove (g.transform);
				}
				g.transform.destroyed = true;
				g.destroyed = true;
				objects.Remove (g);
			} else if (o is Component c && !(c is Transform)) {
				if (c is MonoBehaviour b) {
					if (b.awake && b.isActiveAndEnabled) {
						Call (b, "OnDisable");
					}
					if (b.awake) {
						Call (b, "OnDestroy");
					}
					behaviours.Remove (b);
				}
				c.destroyed = true;
				c.go.components.Remove (c);
			}
		}

		public static void Clear () {
			foreach (GameObject g in objects.ToArray ()) {
				if (g.transform.parent == null) {
					DestroyNow (g);
				}
			}
			routines.Clear ();
			destroyQueue.Clear ();
		}

		internal static MethodInfo Method (Type type, string name, int count) {
			string key = type.FullName + "." + name + "/" + count;
			if (!methods.TryGetValue (key, out MethodInfo m)) {
				for (Type t = type; m == null && t != typeof (MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo mi in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (mi.Name == name && mi.GetParameters ().Length == count) {
							m = mi;
						}
					}
				}
				methods [key] = m;
			}
			return m;
		}

		internal static void Call (MonoBehaviour b, string name, params object[] args) {
			MethodInfo m = Method (b.GetType (), name, args.Length);
			if (m != null) {
				Invoke (b, m, args);
			}
		}

		internal static void Invoke (MonoBehaviour b, MethodInfo m, object[] args) {
			try {
				object r = m.Invoke (b, args);
				if (r is IEnumerator e) {
					b.StartCoroutine (e);
				}
			} catch (TargetInvocationException e) {
				Error (e.InnerException);
			}
		}

		internal static object Convert (object value, ParameterInfo p) {
			Type t = p.ParameterType;
			if (value == null) {
				return p.HasDefaultValue ? p.DefaultValue : (t.IsValueType ? Activator.CreateInstance (t) : null);
			}
			if (value is string s && t != typeof (string)) {
				return t.IsEnum ? Enum.Parse (t, s, true) : System.Convert.ChangeType (s, t, CultureInfo.InvariantCulture);
			}
			return value;
		}

		public static void Error (Exception e) {
			Console.WriteLine ("Exception: " + e);
			errors.Add (e.ToString ());
		}
	}
}
