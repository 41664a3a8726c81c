/*
 * Rotates the object each frame by rotate degrees per second in local space.
 */
using UnityEngine; 
using System;
[System.Serializable]
public class RotateSelf : MonoBehaviour {	
	public Vector3 rotate;        
	public virtual void Update () {
		transform.Rotate(rotate * Time.deltaTime, Space.Self);
	}
}
