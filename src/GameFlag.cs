/*
 * Runs one capture-the-flag flag. The server detects pickups through the trigger and Get, then
 * announces each state change (GetFlag, DropFlag, MoveFlag, ReturnFlag) as an RPC on the level
 * script's network view, so peers update the flag through those calls. After a drop the flag can
 * get a temporary physics rigidbody, which SleepTest removes once it settles. A TimeOut scheduled
 * by Drop sends the flag home unless a new pickup cancels it first. Spin and Indicator are
 * client-side visuals, and the audio source's velocity mode follows whether a rigidbody is
 * present.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class GameFlag : MonoBehaviour
{
	public Transform anemometer;

	public Transform rotator;

	[HideInInspector]
	public NetworkViewID carrier;

	[HideInInspector]
	public NetworkViewID lastCarrier;

	public int myId;

	public int team;

	public AudioSource flagAudio;

	[HideInInspector]
	public Vector3 startPos;

	[HideInInspector]
	public Quaternion startRot;

	public GameObject flagLight;

	public Collider worldCollider;

	public AudioClip[] sounds;

	private float lastDropTime;

	private float lastGetTime;

	/// <summary>
	/// Seconds after a drop during which the last carrier cannot take the flag back.
	/// </summary>
	private float dropInterval = 1f;

	private float lastCollideTime;

	public Transform indicator;

	public Transform quad;

	public virtual void Start()
	{
		if ((bool)flagAudio)
		{
			flagAudio.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
		}
		if (Network.isServer)
		{
			startPos = transform.position;
			startRot = transform.rotation;
			GetComponent<Collider>().enabled = true;
		}
		// Stopping first keeps a repeated Start call from running two Spin loops at once.
		StopCoroutine("Spin");
		StartCoroutine("Spin");
	}

	public virtual IEnumerator Spin()
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			yield break;
		}
		// A random 0 to 2 second delay keeps several flags from starting their audio and spin in
		// step.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 2f));
		if ((bool)flagAudio)
		{
			flagAudio.Play();
		}
		while (true)
		{
			anemometer.Rotate(0f, 0f, 10f, Space.Self);
			// Sway is half the sine of time, applied in degrees per fixed step, so the rotator
			// rocks back and forth instead of turning full circles.
			float sway = Mathf.Sin(Time.time - 30f) * 0.5f;
			rotator.Rotate(0f, 0f, sway, Space.Self);
			yield return new WaitForFixedUpdate();
		}
	}

	public virtual void Get(Collider other)
	{
		bool canTake;
		// Pickup needs a free flag and a living Player on the touching rigidbody; the checks below
		// can still veto it.
		if (carrier == NetworkViewID.unassigned && (bool)other.attachedRigidbody && ((bool)(Player)other.attachedRigidbody.GetComponent(typeof(Player)) && !((Player)other.attachedRigidbody.GetComponent(typeof(Player))).dead))
		{
			canTake = true;
			if (!(Time.time - lastGetTime >= 0.5f))
			{
				canTake = false;
			}
			// A team may not take its own flag while it sits at home, but may touch it once it has
			// moved more than 0.1 units from its start.
			if (((Player)other.attachedRigidbody.GetComponent(typeof(Player))).teamNumber == team && !(Vector3.Distance(transform.position, startPos) > 0.1f))
			{
				canTake = false;
			}
			if (lastCarrier == other.attachedRigidbody.networkView.viewID && !(Time.time - lastDropTime >= dropInterval))
			{
				canTake = false;
			}
			if (!canTake)
			{
				return;
			}
			bool alreadyCarrying = default(bool);
			// A player may carry only one flag, so every flag in Level.flags is scanned for this
			// carrier's view ID.
			GameObject[] flags = Level.flags;
			int i = 0;
			int count = flags.Length;
			while (i < count)
			{
				if (((GameFlag)flags[i].GetComponent(typeof(GameFlag))).carrier == other.attachedRigidbody.networkView.viewID)
				{
					alreadyCarrying = true;
				}
				i++;
			}
			if (!alreadyCarrying)
			{
				lastGetTime = Time.time;
				// Kinematic with no gravity, so the flag does not fall while it is carried.
				EnableRigidbody(false);
				carrier = other.attachedRigidbody.networkView.viewID;
				lastCarrier = carrier;
				// A pickup cancels any pending return scheduled by Drop.
				CancelTimeOut();
				Global.ReturnLevelScript().networkView.RPC("GetFlag", RPCMode.All, myId, carrier);
			}
			else
			{
				Debug.Log(RuntimeServices.op_Addition(((Player)other.attachedRigidbody.GetComponent(typeof(Player))).playerName, " tried to get a flag but already had one."));
			}
		}
	}

	public virtual void CancelTimeOut()
	{
		CancelInvoke("TimeOut");
	}

	public virtual void Drop(Vector3 playerVelocity)
	{
		if (Network.isServer)
		{
			// Server only; needs carrier to resolve to an existing network view.
			GameObject carrierObject = NetworkView.Find(carrier).gameObject;
			DisableCollider();
			// The flag drops half a unit above the carrier and keeps only the carrier's yaw, so it
			// lands upright.
			Vector3 position = carrierObject.transform.position + new Vector3(0f, 0.5f, 0f);
			Quaternion rotation = Quaternion.Euler(0f, carrierObject.transform.eulerAngles.y, 0f);
			lastDropTime = Time.time;
			Global.ReturnLevelScript().networkView.RPC("DropFlag", RPCMode.All, myId, position, rotation, playerVelocity);
			EnableCollider();
			// Unless Get calls CancelTimeOut first, TimeOut returns the flag home after
			// Global.flagTimeOut seconds.
			Invoke("TimeOut", Global.flagTimeOut);
		}
	}

	public virtual void DisableCollider()
	{
		GetComponent<Collider>().enabled = false;
	}

	public virtual void EnableCollider()
	{
		GetComponent<Collider>().enabled = true;
	}

	public virtual void DisableComponents()
	{
		Renderer[] renderers = Global.GetRenderers(gameObject);
		int i = 0;
		int count = renderers.Length;
		while (i < count)
		{
			renderers[i].enabled = false;
			i++;
		}
		flagAudio.gameObject.SetActive(false);
		flagLight.SetActive(false);
		// Disabling the component does not stop coroutines that are already running.
		enabled = false;
	}

	public virtual void EnableComponents()
	{
		enabled = true;
		flagAudio.gameObject.SetActive(true);
		flagLight.SetActive(true);
		Renderer[] renderers = Global.GetRenderers(gameObject);
		int i = 0;
		int count = renderers.Length;
		while (i < count)
		{
			renderers[i].enabled = true;
			i++;
		}
	}

	public virtual void EnableRigidbody(bool usePhysics)
	{
		// Dynamic velocity mode lets the audio follow the moving rigidbody; DisableRigidbody
		// restores Fixed.
		flagAudio.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		if (!(bool)(Rigidbody)GetComponent(typeof(Rigidbody)))
		{
			gameObject.AddComponent(typeof(Rigidbody));
		}
		// usePhysics false gives a kinematic flag; true lets it fall, enables the world collider
		// and starts SleepTest to detect when it settles.
		GetComponent<Rigidbody>().isKinematic = !usePhysics;
		GetComponent<Rigidbody>().useGravity = usePhysics;
		GetComponent<Rigidbody>().freezeRotation = true;
		if (usePhysics)
		{
			worldCollider.enabled = true;
			StartCoroutine("SleepTest");
		}
	}

	public virtual void DisableRigidbody()
	{
		flagAudio.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
		StopCoroutine("SleepTest");
		worldCollider.enabled = false;
		if ((bool)(Rigidbody)GetComponent(typeof(Rigidbody)))
		{
			UnityEngine.Object.Destroy(GetComponent<Rigidbody>());
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (Network.isServer)
		{
			Get(other);
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		// sounds[2] plays only if more than half a second passed since the previous collision and
		// the contact lies within 0.4 units of the flag's pivot; lastCollideTime updates on every
		// collision, so a flag hitting things more often than every 0.5 s stays silent.
		if (!(Time.time - lastCollideTime <= 0.5f))
		{
			float distance = Vector3.Distance(collision.contacts[0].point, transform.position);
			if (!(distance > 0.4f))
			{
				FlagAudio(2);
			}
		}
		lastCollideTime = Time.time;
	}

	public virtual IEnumerator SleepTest()
	{
		// Polls every 0.1 s until the physics engine puts the rigidbody to sleep.
		while (!GetComponent<Rigidbody>().IsSleeping())
		{
			yield return new WaitForSeconds(0.1f);
		}
		DisableRigidbody();
		if (Network.isServer)
		{
			// The server then broadcasts the settled pose so all peers agree on where the flag
			// came to rest.
			Global.ReturnLevelScript().networkView.RPC("MoveFlag", RPCMode.All, myId, transform.position, transform.rotation);
		}
		StopCoroutine("SleepTest");
	}

	public virtual void TimeOut()
	{
		if (Network.isServer)
		{
			Debug.Log("Flag timed out.");
			// Sends the flag back to its start pose with an empty name as the returner.
			Global.ReturnLevelScript().networkView.RPC("ReturnFlag", RPCMode.All, myId, startPos, startRot, string.Empty);
		}
	}

	public virtual void FlagAudio(int soundIndex)
	{
		if (flagAudio.enabled)
		{
			// soundIndex must lie within sounds; nothing plays while the audio source is disabled.
			flagAudio.PlayOneShot(sounds[soundIndex], flagAudio.volume);
		}
	}

	public virtual void StartIndicator()
	{
		StopCoroutine("Indicator");
		StartCoroutine("Indicator");
	}

	public virtual IEnumerator Indicator()
	{
		indicator.gameObject.SetActive(true);
		quad.gameObject.SetActive(true);
		while (true)
		{
			Vector3 position = Camera.main.transform.position;
			float distance = Vector3.Distance(position, quad.position);
			indicator.LookAt(position);
			// Example: at 20 units the scale is 1.8, so the marker keeps a roughly constant size
			// on screen.
			float scale = distance * 0.09f;
			quad.localScale = new Vector3(scale, scale, scale);
			// Alpha is 0 within 8 units, 0.5 at 9 and fully opaque from 10 units on, hiding the
			// marker when the camera is close; this loop runs until the coroutine is stopped.
			float alpha = Mathf.Clamp01(distance * 0.5f - 4f);
			Color color = quad.GetComponent<Renderer>().material.color;
			color.a = alpha;
			quad.GetComponent<Renderer>().material.color = color;
			yield return null;
		}
	}
}
