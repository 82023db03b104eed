/*
 * In play mode, moves the camera to follow's x and y each frame, keeping its own z; ChangeMode
 * stores the mode and tells OnModeChanged listeners.
 */
using System;
using UnityEngine;

public class CameraControl : MonoBehaviour {

	public bool isEditorMode;
	public Transform follow; // шар, за которым камера следует в игре

	public event Action<bool> OnModeChanged;

	public void ChangeMode ( bool isEditor ) {
		isEditorMode = isEditor;
		if (OnModeChanged != null) {
			OnModeChanged (isEditorMode);
		}
	}

	void Update () {
		if (!isEditorMode && follow) {
			transform.position = new Vector3 (follow.position.x, follow.position.y, transform.position.z);
		}
	}
}
