/*
 * Base class for upgrades: adds amount and sets the pickup sound and a purple color.
 */
using System;
using UnityEngine;

[Serializable]
public class Upgrade : Item
{ 
	public int amount = 0;
	public Upgrade()
	{ 
		getSound = "pickup_upgrade";
		color = new Color(0.75f, 0f, 1f, 1f);
	}  
}
