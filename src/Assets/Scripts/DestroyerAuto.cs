/*
 * Plays its sound at the saved volume unless set_sound is true, then deletes itself and its
 * children once the timer expires.
 */
using UnityEngine;

public class DestroyerAuto : MonoBehaviour {

	public float timer;

	AudioSource _audioSource;

	// Use this for initialization
	void Start () {
		if (!PlayerPrefsPlus.GetBool("set_sound")) {
			_audioSource = GetComponent<AudioSource> ();
			if (_audioSource != null) {
				_audioSource.volume = PlayerPrefsPlus.GetFloat ("volume");
				_audioSource.Play ();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The timer is in seconds, so 1.5 expires after about 1.5 seconds of frames.
		timer -= Time.deltaTime;

		if (timer <= 0) {
			SelfDestroy ();
		}

	}

	void SelfDestroy () {
		for (int i = 0; i < transform.childCount; i++) {
			Destroy (transform.GetChild (i).gameObject);
		}
		Destroy (gameObject);
	}

}
