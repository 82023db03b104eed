using UnityEngine;

public class Fan : MonoBehaviour {

	public float force;
	public float maxspeed;
	public bool on;

	Animator anim;
	meshpos msh;

	Rigidbody2D prb;
	Vector2 f;

	Rigidbody2D fbl;

	AudioSource aud;

	int dths;

	// Use this for initialization
	void Start () {

		msh = transform.parent.GetComponent<meshpos> ();
		anim = transform.parent.GetComponent<Animator> ();

		aud = GetComponent<AudioSource> ();

		if (PlayerPrefsPlus.GetBool ("set_sound")) {
			aud.mute = true;	
		} else {
			aud.mute = false;
			aud.volume = PlayerPrefsPlus.GetFloat ("volume");
		}

		if (!Tiler.instance) {
			return;
		}

		if (Tiler.instance.isEditorMode) {
			GetComponent<Collider2D>().enabled = false;
		}

		switch (Tiler.instance.GetRotation (msh.x, msh.y)) {
		case 0:
			f = new Vector2 (1, 0);
			break;
		case 1:
			f = new Vector2 (0, 1);
			break;
		case 2:
			f = new Vector2 (-1, 0);
			break;
		case 3:
			f = new Vector2 (0, -1);
			break;
		default:
			break;
		}

	}

	void OnTriggerEnter2D ( Collider2D c ) {
		if (c.CompareTag ("Block") || c.CompareTag("Player") || c.CompareTag("BigRock")) {
			if (fbl) {
				if (Vector2.Distance (c.transform.position, transform.position) < Vector2.Distance (fbl.transform.position, transform.position)) {
					fbl = c.GetComponent<Rigidbody2D> ();
				}
			} else {
				fbl = c.GetComponent<Rigidbody2D> ();
			}
		}
	}

	void OnTriggerStay2D ( Collider2D c ) {
		if (c.CompareTag ("Block") || c.CompareTag("Player")) {
			if (fbl) {
				if (Vector2.Distance (c.transform.position, transform.position) < Vector2.Distance (fbl.transform.position, transform.position)) {
					fbl = c.GetComponent<Rigidbody2D> ();
				}
			} else {
				fbl = c.GetComponent<Rigidbody2D> ();
			}
		}
	}

	void OnTriggerExit2D ( Collider2D c ) {
		if (c.CompareTag ("Block") || c.CompareTag("Player") || c.CompareTag("BigRock")) {
			if (fbl && c.gameObject == fbl.gameObject) {
				fbl = null;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (fbl && anim.GetBool ("on")) {
			if (PlayerControl.instance) {
				if (PlayerControl.instance.deaths != dths && fbl) {
					fbl = null;
					dths = PlayerControl.instance.deaths;
				} else {
					fbl.AddForce (f * force);
				}
			}
		}

		if (aud.isPlaying ^ anim.GetBool ("on")) {
			if (aud.isPlaying) {
				aud.Stop ();
			} else {
				aud.Play ();
			}
		}

	}
}
