using UnityEngine;
using System.Collections;

[System.Serializable][RequireComponent(typeof(Camera))][RequireComponent(typeof(AudioSource))]
public class CameraMovement : MonoBehaviour{
	public LayerMask noCullingMask; //A copy of the main menu's no cull culling mask, which excludes everything but guns, player, and cockpit. 
	private Vector3 currentSpeed;
	
	public virtual IEnumerator Wind(){
		//Don't start wind for a second. This is done, due to the constant deceleration and acceleration of the mouse cursor (which uses the same axes as CameraMovement, confusingly), especially when starting.
		yield return new WaitForSeconds(1);
		audio.Play();
		Vector3 smoothSpeed = new Vector3();
		float smoothSpeedMagnitude = new float();
		//It doesn't feel natural for the wind volume to suddenly increase, in a linear fashion, so it is smoothed with a Lerp.
		while(true){
			// Eases toward the measured speed at about 2 per second.
			smoothSpeed = Vector3.Lerp(smoothSpeed, currentSpeed, Time.deltaTime * 2);
			smoothSpeedMagnitude = smoothSpeed.magnitude;
			// Speed is clamped to 30, so volume and pitch reach at most 1.2 (30 * 0.04).
			audio.volume = smoothSpeedMagnitude * .04f; //Without the 0.04um speed multiplication, the wind is a bit too consistent in terms of vol/pitch.
			audio.pitch = smoothSpeedMagnitude * .04f;
			// The sideways local speed drives stereo pan, at most ±0.6.
			audio.pan = smoothSpeed.x * .02f;
			
			yield return null;
		}
	}
	
	//This is a really simple velocity estimation. It crunches how much position has changed over a Wait of .1f seconds, then feeds it into an fvel, called CurrentSpeed.
	public virtual IEnumerator GetVelocity(){
		//Don't start velocity estimation for a second.
		yield return new WaitForSeconds(1);
		float rate = 0.1f;
		Vector3 position = new Vector3();
		while(true){
			// Gives local-space velocity in units per second, clamped to 30. The first sample
			// measures from the origin, so it spikes before the clamp.
			currentSpeed = Vector3.ClampMagnitude(transform.InverseTransformDirection((transform.position - position)/rate), 30);
			position = transform.position;
			yield return new WaitForSeconds(rate);
		}
	}
}
