/*
 * Spins a rigidbody at a fixed rate and pushes it upward every jumpDelay seconds.
 */
using UnityEngine;

public class Tumbleweed : MonoBehaviour {

	public float speedRot;
	public float jumpForce;
	public float jumpDelay;

	Rigidbody2D rb;

	float nextJump;

	void Start() {
		rb = GetComponent<Rigidbody2D>();
		// Integer Range(0, 2) returns 0 or 1, so each spin direction has even odds.
		speedRot = ( UnityEngine.Random.Range( 0, 2 ) == 0 ? -1 : 1 ) * speedRot;
	}
	
	void Update() {

		if ( Time.time > nextJump ) {
			rb.AddForce( new Vector2( 0, jumpForce ) );
			nextJump = Time.time + jumpDelay;
		}

		rb.angularVelocity = speedRot;
	}
}
