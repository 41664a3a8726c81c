/*
 * Upgrade item that sets a use sound and a use animation, with no stop sound and an amount of 25.
 */
using UnityEngine;

[System.Serializable]
public class FuelTank : Upgrade{
	public FuelTank(){
		name = "Auxiliary Fuel Tank";
		icon = "icon_upgrade_fueltank";
		useSounds[0] = "fueltank_use";
		useAnimations[0] = "fueltank_use";
		amount = 25;
	}
}
