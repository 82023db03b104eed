/*
 * Stores two public integer coordinates, x and y, on a GameObject.
 */
using UnityEngine;

public class meshpos : MonoBehaviour
{
	public int x;
	public int y;
}
