/*
 * Follows the player each frame and reports whether its trigger touches a collider on the
 * configured ground layer.
 */
using UnityEngine;

public class GroundChecker : MonoBehaviour {

	public PlayerControl player;
	public bool isGrounded;
	public int layer_ground;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = player.transform.position;
	}

	void OnTriggerEnter2D ( Collider2D c ) {
		if (c.gameObject.layer == layer_ground) {
			isGrounded = true;
		}
		print (c.gameObject.layer);
	}

	void OnTriggerStay2D ( Collider2D c ) {
		if (c.gameObject.layer == layer_ground) {
			isGrounded = true;
		}
	}

	/// <summary>
	/// Leaving any ground collider clears the flag even if another still overlaps; the next stay
	/// callback sets it again.
	/// </summary>
	void OnTriggerExit2D ( Collider2D c ) {
		if (c.gameObject.layer == layer_ground) {
			isGrounded = false;
		}
	}

}
