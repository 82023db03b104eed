/*
 * Shows the delete dialog for the file named in this entry's label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDeleteFile : MonoBehaviour {

	public Text filetext;
	public UIController uic;

	// Use this for initialization
	void Start () {
		uic = GameObject.Find("UIControl").GetComponent<UIController>();
	}
	
	public void Del() {
		uic.panelDelDialog.gameObject.SetActive(true);
		// The dialog stores the name to act on; delText only displays it.
		uic.delDialog.str = filetext.text;
		uic.delText.text = filetext.text;
	}
}
