/*
 * Configures a 75-round spread weapon with damage 7 and fireRate 0.33. Both values lie between
 * those of MachineGun and Laser.
 */
using System;

[Serializable]
public class HeavyMachineGun : Weapon
{ 
	public HeavyMachineGun()
	{ 
		name = "Mallard Heavy Repeater";
		fireRate = 0.33f;
		damage = 7;
		spread = 0.02f;
		damageType = 1;
		maxAmmo = 75;
		ammo = 75;
		icon = "icon_weapon_heavymachinegun";
		useSounds[0] = "heavymachinegun_fire";
		useAnimations[0] = "heavymachinegun_fire";
	}  
}
