/*
 * A trigger zone where, on the server, any entering rigidbody that carries a Player component gets
 * that player resupplied.
 */
using System;
using UnityEngine;

[Serializable]
public class ResupplyArea : MonoBehaviour
{
	public virtual void OnTriggerEnter(Collider other)
	{
		if (Network.isServer && (bool)other.attachedRigidbody && (bool)(Player)other.attachedRigidbody.GetComponent(typeof(Player)))
		{
			((Player)other.attachedRigidbody.GetComponent(typeof(Player))).Resupply();
		}
	}
}
