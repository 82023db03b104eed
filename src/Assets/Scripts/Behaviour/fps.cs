/*
 * Draws a smoothed frames-per-second counter in the top-left corner, disabled unless the set_fps
 * preference is on and hidden while timeScale is zero.
 */
using UnityEngine;

public class fps : MonoBehaviour {
	private float deltaTime = 0.0f;
	public float he = 0f;
	public Color color;
	public Font fnt;

	void Start () {
		if (!PlayerPrefsPlus.GetBool ("set_fps")) {
			enabled = false;
		}
		he *= Screen.height;
	}

	void Update () {
		if (Time.timeScale != 0) {
			// Moving average: each frame moves the value 10% toward the latest frame time.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		}
	}

	void OnGUI () {
		if (Time.timeScale != 0) {
			GUIStyle style = new GUIStyle ();
			
			Rect rect = new Rect (0, 0, Screen.width, he * 2 / 100);
			style.alignment = TextAnchor.UpperLeft;
			style.fontSize = (int)he * 2 / 100;
			style.font = fnt;
			style.normal.textColor = color;
			float fps = 1.0f / deltaTime;
			string text = string.Format ("{0:0.}", fps);
			GUI.Label (rect, text, style);
		}
	}
}
