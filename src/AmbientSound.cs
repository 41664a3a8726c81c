using UnityEngine;

[System.Serializable]
public class AmbientSound : MonoBehaviour{
	public AudioClip sound; //Which sound will this node play.
	public GameObject renderObject;
	public virtual void Awake(){
		// The marker object is shown only in the level editor.
		if(Application.loadedLevelName == "leveleditor") renderObject.SetActive(true);
	}
}
