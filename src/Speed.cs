/*
 * An upgrade with amount 2, two sound slots and one animation slot.
 */
using System;
using UnityEngine;

[Serializable]
public class Speed : Upgrade
{ 
	public Speed()
	{ 
		name = "Hyperlaminar Turboprop";
		icon = "icon_upgrade_speed";
		useSounds[0] = "speed_use";
		useSounds[1] = "speed_stopuse";
		useAnimations[0] = "speed_use";
		
		amount = 2;
	}  
}
