using UnityEngine;

public class ButtonGame : MonoBehaviour {

	public Animator anim; // Animator связанного Trigger / TriggerDouble

	Animator own;

	void Start () {
		Reload ();
	}

	/// <summary>
	/// Приводит вид кнопки (ObjectActivator) в соответствие с её собственным "on"
	/// </summary>
	public void Reload () {
		own = GetComponent<Animator> ();
		ObjectActivator activator = GetComponent<ObjectActivator> ();
		if (activator) {
			activator.SetState (own.GetBool ("on"));
		}
	}

	void OnTriggerEnter2D ( Collider2D c ) {
		if (anim && (c.CompareTag ("Player") || c.CompareTag ("Block") || c.CompareTag ("BigRock"))) {
			anim.SetBool ("on", !anim.GetBool ("on"));
			own.SetBool ("on", !own.GetBool ("on"));
			Reload ();
		}
	}
}
