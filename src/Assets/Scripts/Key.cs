/*
 * Each key adds itself to the shared key count on start and removes itself when the player touches
 * it. Collecting the last one switches on the level's end portal, and the pickup waits for its
 * particles to finish before the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Key : MonoBehaviour {

	Tiler tiler;
	public AudioClip sound;
	public AudioClip sound_opendoor;

	AudioSource snd;

	ParticleSystem particles;

	void Start () {
		
		tiler = GameObject.Find ("Tiler").GetComponent<Tiler> ();

		Stats.keys++;

		UIController.instance.SetKeysTotal ();

	}
	
	void OnTriggerEnter2D ( Collider2D c ) {
		if (c.CompareTag ("Player")) {

			Stats.keys--;

			if (UIController.instance) {
				UIController.instance.SetKeysRemaining ();
			}

			if (!snd) {
				snd = Camera.main.transform.Find ("snd1").GetComponent<AudioSource> ();
				if (PlayerPrefsPlus.GetBool ("set_sound")) {
					snd.mute = true;	
				} else {
					snd.mute = false;
				}
			}

			if (Stats.keys <= 0 && tiler.endportal) {
				tiler.endportal.GetComponent<Animator> ().SetBool ("on", true);
				tiler.endportal.GetComponent<ParticleSystem> ().Play ();
				tiler.endportal.Find ("ParticleKeys").GetComponent<ParticleSystem>().Stop();
				snd.clip = sound_opendoor;
			} else {
				snd.clip = sound;
			}

			snd.volume = PlayerPrefsPlus.GetFloat ("volume");
			snd.Play ();

			particles = GetComponent<ParticleSystem> ();
			if (particles != null) {
				particles.Play ();
				StartCoroutine (CheckPlay ());
				// Hiding the sprite and disabling the collider stops a second pickup while the
				// particles finish.
				GetComponent<SpriteRenderer> ().enabled = false;
				GetComponent<Collider2D> ().enabled = false;
			} else {
				Destroy (gameObject);
			}

		}
	}

	IEnumerator CheckPlay () {
		// Waits one frame before polling isPlaying, then destroys the key once the effect has
		// stopped.
		yield return null;
		while (particles.isPlaying) {
			yield return null;
		}
		Destroy (gameObject);
	}
}
