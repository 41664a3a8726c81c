using UnityEngine;

//Becomes ammo/fuel/health class quite simply.
[System.Serializable]
public class Supply : Item{
	/// <summary>
	/// The quantity each pickup gives. Set in each subclass's constructor.
	/// </summary>
	public int amount; //The amount of ammo/fuel/health this item will provide the user once gotten.
}
