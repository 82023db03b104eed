/*
 * Palette button: a click sets Tiler.brush1 to index and calls UpdateCBrush.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrushButton : MonoBehaviour {

	public int index;

	void Start () {
		GetComponent<Button> ().onClick.AddListener (() => SetBrush ());
	}

	void SetBrush () {
		Tiler.instance.brush1 = index;
		Tiler.instance.UpdateCBrush ();
	}
}
