// Stand-in for the Unity engine (not rebuilt): vectors, colours, time, input, settings, PlayerPrefs and the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public static Vector2 one { get { return new Vector2 (1, 1); } }
		public float magnitude { get { return MathF.Sqrt (x * x + y * y); } }
		/// <summary>
		/// Only an exactly zero length yields zero here; Unity also returns zero for vectors
		/// shorter than about 1e-5.
		/// </summary>
		public Vector2 normalized { get { float m = magnitude; return m > 0 ? this / m : zero; } }

		public static float Distance (Vector2 a, Vector2 b) {
			return (a - b).magnitude;
		}

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator * (float d, Vector2 a) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }
		/// <summary>
		/// Compares components exactly, unlike Unity, where == is true for vectors whose difference
		/// is tiny.
		/// </summary>
		public static bool operator == (Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }

		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		/// <summary>
		/// Exact here too, where Unity's Vector3 == also allows a tiny difference.
		/// </summary>
		public static bool operator == (Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1f) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1, 1, 1); } }
		public static Color black { get { return new Color (0, 0, 0); } }
		public static Color red { get { return new Color (1, 0, 0); } }
		public static Color green { get { return new Color (0, 1, 0); } }
		public static Color blue { get { return new Color (0, 0, 1); } }
		public static Color yellow { get { return new Color (1, 0.92f, 0.016f); } }
		public static Color cyan { get { return new Color (0, 1, 1); } }
		public static Color magenta { get { return new Color (1, 0, 1); } }

		public static Color operator * (Color c, float d) { return new Color (c.r * d, c.g * d, c.b * d, c.a * d); }
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public static float Abs (float f) { return Math.Abs (f); }
		public static int RoundToInt (float f) { return (int)Math.Round (f); }
	}

	public static class Random {
		static System.Random rng = new System.Random ();

		public static int Range (int min, int max) { return max <= min ? min : rng.Next (min, max); }
		/// <summary>
		/// Never returns max, since NextDouble stays below 1; Unity's float Range can return max.
		/// </summary>
		public static float Range (float min, float max) { return min + (float)rng.NextDouble () * (max - min); }
	}

	/// <summary>Game time: a fixed step a frame, scaled by timeScale.</summary>
	public static class Time {
		/// <summary>
		/// Each Engine.Frame adds this fixed step, times timeScale, to time and sets deltaTime to
		/// it, whatever real time passed; in Unity deltaTime measures the real frame.
		/// </summary>
		public const float step = 0.02f;
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1f;
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed, settable sizes; Unity reports the real screen or window size through read-only
		/// properties.
		/// </summary>
		public static int width = 800;
		public static int height = 480;
	}

	public static class QualitySettings {
		public static int vSyncCount;
		static int level;

		public static void SetQualityLevel (int index, bool applyExpensiveChanges = false) { level = index; }
		public static int GetQualityLevel () { return level; }
	}

	public static class Application {
		public static int targetFrameRate;

		public static string temporaryCachePath {
			get { return Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "TiledBall")).FullName; }
		}

		public static void OpenURL (string url) {
			// Only prints the address, where Unity opens it in the browser.
			Console.WriteLine ("open url: " + url);
		}

		/// <summary>
		/// Sends OnApplicationQuit to every behaviour and sets Engine.quit, which ends the start
		/// program's read loop; unlike Unity's player, the process is not stopped here.
		/// </summary>
		public static void Quit () {
			foreach (MonoBehaviour b in Engine.behaviours.ToArray ()) {
				Engine.Call (b, "OnApplicationQuit");
			}
			Engine.quit = true;
		}
	}

	/// <summary>Kept in the file PlayerPrefs.txt of the working folder, written at each change.</summary>
	public static class PlayerPrefs {
		const string FILE = "PlayerPrefs.txt";
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, string> ();
					if (File.Exists (FILE)) {
						foreach (string line in File.ReadAllLines (FILE)) {
							string[] kv = line.Split ('\t');
							prefs [kv [0]] = kv [1];
						}
					}
				}
				return prefs;
			}
		}

		static void Set (string key, string value) {
			Prefs [key] = value;
			List<string> lines = new List<string> ();
			foreach (KeyValuePair<string, string> kv in prefs) {
				lines.Add (kv.Key + "\t" + kv.Value);
			}
			File.WriteAllLines (FILE, lines);
		}

		public static bool HasKey (string key) { return Prefs.ContainsKey (key); }
		public static int GetInt (string key, int defaultValue = 0) { return Prefs.TryGetValue (key, out string v) && int.TryParse (v, out int i) ? i : defaultValue; }
		public static float GetFloat (string key, float defaultValue = 0) { return Prefs.TryGetValue (key, out string v) && float.TryParse (v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
		public static string GetString (string key, string defaultValue = "") { return Prefs.TryGetValue (key, out string v) ? v : defaultValue; }
		public static void SetInt (string key, int value) { Set (key, value.ToString (CultureInfo.InvariantCulture)); }
		public static void SetFloat (string key, float value) { Set (key, value.ToString ("R", CultureInfo.InvariantCulture)); }
		public static void SetString (string key, string value) { Set (key, value); }

		public static void DeleteAll () {
			prefs = new Dictionary<string, string> ();
			File.Delete (FILE);
		}
	}

	public class TextAsset : Object {
		public string text;

		public TextAsset (string text) {
			this.text = text;
		}
	}

	public struct Touch {
		public int fingerId;
	}

	/// <summary>Set by the start program: the mouse and buttons of this frame.</summary>
	public static class Input {
		public static Vector3 mousePosition;
		static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static HashSet<string> buttons = new HashSet<string> ();

		/// <summary>
		/// Always 0 here, so no touch is ever reported, where Unity counts the current touches.
		/// </summary>
		public static int touchCount { get { return 0; } }
		/// <summary>
		/// Any index gives an empty Touch; Unity throws for an index outside the current touches.
		/// </summary>
		public static Touch GetTouch (int index) { return new Touch (); }
		public static bool GetMouseButton (int button) { return held [button]; }
		public static bool GetMouseButtonDown (int button) { return down [button]; }
		public static bool GetMouseButtonUp (int button) { return up [button]; }
		public static bool GetButtonDown (string name) { return buttons.Contains (name); }

		public static void SetMouseButton (int button, bool pressed) {
			held [button] = pressed;
			(pressed ? down : up) [button] = true;
		}

		public static void PressButton (string name) {
			buttons.Add (name);
		}

		internal static void EndFrame () {
			down = new bool[3];
			up = new bool[3];
			buttons.Clear ();
		}
	}
}
