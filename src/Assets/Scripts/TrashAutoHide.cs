/*
 * After a hit from an object on layer 11, 12, 13 or 9, waits HIDE_DELAY seconds, puts this object
 * and its direct children on layer 13 for HIDE_TIME seconds, then moves them to layer 9.
 * isHideActive keeps later hits from starting a second overlapping run.
 */
using System.Collections;
using UnityEngine;

public class TrashAutoHide : MonoBehaviour {

	bool isHideActive = false;

	public const float HIDE_DELAY = 0.75f;
	float timeToHide = 0;

	public const float HIDE_TIME = 2;

	WaitForSeconds hideDelay;
	WaitForSeconds hideTime;

	void Start() {
		hideDelay = new WaitForSeconds( HIDE_DELAY );
		hideTime = new WaitForSeconds( HIDE_TIME );
	}

	void OnCollisionEnter2D( Collision2D collision ) {
		if ( collision.gameObject.layer == 11 ||
        collision.gameObject.layer == 12 ||
        collision.gameObject.layer == 13 ||
        collision.gameObject.layer == 9 ) {

			if ( !isHideActive ) {
				StartCoroutine(Hiding());
			}

		}
	}

	IEnumerator Hiding() {
		isHideActive = true;

		yield return hideDelay;

		SetLayer( 13 );
		yield return hideTime;
		
		SetLayer( 9 );

		isHideActive = false;
	}

	void SetLayer( int layer ) {
		gameObject.layer = layer;
		// Only direct children change layer; grandchildren keep theirs.
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.layer = layer;
	}
}
