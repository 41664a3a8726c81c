/*
 * Upgrade item that sets a use and a stop-use sound, a use animation and an amount of 1.
 */
using UnityEngine;

[System.Serializable]
public class Armor : Upgrade{
	public Armor(){
		name = "Titanium Cladding";
		icon = "icon_upgrade_armor";
		useSounds[0] = "armor_use";
		useSounds[1] = "armor_stopuse";
		useAnimations[0] = "armor_use";
		amount = 1;
	}
}
