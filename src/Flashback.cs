/*
 * Upgrade item that sets a use and a stop-use sound and a use animation, and leaves the amount as
 * the base constructor sets it.
 */
using UnityEngine;

[System.Serializable]
public class FlashBack : Upgrade{
	public FlashBack(){
		name = "Flashback";
		icon = "icon_upgrade_flashback";
		useSounds[0] = "flashback_use";
		useSounds[1] = "flashback_stopuse";
		useAnimations[0] = "flashback_use";
	}
}
