// Stand-in for the Unity engine (not rebuilt): camera, physics as state only, animator, sound, particles, renderers and GUI labels.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Camera : Behaviour {
		public static Camera main {
			get {
				foreach (GameObject g in Engine.objects) {
					if (g.CompareTag ("MainCamera") && g.activeInHierarchy) {
						return g.GetComponent<Camera> ();
					}
				}
				return null;
			}
		}

		/// <summary>One screen unit is one world unit.</summary>
		public Vector3 ScreenToWorldPoint (Vector3 position) {
			// Returns the point unchanged, unlike Unity, which maps it through the camera's
			// position and projection.
			return position;
		}
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity;

		/// <summary>One physics step of a unit mass.</summary>
		public void AddForce (Vector2 force) {
			// The change is immediate and ignores mass, unlike Unity, which applies the force over
			// the next physics step, divided by the body's mass.
			velocity += force * Time.step;
		}

		public void AddTorque (float torque) {
			angularVelocity += torque * Time.step;
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 size = Vector2.one;
	}

	public struct ContactPoint2D {
		public Vector2 point;
	}

	public class Collision2D {
		public GameObject gameObject;
		public ContactPoint2D[] contacts;

		public Collision2D (GameObject other) {
			gameObject = other;
			contacts = new[] { new ContactPoint2D { point = other.transform.position } };
		}

		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit2D {
		public Collider2D collider;

		public Transform transform { get { return collider ? collider.transform : null; } }

		public static implicit operator bool (RaycastHit2D hit) {
			return hit.collider;
		}
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2 (0, -9.81f);

		/// <summary>At a point: the enabled collider of an active object whose box holds it, the nearest to the camera first.</summary>
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction) {
			// Direction is ignored, unlike Unity, which casts a ray along it; only colliders whose
			// box holds the origin can be hit.
			RaycastHit2D hit = new RaycastHit2D ();
			foreach (GameObject g in Engine.objects) {
				Collider2D c = Engine.Enabled (g);
				if (c && g.activeInHierarchy) {
					Vector3 p = g.transform.position;
					if (Math.Abs (origin.x - p.x) <= c.size.x / 2 && Math.Abs (origin.y - p.y) <= c.size.y / 2 && c.size.x > 0
						&& (!hit.collider || p.z < hit.collider.transform.position.z)) {
						hit.collider = c;
					}
				}
			}
			return hit;
		}
	}

	public class Animator : Behaviour {
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool> ();

		public bool GetBool (string name) {
			return bools.TryGetValue (name, out bool b) && b;
		}

		public void SetBool (string name, bool value) {
			bools [name] = value;
		}

		internal override void CopyFrom (Component source) {
			bools = new Dictionary<string, bool> (((Animator)source).bools);
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public class ParticleSystem : Component {
		public float duration = 1f;
		public bool loop;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		public void Play () {
			playing = true;
			startTime = Time.time;
		}

		public void Stop () {
			playing = false;
		}

		public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration); } }
	}

	public class Material : Object { }

	public class Sprite : Object { }

	public class Font : Object { }

	public class Renderer : Behaviour {
		public Material material;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public Font font;
		public GUIStyleState normal = new GUIStyleState ();
	}

	public static class GUI {
		/// <summary>Kept for the start program to print.</summary>
		public static void Label (Rect position, string text, GUIStyle style) {
			// Draws nothing and ignores position and style, unlike Unity.
			Engine.labels.Add (text);
		}
	}
}
