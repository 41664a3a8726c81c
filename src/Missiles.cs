/*
 * Configures a two-shot area weapon with radius 4 and damage 30. Its four sound slots and three
 * animation slots are the most of any weapon here.
 */
using System;

[Serializable]
public class Missiles : Weapon
{ 
	public Missiles()
	{ 
		name = "Hellshrike Guided Missiles";
		fireRate = 1f;
		damage = 30;
		radius = 4f;
		damageType = 2;
		maxAmmo = 2;
		ammo = 2;		  
		icon = "icon_weapon_missiles";
		useSounds[0] = "missiles_targeting";
		useSounds[1] = "missiles_fire";
		useSounds[2] = "missiles_fly";
		useSounds[3] = "missiles_explode";
		useAnimations[0] = "missiles_target";
		useAnimations[1] = "missiles_active";
		useAnimations[2] = "missiles_explode";
	}     
}
