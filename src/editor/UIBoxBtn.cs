using UnityEngine;
using UnityEngine.UI;

public class UIBoxBtn : MonoBehaviour {
	
	private bool x;
	
	void Start () {
		x = false;
	}
	
	public void SetBox() {
		x = !x;
	}
	
	
	public void BoxSet( int index ) {
		SetBox();
		Tiler.instance.brush1 = index;
		Tiler.instance.UpdateCBrush();
	}
}
