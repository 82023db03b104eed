/*
 * Stores a single Transform reference in a public field, with no behaviour.
 */
using UnityEngine;

public class ObjectMemory : MonoBehaviour
{
	public Transform obj;
}
