/*
 * Upgrade item that sets one use sound and one use animation, with no stop sound and an amount of
 * 1.
 */
using UnityEngine;

[System.Serializable]
public class Ejector : Upgrade{
	public Ejector(){
		name = "Pneumatic Ejector Seat";
		icon = "icon_upgrade_ejector";
		useSounds[0] = "ejector_use";
		useAnimations[0] = "ejector_use";
		amount = 1;
	}
}
