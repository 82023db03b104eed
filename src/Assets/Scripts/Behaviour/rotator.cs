/*
 * While the Animator's on flag is set, turns the object about Z by speed degrees per second,
 * reversed when secondary is set.
 */
using UnityEngine;

public class rotator : MonoBehaviour {

	public float speed;
	private Animator animator;
	// Use this for initialization
	void Start () {
		// Update needs this Animator on the same object.
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if (animator.GetBool ("on")) {
			if (animator.GetBool ("secondary")) {
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + (-speed) * Time.deltaTime);
			} else {
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + speed * Time.deltaTime);
			}
		}
	}
}
