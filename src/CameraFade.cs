using UnityEngine;

[System.Serializable]
public class CameraFade : MonoBehaviour{
	private float currentFade = 1f; //Current faded state. 
	public Texture2D blackTexture; //The texture to be displayed. 
	[System.NonSerialized]
	public static float fadeTime = 3f; //Speed of fade. 
	[System.NonSerialized]
	
	public static float targetFade = 1f; //Original state. 
	private AudioListener myListener;
	private Rect fadeRect;
	public bool fadeInAutomatically;

	//While this script is used for level changes, it can also be used normally. 
	//Set the texture to a black texture, and the Camera's AudioListener to off at beginning of round. 
	//When the round is over, set the AudioListener enabled to false, and call FadeOut. 
	public virtual void OnLevelWasLoaded(){
		currentFade = 1;
		// Padded 10 pixels beyond the screen edges so there are no gaps at the borders. Set only
		// on level load, so a window resize will not refit it.
		fadeRect = new Rect(-10, -10, Screen.width + 10, Screen.height + 10);
		if(fadeInAutomatically) FadeIn(1);
	}

	//Simple Update function.
	public virtual void Update(){
		// Moves at 1/fadeTime per second, so a complete 0 to 1 fade lasts fadeTime seconds. A
		// fadeTime of zero would divide by zero.
		currentFade = Mathf.MoveTowards(currentFade, targetFade, Time.deltaTime * (1 / fadeTime));
	}

	//A OnGUI function is used as GUI/fade surface, rather than a GUI texture, because Unity is dumb, and randomly flips GUI textures temporarily, for undetermined reasons.
	public virtual void OnGUI(){
		//We control the depth to keep it beneath the GUI. Otherwise, the UI would launch BEFORE this fade in function would be finished. 
		GUI.depth = -2;
		GUI.color = new Color(0, 0, 0, currentFade);
		GUI.DrawTexture(fadeRect, blackTexture);
	}

	//A quick wrapper for setting the Fade speed and faded state simultaneously.
	//You can either use this to fade back in to the level or to fade L33t h@ck0rs out to main menu.
	public static void FadeOut(float myFadeTime){
		// Static, so every CameraFade shares one state and the latest call wins.
		fadeTime = myFadeTime;
		targetFade = 1f;
	}
	public static void FadeIn(float myFadeTime){
		fadeTime = myFadeTime;
		targetFade = 0f;
	}
}
