/*
 * Synchronises a spectator's position, yaw and camera pitch over the network. The owner writes
 * these values in OnSerializeNetworkView. Remote copies read them and take a per-packet velocity
 * from the change in position. ReceiveLoop then eases the transform and the Spectator's
 * cameraPitch toward the received state each frame. Teleport resets every shared field, so the
 * easing starts from the new pose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SpectatorSerialized : MonoBehaviour
{
	public Spectator mySpectatorScript;
	private Vector3 position;
	private float rotation;
	private float cameraPitch;
	private Vector3 lastPosition;
	/// <summary>
	/// targetVelocity is the position change between the last two packets, not a per-second rate.
	/// currentVelocity eases toward it and is added to the received position as a lead.
	/// </summary>
	private Vector3 currentVelocity;
	private Vector3 targetVelocity;
	
	public virtual void Start()
	{
		if (!networkView.isMine)
		{
			StartCoroutine("ReceiveLoop");
		}
	}
	
	public virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			if (networkView.isMine)
			{
				position = transform.position;
				rotation = transform.eulerAngles.y;
				cameraPitch = mySpectatorScript.cameraPitch;
			}
			//write
			stream.Serialize(ref position);
			stream.Serialize(ref rotation);
			stream.Serialize(ref cameraPitch);
		}
		else
		{
			if (!networkView.isMine)
			{
				//previous position
				lastPosition = position;
				//read position and rotation
				stream.Serialize(ref position);
				stream.Serialize(ref rotation);
				stream.Serialize(ref cameraPitch);
				// For example, a previous position of (0,0,0) and a new one of (1,0,0) give
				// (1,0,0), so the copy is pulled toward (2,0,0).
				targetVelocity = position - lastPosition;
			}
		}
	}
	
	public virtual IEnumerator ReceiveLoop()
	{
		var rate = Network.sendRate;
		//wait until we're ready to go
		float startTimer = 0;
		// For the first half second the copy snaps to the received pose and clears its velocities,
		// so it does not glide in from where it spawned.
		while (startTimer < 0.5f)
		{
			startTimer += Time.deltaTime;
			transform.position = position;
			lastPosition = position;
			currentVelocity = new Vector3(0.0f,0.0f,0.0f);
			targetVelocity = new Vector3(0.0f,0.0f,0.0f);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x,rotation,transform.eulerAngles.z);
			yield return null;
		}
		
		while(true)
		{
			// For example, a send rate of 15 at 60 frames per second gives 0.25 per frame.
			var smoothing = Time.deltaTime*rate;
			currentVelocity = Vector3.Lerp(currentVelocity, targetVelocity, smoothing);
			transform.position = Vector3.Lerp(transform.position, position + currentVelocity, smoothing);
			// LerpAngle takes the short way around, so going from 350 to 10 degrees passes through
			// 0.
			transform.eulerAngles = new Vector3(transform.eulerAngles.x,Mathf.LerpAngle(transform.eulerAngles.y, rotation, smoothing),transform.eulerAngles.z);
			//camera y movement
			mySpectatorScript.cameraPitch = Mathf.LerpAngle(mySpectatorScript.cameraPitch, cameraPitch, smoothing);
			yield return null;
		}
	}
	
	public virtual void Teleport(Vector3 telePos, Quaternion teleRot)
	{
		transform.position = telePos;
		// Resetting position and lastPosition keeps ReceiveLoop and the next packet's velocity
		// from pulling the copy back toward its old spot.
		position = telePos;
		lastPosition = telePos;
		currentVelocity = new Vector3(0,0,0);
		targetVelocity = new Vector3(0,0,0);
		transform.rotation = teleRot;
		rotation = teleRot.eulerAngles.y;
	}
}
