using UnityEngine;
using UnityEngine.UI;

public class UIScroller : MonoBehaviour {

	public ScrollRect _scroll;
	public float speed;
	private bool _press;

	public bool Pressed
	{
		private get { return _press; }
		set { _press = value; }
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(Pressed) {
			// Positive speed scrolls toward the top, where the normalized position is 1.
			_scroll.verticalNormalizedPosition += speed*Time.deltaTime;
		}
	}
}
