/*
 * Keeps a networked player's position, yaw, camera pitch and three state flags in sync. The owner
 * writes its live values in OnSerializeNetworkView, and other peers read them into private fields.
 * ReceiveLoop runs only on non-owners: it eases the transform toward those fields each frame and
 * pushes pitch and flags into the Player script. Teleport resets the same fields so interpolation
 * restarts from the new spot.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PlayerSerialized : MonoBehaviour
{
	public Player myPlayerScript;
	
	// Interpolated variables
	private Vector3 position;
	private float rotation;
	private float cameraPitch;
	private bool jumpCharging;
	private bool armsHit;
	private bool grounded;
	
	// Position prediction
	private Vector3 lastPosition;
	private Vector3 currentVelocity;
	private Vector3 targetVelocity;
	
	public void Start()
	{
		// If the player isn't mine then store remote data
		if (!networkView.isMine)
		{
			StartCoroutine("ReceiveLoop");
		}
	}
	
	// Send and receive data
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			// A writer that isn't the owner sends back out the last values it received.
			if (networkView.isMine)
			{
				// Use real data
				position = transform.position;
				rotation = transform.eulerAngles.y;
				cameraPitch = myPlayerScript.cameraPitch;
				jumpCharging = myPlayerScript.jumpCharging;
				armsHit = myPlayerScript.armsHit;
				grounded = myPlayerScript.groundCast;
			}
			// The read branch must serialize the same fields in this same order.
			stream.Serialize(ref position);
			stream.Serialize(ref rotation);
			stream.Serialize(ref cameraPitch);
			stream.Serialize(ref jumpCharging);
			stream.Serialize(ref armsHit);
			stream.Serialize(ref grounded);
		}
		else if (!networkView.isMine)
		{
			lastPosition = position;
			stream.Serialize(ref position);
			stream.Serialize(ref rotation);
			stream.Serialize(ref cameraPitch);
			stream.Serialize(ref jumpCharging);
			stream.Serialize(ref armsHit);
			stream.Serialize(ref grounded);
			// The velocity is the shift between two packets, not per second; packets at z 0 then z
			// 0.5 give (0, 0, 0.5).
			targetVelocity = position - lastPosition;
		}
	}

	// Route remote data to main script			
	public IEnumerator ReceiveLoop()
	{
		float rate = Network.sendRate;
		float startTimer = 0;
		// For the first half second the transform snaps to the received values with zeroed
		// velocities instead of easing.
		while (startTimer < 0.5f)
		{
			startTimer += Time.deltaTime;
			transform.position = position;
			lastPosition = position;
			currentVelocity = Vector3.zero;
			targetVelocity = Vector3.zero;
			Vector3 startAngles = transform.eulerAngles;
			startAngles.y = rotation;
			transform.eulerAngles = startAngles;
			yield return null;
		}
		while (true)
		{
			// Predict
			var smoothing = Time.deltaTime * rate;
			currentVelocity = Vector3.Lerp(currentVelocity, targetVelocity, smoothing);
			transform.position = Vector3.Lerp(transform.position, position + currentVelocity, smoothing);
			float smoothedYaw = Mathf.LerpAngle(transform.eulerAngles.y, rotation, smoothing);
			Vector3 angles = transform.eulerAngles;
			angles.y = smoothedYaw;
			transform.eulerAngles = angles;
			myPlayerScript.cameraPitch = Mathf.LerpAngle(myPlayerScript.cameraPitch, cameraPitch, smoothing);
			myPlayerScript.jumpCharging = jumpCharging;
			myPlayerScript.armsHit = armsHit;
			myPlayerScript.groundCast = grounded;
			yield return null;
		}
	}
	
	// Teleport player to position and rotation
	public void Teleport(Vector3 telePos, Quaternion teleRot)
	{
		transform.position = telePos;
		position = telePos;
		lastPosition = telePos;
		currentVelocity = Vector3.zero;
		targetVelocity = Vector3.zero;
		transform.rotation = teleRot;
		rotation = teleRot.eulerAngles.y;
	}

	public void Main()
	{
	}
}
