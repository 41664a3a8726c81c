/*
 * Configures a 12-round spread weapon with damage 30, fireRate 0.9 and spread 0.025.
 */
using System;

[Serializable]
public class Laser : Weapon
{ 
	public Laser()
	{ 
		name = "Ruby Anti-Aircraft Laser";
		fireRate = 0.9f;
		damage = 30;
		spread = 0.025f;
		damageType = 1;
		maxAmmo = 12;
		ammo = 12;
		icon = "icon_weapon_laser";
		useSounds[0] = "laser_fire";
		useAnimations[0] = "laser_fire";
	}  
}
