/*
 * Supply pickup of fuel, granting 100, with a near-white GUI icon tint.
 */
using UnityEngine;

[System.Serializable]
public class Fuel : Supply{
	public Fuel(){
		name = "Jerry Can";
		getSound = "fuel_get";
		color = new Color(0.9f, 0.9f, 0.9f, 1);
		amount = 100;
	}
}
