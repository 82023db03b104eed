/*
 * Opens the file named in the button's child Text through Tiler, then hides the file panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOpenFile : MonoBehaviour {

	public GameObject panel;

	// Use this for initialization
	void Start () {
		panel = GameObject.Find("OpenScrollPanel");
	}
	
	public void SetNameButton() {
		Tiler.instance.OpenFile(transform.Find("Text").GetComponent<Text>().text);
		Tiler.instance.CleanBackups();
		Tiler.instance.Parse();
		Tiler.instance.Reload(false);
		// Find yields null if no active object had that name.
		if(panel) {
			panel.SetActive(false);
		}
	}
}
