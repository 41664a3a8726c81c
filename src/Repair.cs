/*
 * An upgrade with amount 50, plus its own name, icon, sound and animation.
 */
using System;
using UnityEngine;

[Serializable]
public class Repair : Upgrade
{ 
	public Repair()
	{ 
		name = "Handi-Lad Quick Patch";
		icon = "icon_upgrade_repair";
		useSounds[0] = "repair_use";
		useAnimations[0] = "repair_use";
		
		amount = 50;
	}  
}
