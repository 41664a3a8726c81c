/*
 * Supply pickup of main gun rounds, granting 100, with a cyan-blue GUI icon tint.
 */
using UnityEngine;

[System.Serializable]
public class Ammo : Supply{
	public Ammo(){
		name = "Main Gun Rounds";
		getSound = "ammo_get";
		color = new Color(0f, .75f, 1f, 1);
		amount = 100;
	}
}
