/*
 * Configures a five-round weapon with the slowest fireRate (2) and the tightest spread (0.005)
 * listed here.
 */
using System;

[Serializable]
public class RailGun : Weapon
{ 
	public RailGun()
	{ 
		name = "8.6 Gigavolt Rail Driver";
		fireRate = 2f;
		damage = 60;
		spread = 0.005f;
		damageType = 1;
		maxAmmo = 5;
		ammo = 5;
		icon = "icon_weapon_railgun";
		useSounds[0] = "railgun_fire";
		useAnimations[0] = "railgun_fire";
	}  
}
