/*
 * Configures a four-shot weapon with area radius 5 and damage 80. It fills three sound slots and
 * two animation slots.
 */
using System;

[Serializable]
public class Bombs : Weapon
{ 
	public Bombs()
	{ 
		name = "Pressure-Detonated Payload";
		fireRate = 1f;
		damage = 80;
		radius = 5f;
		damageType = 2;
		maxAmmo = 4;
		ammo = 4;
		icon = "icon_weapon_bombs";
		useSounds[0] = "bombs_arm";
		useSounds[1] = "bombs_fall";
		useSounds[2] = "bombs_explode";
		useAnimations[0] = "bombs_active";
		useAnimations[1] = "bombs_explode";
	}  
}
