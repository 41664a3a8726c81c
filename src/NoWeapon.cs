/*
 * An empty slot with zero damage and ammo; damageType stays at the base value 0.
 */
using System;

[Serializable]
public class NoWeapon : Weapon
{ 
	public NoWeapon()
	{ 
		name = "Empty Hardpoint";
		fireRate = 0.5f;
		damage = 0;
		maxAmmo = 0;
		ammo = 0;
		icon = "icon_weapon_none";
		useSounds[0] = "silence";
		useAnimations[0] = "None";
	}     
}
