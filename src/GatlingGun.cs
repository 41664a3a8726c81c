/*
 * Sets up the fastest-cycling weapon here, with fireRate 0.125, damage 3, spread 0.03 and 100
 * rounds.
 */
using System;

[Serializable]
public class GatlingGun : Weapon
{ 
	public GatlingGun()
	{ 
		name = "Bertha Gatling Cannon";
		fireRate = 0.125f;
		damage = 3;
		spread = 0.03f;
		damageType = 1;
		maxAmmo = 100;
		ammo = 100;
		icon = "icon_weapon_gatlinggun";
		useSounds[0] = "gatlinggun_fire";
		useAnimations[0] = "gatlinggun_fire";
	}  
}
