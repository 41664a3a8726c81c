/*
 * Turns this object each frame so its forward axis points at the main camera.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FaceCamera : MonoBehaviour {

	public virtual void Update() {
		transform.LookAt(Camera.main.transform);
	}
}
