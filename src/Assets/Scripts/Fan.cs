/*
 * Pushes the nearest Block, Player or BigRock inside its trigger along the direction given by the
 * tile rotation, while the parent's animator has "on" set. Trigger callbacks choose the target
 * body, and Update applies the force each frame and keeps the looping sound in step with the
 * animator flag. The target is dropped when the player's death count changes.
 */
using UnityEngine;

public class Fan : MonoBehaviour {

	public float force;
	public float maxspeed;
	public bool on;

	Animator anim;
	meshpos msh;

	Rigidbody2D prb;
	Vector2 direction;

	Rigidbody2D pushed;

	AudioSource aud;

	int deaths;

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

		// Rotation 0 is right, 1 up, 2 left and 3 down; any other value, or an early return
		// without a Tiler, leaves direction at zero, so the pushed body gets no force.
		switch (Tiler.instance.GetRotation (msh.x, msh.y)) {
		case 0:
			direction = new Vector2 (1, 0);
			break;
		case 1:
			direction = new Vector2 (0, 1);
			break;
		case 2:
			direction = new Vector2 (-1, 0);
			break;
		case 3:
			direction = new Vector2 (0, -1);
			break;
		default:
			break;
		}

	}

	void OnTriggerEnter2D ( Collider2D c ) {
		if (c.CompareTag ("Block") || c.CompareTag("Player") || c.CompareTag("BigRock")) {
			if (pushed) {
				if (Vector2.Distance (c.transform.position, transform.position) < Vector2.Distance (pushed.transform.position, transform.position)) {
					pushed = c.GetComponent<Rigidbody2D> ();
				}
			} else {
				pushed = c.GetComponent<Rigidbody2D> ();
			}
		}
	}

	/// <summary>
	/// While staying, only Block and Player colliders are rechecked for being closer than the
	/// current target.
	/// </summary>
	void OnTriggerStay2D ( Collider2D c ) {
		if (c.CompareTag ("Block") || c.CompareTag("Player")) {
			if (pushed) {
				if (Vector2.Distance (c.transform.position, transform.position) < Vector2.Distance (pushed.transform.position, transform.position)) {
					pushed = c.GetComponent<Rigidbody2D> ();
				}
			} else {
				pushed = c.GetComponent<Rigidbody2D> ();
			}
		}
	}

	void OnTriggerExit2D ( Collider2D c ) {
		if (c.CompareTag ("Block") || c.CompareTag("Player") || c.CompareTag("BigRock")) {
			if (pushed && c.gameObject == pushed.gameObject) {
				pushed = null;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (pushed && anim.GetBool ("on")) {
			if (PlayerControl.instance) {
				// A changed death count clears the target once and records the new count; pushing
				// resumes only after a later trigger callback picks a body again.
				if (PlayerControl.instance.deaths != deaths && pushed) {
					pushed = null;
					deaths = PlayerControl.instance.deaths;
				} else {
					pushed.AddForce (direction * force);
				}
			}
		}

		// XOR is true only when playback and the "on" flag disagree, so the sound is started or
		// stopped to match.
		if (aud.isPlaying ^ anim.GetBool ("on")) {
			if (aud.isPlaying) {
				aud.Stop ();
			} else {
				aud.Play ();
			}
		}

	}
}
