using UnityEngine;

[System.Serializable]
public class Key{
	public string name; //What's the name attached to this keycode? 
	public KeyCode code; //What is the keycode?
	
	/// <summary>
	/// Pairs a display name with a bindable KeyCode.
	/// </summary>
	public Key(string myName, KeyCode myCode){
		name = myName;
		code = myCode;
	}
}
