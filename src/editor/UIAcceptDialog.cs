/*
 * Start finds the Tiler by object name; DeleteFile passes str to it, then hides UIController's
 * delete dialog panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAcceptDialog : MonoBehaviour {

	public string str;
	public Tiler tiler;

	void Start () {
		tiler = GameObject.Find("Tiler").GetComponent<Tiler>();
	}
	
	public void DeleteFile() {
		tiler.DeleteFile( str );
		GameObject.Find("UIControl").GetComponent<UIController>().panelDelDialog.gameObject.SetActive( false );
	}
	
}
