/*
 * Stores a single string in a public field, with no methods.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour
{
	public string webpage;
}
