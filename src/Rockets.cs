/*
 * Configures a ten-shot area weapon with radius 4 and damage 20. Compared with Missiles, it has
 * more ammo but lower damage.
 */
using System;

[Serializable]
public class Rockets : Weapon
{ 
	public Rockets()
	{ 
		name = "Albatross Dumbfire Rockets";
		fireRate = 1f;
		damage = 20;
		radius = 4f;
		damageType = 2;
		maxAmmo = 10;
		ammo = 10;
		icon = "icon_weapon_rockets";
		useSounds[0] = "rockets_fire";
		useSounds[1] = "rockets_fly";
		useSounds[2] = "rockets_explode";
		useAnimations[0] = "rockets_active";
		useAnimations[1] = "rockets_explode";
	}    
}
