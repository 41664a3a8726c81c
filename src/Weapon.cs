/*
 * Base class for weapons: its constructor sets the pickup sound and an orange color before each
 * subclass constructor fills in the stats.
 */
using System;
using UnityEngine;

[Serializable]
public class Weapon : Item
{
	public int damage = 0;
	public float spread = 0;
	public float radius = 0;
	public int damageType = 0;
	public int maxAmmo = 0;
	public int ammo = 0;
	public bool firing;
	public float test = 0;
	
	public Weapon()
	{
		getSound = "pickup_weapon";
		color = new Color (1f, 0.5f, 0f, 1f);
	}
}
