/*
 * Slides the object by speed per second and moves it 2 * width to the right once x passes -width.
 */
using UnityEngine;

public class BGScrollMenu : MonoBehaviour {

	public float speed;
	public float width;

	void Update () {
		transform.localPosition += new Vector3 (speed * Time.deltaTime, 0, 0);
		if (transform.localPosition.x < -width) {
			transform.localPosition += new Vector3 (2 * width, 0, 0);
		}
	}
}
