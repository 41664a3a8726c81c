/*
 * Faces the main camera every frame but then zeroes pitch and roll, so the object only turns about
 * its vertical axis.
 */
using UnityEngine; 
using System;
[System.Serializable]
public class FaceCameraVertical : MonoBehaviour {
	
	public virtual void Update() {
		transform.LookAt(Camera.main.transform);
		var euler = transform.eulerAngles;
		euler.x = 0;
		transform.eulerAngles = euler;
		euler = transform.eulerAngles;
		euler.z = 0;
		transform.eulerAngles = euler;
	}
}
