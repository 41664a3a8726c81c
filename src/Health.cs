/*
 * Supply pickup of health, granting 30, with a red GUI icon tint.
 */
using UnityEngine;

[System.Serializable]
public class Health : Supply{
	public Health(){
		name = "Wrench";
		getSound = "health_get";
		color = new Color(1f, 0f, 0.2f, 1f);
		amount = 30;
	}
}
