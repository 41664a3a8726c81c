/*
 * Empty-hardpoint upgrade whose use sound is "silence" and whose animation is "None", with the
 * amount left unset.
 */
using UnityEngine;

[System.Serializable]
public class NoUpgrade : Upgrade{
	public NoUpgrade(){
		name = "Empty Hardpoint";
		icon = "icon_upgrade_none";
		useSounds[0] = "silence";
		useAnimations[0] = "None";
	}
}
