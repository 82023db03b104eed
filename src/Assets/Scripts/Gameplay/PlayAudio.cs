/*
 * Plays start-up music and indexed sound clips through this GameObject's AudioSource, with volumes
 * taken from saved preferences.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour {

	private AudioSource aud;
	public AudioClip[] clip;
	public bool isAutoPlay;

	// Use this for initialization
	void Start () {
		aud = GetComponent<AudioSource>();
		if( isAutoPlay && PlayerPrefsPlus.GetBool("set_music") )
		{
			if( !aud )
			{
				aud = GetComponent<AudioSource>();
			}
			aud.volume = PlayerPrefsPlus.GetFloat("volume_music");
			aud.Play();
		}
	}
	
	public void Play(int id)
	{
		if( !PlayerPrefsPlus.GetBool("set_sound") )
		{
			if( !aud )
			{
				aud = GetComponent<AudioSource>();
			}

			aud.volume = PlayerPrefsPlus.GetFloat("volume");
			aud.clip = clip[ id ];

			// Calls within the first second of play still set the clip and volume, but nothing is
			// heard.
			if( Time.time > 1 )
			{
				aud.Play();
			}
		}
	}
}
