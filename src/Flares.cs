/*
 * Upgrade item that sets only a use sound and a use animation, with an amount of 3.
 */
using UnityEngine;

[System.Serializable]
public class Flares : Upgrade{
	public Flares(){
		name = "High-Heat Phosphor Countermeasure";
		icon = "icon_upgrade_flares";
		useSounds[0] = "flares_use";
		useAnimations[0] = "flares_use";
		amount = 3;
	}
}
