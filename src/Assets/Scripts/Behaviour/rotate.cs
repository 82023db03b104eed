/*
 * Spins the object about Z while its Animator's on flag is set, or always without an Animator,
 * starting its audio while spinning and stopping it otherwise.
 */
using UnityEngine;

public class rotate : MonoBehaviour {
	public float speed;
	public Animator anim;
	private bool work;
	public AudioSource aud;
	// Use this for initialization
	void Start () {
		// The set_sound preference mutes the audio; otherwise the stored volume is applied.
		if (aud && PlayerPrefsPlus.GetBool ("set_sound")) {
			aud.mute = true;
		} else if (aud) {
			aud.mute = false;
			aud.volume = PlayerPrefsPlus.GetFloat ("volume");
		}
		work = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (!anim || anim.GetBool ("on")) {
			gameObject.transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + speed * Time.deltaTime);
			if (aud && !aud.isPlaying) {
				aud.Play ();
			}
		} else if (aud && aud.isPlaying) {
			aud.Stop();
		}
	}
}
