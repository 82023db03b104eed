/*
 * BoxSet stores a brush index on the shared Tiler and refreshes its brush; each call also flips
 * isBoxSet.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBoxBtn : MonoBehaviour {
	
	private bool isBoxSet;
	
	void Start () {
		isBoxSet = false;
	}
	
	public void SetBox() {
		isBoxSet = !isBoxSet;
	}
	
	
	public void BoxSet( int index ) {
		SetBox();
		Tiler.instance.brush1 = index;
		Tiler.instance.UpdateCBrush();
	}
}
