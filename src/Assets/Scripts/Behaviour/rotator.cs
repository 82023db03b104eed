using UnityEngine;

public class rotator : MonoBehaviour {

	public float speed;
	private Animator a;
	// Use this for initialization
	void Start () {
		a = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if (a.GetBool ("on")) {
			if (a.GetBool ("secondary")) {
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + (-speed) * Time.deltaTime);
			} else {
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + speed * Time.deltaTime);
			}
		}
	}
}
