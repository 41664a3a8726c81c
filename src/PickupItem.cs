/*
 * A server-side pickup pad that gives a touching player a random item of its pickupType, then
 * tells every peer through the level script to disable it. The visible object spins and bobs each
 * frame. DisableComponents and EnableComponents swap it with the spent object and its particle
 * effect.
 */
using System;
using UnityEngine;

[Serializable]
public class PickupItem : MonoBehaviour
{
	public GameObject enabledObject;

	public GameObject disabledObject;

	public ParticleSystem disabledParticle;

	private string itemType;

	public int pickupType;

	public int myId;

	public PickupItem()
	{
		itemType = string.Empty;
	}

	public virtual void Start()
	{
		if (Network.isServer)
		{
			EnableCollider();
		}
	}

	public virtual void Update()
	{
		enabledObject.transform.Rotate(0f, 5f * Time.deltaTime, 0f, Space.World);
		// The bob is applied as a translation each frame, so its height drifts; the enable and
		// disable methods reset local y to 0.
		float bob = Mathf.Sin(Time.time - 0.1f) * 0.1f;
		enabledObject.transform.Translate(0f, bob * Time.deltaTime, 0f, Space.Self);
	}

	public virtual void Get(Collider other)
	{
		if ((bool)other.attachedRigidbody && (bool)(Player)other.attachedRigidbody.GetComponent(typeof(Player)))
		{
			Player player = (Player)other.attachedRigidbody.GetComponent(typeof(Player));
			if (player.disableItemPickup)
			{
				return;
			}
			// Starts from a random item for this pickup type; type 3 then overrides it when the
			// player runs low.
			itemType = Global.RandomItem(pickupType);
			if (pickupType == 3)
			{
				// Fuel is checked first: a player under 40 fuel gets Fuel even if health is also
				// low; otherwise a player under 40 health gets Health.
				if (!(player.fuel >= 40))
				{
					itemType = "Fuel";
				}
				else if (player.health < 40)
				{
					itemType = "Health";
				}
			}
			// The item goes to the player's own view on every peer, then the pad is disabled by
			// its myId.
			other.attachedRigidbody.networkView.RPC("GetItem", RPCMode.All, itemType, pickupType, true);
			Global.ReturnLevelScript().networkView.RPC("DisablePickup", RPCMode.All, myId);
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
		Vector3 enabledPosition = enabledObject.transform.localPosition;
		enabledPosition.y = 0f;
		enabledObject.transform.localPosition = enabledPosition;
		Vector3 disabledPosition = disabledObject.transform.localPosition;
		disabledPosition.y = 0f;
		disabledObject.transform.localPosition = disabledPosition;
		enabledObject.SetActive(false);
		disabledObject.SetActive(true);
		disabledParticle.Play();
		enabled = false;
	}

	public virtual void EnableComponents()
	{
		Vector3 enabledPosition = enabledObject.transform.localPosition;
		enabledPosition.y = 0f;
		enabledObject.transform.localPosition = enabledPosition;
		Vector3 disabledPosition = disabledObject.transform.localPosition;
		disabledPosition.y = 0f;
		disabledObject.transform.localPosition = disabledPosition;
		enabled = true;
		disabledParticle.Stop();
		enabledObject.SetActive(true);
		disabledObject.SetActive(false);
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (Network.isServer)
		{
			Get(other);
		}
	}
}
