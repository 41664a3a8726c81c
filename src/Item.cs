using UnityEngine;

[System.Serializable]
public class Item{
	public string name = "None"; //The name of this item, when you're carrying it. 
	public string icon = "icon_blank"; //The icon of this item.
	public GameObject worldModel; //The model you spawn near the player when they drop this item. 
	public Color color = Color.white; //The color of the GUI icon.
	public float fireRate; //The refire rate of the item.
	public string[] useAnimations = new string[4] {"None", "None", "None", "None"}; //What animation should the player hands be playing while using this item.
	public string[] useSounds = new string[4] {"silence", "silence", "silence", "silence"}; //What sound should the item play while the player is using it.
	public string getSound = "silence"; //What sound does this item play on pickup?
	
	/// <summary>
	/// Returns the direct parent class. For Ammo this is Supply, and for Armor it is Upgrade.
	/// </summary>
	public virtual System.Type SuperType(){
		return this.GetType().BaseType;
	}
}
