/*
 * Turns the object to face the way it is moving. GetDirection samples the displacement every 0.1 s
 * into currentSpeed, and Orient slerps toward that direction each frame at rate deltaTime × 2.
 */
using UnityEngine; 
using System.Collections; 
using System;
[System.Serializable]
public class OrientDirection : MonoBehaviour {
	
	private Vector3 currentSpeed;
	private Vector3 position;
	
	public virtual void Start() {
		StartCoroutine("GetDirection");
		StartCoroutine("Orient");
	}
	
	public virtual IEnumerator GetDirection() {
		currentSpeed = transform.forward;
		position = transform.position;
		while(true) {
			currentSpeed = transform.position - position;
			position = transform.position;
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public virtual IEnumerator Orient() {
		while(true) {
			// Movement under 0.01 units per sample is ignored, which also keeps LookRotation away
			// from a zero vector.
			if(currentSpeed.sqrMagnitude > 0.0001f) {
				var targetRot = Quaternion.LookRotation(currentSpeed);
				transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * 2);
			}
			yield return null;
		}
	}
}
