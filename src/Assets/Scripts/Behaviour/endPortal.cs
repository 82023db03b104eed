/*
 * Level exit kept as a single instance; the newest portal destroys any earlier one's GameObject.
 */
using UnityEngine;

public class endPortal : MonoBehaviour {

	public static endPortal instance = null;

	void Awake () {
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			if (instance)
			{
				Destroy(instance.gameObject);
			}
			instance = this;
		}
	}

	void OnTriggerEnter2D(Collider2D c) {
		// Ends the level only when Stats.keys is zero or less.
		if (c.CompareTag ("Player") && Stats.keys <= 0) {
			PlayerControl.instance.EndLevel(transform.position);
		}
	}
}
