/*
 * Launches a Player, Block or BigRock that enters its trigger in a direction set by the object's z
 * rotation, playing a shared sound and its particles.
 */
using UnityEngine;

public class Jumper : MonoBehaviour {

	public float force;
	public AudioClip sound;
	int mx, my;
	AudioSource snd;
	public bool isSpeedUp;
	Animator animator;
	bool on;

	ParticleSystem particles;

	// Use this for initialization

	void Start () {

		snd = Camera.main.transform.Find ("snd1").GetComponent<AudioSource> ();
		if (PlayerPrefsPlus.GetBool ("set_sound")) {
			snd.mute = true;	
		} else {
			snd.mute = false;
			snd.volume = PlayerPrefsPlus.GetFloat ("volume");
		}

		animator = GetComponent<Animator> ();
		if (!animator) {
			// Without an animator the pad is always active; otherwise "on" is read again at each
			// entry.
			on = true;
		}

		float iangle = transform.eulerAngles.z;

		// Speed-up pads are turned back a quarter turn: a z of 0 becomes 270 and launches to the
		// right.
		if (isSpeedUp) {
			iangle -= 90;
			if (iangle < 0) {
				iangle += 360;
			}
		}

		particles = GetComponent<ParticleSystem> ();

		switch (Mathf.RoundToInt (iangle) % 360) {
			case 0:
				mx = 0;
				my = 1;
				break;
			case 90:
				mx = -1;
				my = 0;
				break;
			case 180:
				mx = 0;
				my = -1;
				break;
			case 270:
				mx = 1;
				my = 0;
				break;
			default:
				break;
		}

	}

	void OnTriggerEnter2D ( Collider2D c ) {
		if (animator) {
			on = animator.GetBool ("on");
		}

		if (c.CompareTag("Player") || c.CompareTag("Block") || c.CompareTag("BigRock")) {

			if (on) {

				Rigidbody2D prb = c.GetComponent<Rigidbody2D> ();
				// Zeroing velocity first makes the launch independent of the incoming speed.
				prb.velocity = Vector2.zero;
				prb.AddForce (new Vector2 (force * mx, force * my));

				snd.clip = sound;
				snd.Play ();

				if (particles != null) {
					particles.Stop();
					particles.Play();
				}

			}

		}
	}

}
