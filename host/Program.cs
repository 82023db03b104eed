// Start program: does Unity's part for the game's scripts on the engine stand-in: loads the scenes,
// runs the frames and hands the typed clicks, touches and mouse input to the scripts (one command a line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game {

	/// <summary>
	/// Set by the first Boot, so later Boot calls, which reload scene 0, do not register the scenes
	/// a second time.
	/// </summary>
	static bool registered;

	/// <summary>
	/// Reads one command a line until input ends or a script quits; at end of input it calls
	/// Application.Quit itself, so scripts still get OnApplicationQuit.
	/// </summary>
	static void Main () {
		Boot ();
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			Run (line);
		}
		if (!Engine.quit) {
			Application.Quit ();
		}
	}

	/// <summary>Registers the scenes in build order and loads scene 0 (which goes on to "main").</summary>
	public static void Boot () {
		if (!registered) {
			registered = true;
			SceneManager.Register ("preload", Scenes.Preload);
			SceneManager.Register ("main", Scenes.Menu);
			SceneManager.Register ("level", Scenes.Level);
			SceneManager.Register ("complete", Scenes.Complete);
		}
		// Clears the quit flag and restores normal time speed, either of which an earlier run may
		// have changed, before scene 0 loads.
		Engine.quit = false;
		Time.timeScale = 1f;
		SceneManager.LoadScene (0);
		// Three frames let the load of scene 0 take effect (SceneManager.Process runs at the end
		// of each frame) and let its scripts start before the first command.
		for (int i = 0; i < 3; i++) {
			Engine.Frame ();
		}
	}

	/// <summary>Runs one command, then one frame (n frames for "frames n").</summary>
	public static void Run (string line) {
		// The first word is the command and the rest is its argument text; args splits that text
		// on spaces, so "mouse 10 20 down 1" gives command "mouse" and args 10, 20, down, 1.
		string[] w = line.Trim ().Split (' ', 2);
		string rest = w.Length > 1 ? w [1].Trim () : "";
		string[] args = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		int frames = 1;
		// Kept so that the end of Run can tell whether the command changed the scene.
		string scene = SceneManager.current;
		switch (w [0]) {
		// A blank line does nothing, not even a frame.
		case "":
			return;
		case "frames":
			// This case only sets the frame count. A count that is not an integer makes int.Parse
			// throw, and Run does not catch it.
			frames = int.Parse (rest);
			break;
		case "show":
			// One frame runs first, so the GUI labels printed come from a frame run just now; the
			// command then returns without the usual frame.
			Engine.Frame ();
			Console.Write (View ());
			return;
		case "look":
			// Inactive objects are found too, so hidden objects can be inspected; no frame runs.
			GameObject seen = Find (rest, true);
			if (seen) {
				Console.WriteLine (Look (seen));
			}
			return;
		case "press":
			Input.PressButton (rest);
			break;
		case "mouse":
			Input.mousePosition = new Vector3 (float.Parse (args [0]), float.Parse (args [1]), 0);
			// "move" only sets the position. Otherwise the button (0 unless a fourth word gives
			// one) goes down for "down" and up for any other word.
			if (args [2] != "move") {
				Input.SetMouseButton (args.Length > 3 ? int.Parse (args [3]) : 0, args [2] == "down");
			}
			break;
		case "touch":
		case "stay":
		case "leave":
			GameObject a = Find (args [0]), b = Find (args [1]);
			if (a && b) {
				// touch, stay and leave become the Enter, Stay and Exit phases of the trigger or
				// collision messages.
				Engine.Contact (a, b, w [0] == "touch" ? "Enter" : w [0] == "stay" ? "Stay" : "Exit");
			}
			break;
		case "click":
			GameObject button = Find (rest);
			// A button that is not interactable ignores the click, though the frame still runs; an
			// exception from a listener is recorded by Engine.Error instead of ending the program.
			if (button && button.GetComponent<Button> ().interactable) {
				try {
					button.GetComponent<Button> ().onClick.Invoke ();
				} catch (Exception e) {
					Engine.Error (e);
				}
			}
			break;
		case "set":
			GameObject field = Find (args [0]);
			if (field) {
				// The value is all the text after the object spec, so it may hold spaces: "set
				// Name hello world" gives "hello world".
				Set (field, rest.Substring (args [0].Length).Trim ());
			}
			break;
		default:
			// Any other first word names an object: "<object> SetActive true|false" or "<object>
			// <Method> [argument]". Inactive objects are searched only for SetActive, so a hidden
			// object can be shown again.
			GameObject target = Find (w [0], rest.StartsWith ("SetActive"));
			if (!target) {
				break;
			}
			string[] call = rest.Split (' ', 2);
			if (call [0] == "SetActive") {
				target.SetActive (bool.Parse (call [1]));
			} else {
				// The argument goes to SendMessage as a string, or as null when none is given.
				target.SendMessage (call [0], call.Length > 1 ? call [1] : null);
			}
			break;
		}
		for (int i = 0; i < frames; i++) {
			Engine.Frame ();
		}
		// When the command changed the scene, one more frame runs so the change settles before the
		// next command.
		if (scene != SceneManager.current) {
			Engine.Frame ();
		}
	}

	/// <summary>The value of a toggle, slider, scrollbar or input field, as the player sets it.</summary>
	static void Set (GameObject g, string value) {
		// The widget types are tried in this order; an object with none of the first three is
		// taken to hold an InputField.
		if (g.GetComponent<Toggle> ()) {
			g.GetComponent<Toggle> ().isOn = bool.Parse (value);
		} else if (g.GetComponent<Slider> ()) {
			g.GetComponent<Slider> ().value = float.Parse (value);
		} else if (g.GetComponent<Scrollbar> ()) {
			g.GetComponent<Scrollbar> ().value = float.Parse (value);
		} else {
			g.GetComponent<InputField> ().text = value;
		}
	}

	/// <summary>An active object by name or path end; "name=text": the one beside a Text that shows text; "[k]": the k-th.</summary>
	public static GameObject Find (string spec, bool inactiveToo = false) {
		int k = 0;
		// A trailing "[k]" picks the k-th match, counting from 0: "Item[2]" is the third object
		// whose path ends in "Item".
		Match m = Regex.Match (spec, @"^(.*)\[(\d+)\]$");
		if (m.Success) {
			spec = m.Groups [1].Value;
			k = int.Parse (m.Groups [2].Value);
		}
		string[] parts = spec.Split ('=', 2);
		List<GameObject> found = new List<GameObject> ();
		foreach (GameObject g in Engine.Objects) {
			// Path ends match on whole names: with path "Canvas/Menu/Play", "Play" and "Menu/Play"
			// match but "lay" does not. For "name=text", the Text is sought under the object's
			// parent, and so also among its siblings, or under the object itself when it has no
			// parent.
			if ((inactiveToo || g.activeInHierarchy) && ("/" + Path (g)).EndsWith ("/" + parts [0]) && (parts.Length == 1 || Shows (g.transform.parent ?? g.transform, parts [1]))) {
				found.Add (g);
			}
		}
		// With too few matches it prints a notice and gives null; every caller here checks for
		// that.
		if (found.Count <= k) {
			Console.WriteLine ("no object " + spec);
			return null;
		}
		return found [k];
	}

	/// <summary>
	/// Searches t and its descendants depth-first for an active Text whose text equals the given
	/// one exactly.
	/// </summary>
	static bool Shows (Transform t, string text) {
		Text label = t.GetComponent<Text> ();
		if (label && t.gameObject.activeInHierarchy && label.text == text) {
			return true;
		}
		for (int i = 0; i < t.childCount; i++) {
			if (Shows (t.GetChild (i), text)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the path from the names, root first, joined by "/".
	/// </summary>
	static string Path (GameObject g) {
		return g.transform.parent ? Path (g.transform.parent.gameObject) + "/" + g.name : g.name;
	}

	/// <summary>One line of what an object shows: place, motion, look, animator bools, widget state and sound.</summary>
	public static string Look (GameObject g) {
		List<string> s = new List<string> { Path (g) + ":" };
		if (!g.activeInHierarchy) {
			s.Add ("hidden");
		}
		s.Add ("position " + Pair (g.transform.position) + " rotation " + Num (g.transform.eulerAngles.z));
		Rigidbody2D body = g.GetComponent<Rigidbody2D> ();
		if (body) {
			s.Add ("velocity " + Pair (body.velocity) + " spin " + Num (body.angularVelocity) + " gravity " + Pair (Physics2D.gravity));
		}
		SpriteRenderer sprite = g.GetComponent<SpriteRenderer> ();
		Image image = g.GetComponent<Image> ();
		// A SpriteRenderer wins over an Image; a plain Renderer only reports its material.
		if (sprite || image) {
			Sprite shown = sprite ? sprite.sprite : image.sprite;
			Color c = sprite ? sprite.color : image.color;
			s.Add ("sprite " + (shown ? shown.name : "none") + " colour (" + Num (c.r) + ", " + Num (c.g) + ", " + Num (c.b) + ")");
		} else if (g.GetComponent<Renderer> ()) {
			Material m = g.GetComponent<Renderer> ().material;
			s.Add ("material " + (m ? m.name : "none"));
		}
		Animator animator = g.GetComponent<Animator> ();
		if (animator) {
			// Reads the Animator's bools by reflection from its private "bools" dictionary, in
			// that dictionary's order.
			foreach (KeyValuePair<string, bool> b in (Dictionary<string, bool>)typeof (Animator).GetField ("bools", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (animator)) {
				s.Add (b.Key + " " + b.Value);
			}
		}
		if (g.GetComponent<Toggle> ()) {
			s.Add ("on " + g.GetComponent<Toggle> ().isOn);
		}
		if (g.GetComponent<Slider> ()) {
			s.Add ("value " + Num (g.GetComponent<Slider> ().value));
		}
		if (g.GetComponent<Scrollbar> ()) {
			s.Add ("value " + Num (g.GetComponent<Scrollbar> ().value));
		}
		if (g.GetComponent<ScrollRect> ()) {
			s.Add ("scroll " + Num (g.GetComponent<ScrollRect> ().verticalNormalizedPosition));
		}
		if (g.GetComponent<InputField> ()) {
			s.Add ("text " + g.GetComponent<InputField> ().text);
		}
		if (g.GetComponent<Button> ()) {
			s.Add ("interactable " + g.GetComponent<Button> ().interactable);
		}
		AudioSource audio = g.GetComponent<AudioSource> ();
		if (audio) {
			s.Add ((audio.isPlaying ? "playing " + (audio.clip ? audio.clip.name : "none") : "stopped") + " volume " + Num (audio.volume));
		}
		if (g.GetComponent<CanvasScaler> ()) {
			s.Add ("scale " + Num (g.GetComponent<CanvasScaler> ().scaleFactor));
		}
		return string.Join (" ", s);
	}

	static string Pair (Vector2 v) {
		return "(" + Num (v.x) + ", " + Num (v.y) + ")";
	}

	/// <summary>Rounded to two decimals, without trailing zeros (and no "-0").</summary>
	static string Num (float f) {
		// Math.Round works on the value widened to double and rounds halves to even. Adding 0.0
		// turns a negative zero into 0, so -0.001 prints "0", while 1.2345f prints "1.23" and 2.5f
		// prints "2.5".
		return (Math.Round (f, 2) + 0.0).ToString (CultureInfo.InvariantCulture);
	}

	/// <summary>What the player sees: every active Text, then the GUI labels of the last frame.</summary>
	public static string View () {
		// The scene name heads the listing. Only enabled Texts on active objects are listed, in
		// the order the objects were created.
		StringBuilder s = new StringBuilder ("[" + SceneManager.current + "]\n");
		foreach (GameObject g in Engine.Objects) {
			Text t = g.GetComponent<Text> ();
			if (t && t.enabled && g.activeInHierarchy) {
				s.Append (Path (g) + ": " + t.text + "\n");
			}
		}
		// These are the labels from the last frame's OnGUI calls; Engine.Frame clears the list
		// before collecting them.
		foreach (string label in Engine.labels) {
			s.Append ("label: " + label + "\n");
		}
		return s.ToString ();
	}
}
