/*
 * Switches a set of optional scene parts on or off together: particles play or stop, a sprite
 * takes one of two colours, a GameObject is activated or deactivated, and audio plays or stops.
 */
using UnityEngine;

public class ObjectActivator : MonoBehaviour
{
	public ParticleSystem particles;
	public SpriteRenderer spriteToColor;
	public Color32 colorOn;
	public Color32 colorOff;
	public GameObject obj;
	public AudioSource audioSrc;
	
	public void SetState(bool state)
	{
		if (particles != null)
		{
			if (state)
			{
				particles.Play();
			}
			else
			{
				particles.Stop();
			}
		}
		
		if (spriteToColor != null)
		{
			if (state)
			{
				spriteToColor.color = colorOn;
			}
			else
			{
				spriteToColor.color = colorOff;
			}
		}
		
		// Each unassigned part is skipped, so any subset may be wired.
		if (obj != null)
		{
			obj.SetActive(state);
		}
		
		if (audioSrc != null)
		{
			if (state)
			{
				audioSrc.Play();
			}
			else
			{
				audioSrc.Stop();
			}
		}
	}
}
