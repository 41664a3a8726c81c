/*
 * Configures a 120-round spread weapon with damage 4 and fireRate 0.15. This is the largest ammo
 * pool among these weapons.
 */
using System;

[Serializable]
public class MachineGun : Weapon
{ 
	public MachineGun()
	{ 
		name = "Wulfe Auto-Cannon";
		fireRate = 0.15f;
		damage = 4;
		spread = 0.02f;
		damageType = 1;
		maxAmmo = 120;
		ammo = 120;
		icon = "icon_weapon_machinegun";
		useSounds[0] = "machinegun_fire";
		useAnimations[0] = "machinegun_fire";
	}  
}
