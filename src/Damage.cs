/*
 * Upgrade item that sets a use and a stop-use sound, a use animation and an amount of 2.
 */
using UnityEngine;

[System.Serializable]
public class Damage : Upgrade{
	public Damage(){
		name = "High-Velocity Rounds";
		icon = "icon_upgrade_damage";
		useSounds[0] = "damage_use";
		useSounds[1] = "damage_stopuse";
		useAnimations[0] = "damage_use";
		amount = 2;
	}
}
