using UnityEngine;

[System.Serializable]
public class Intro : MonoBehaviour 
{
	//Variables
	
	public GameObject logo;
	float rotAmount;
	public float sceneTime;
	
	public float cameraFadeTime;
	
	float startRot;
	
	public void Start ()
	{
		startRot = logo.transform.rotation.eulerAngles.y;
		Invoke ("LoadNextScene", sceneTime);
		CameraFade.FadeIn (cameraFadeTime);
		// Fade-out starts cameraFadeTime before the scene loads. With sceneTime 5 and
		// cameraFadeTime 1, it starts at 4 seconds.
		Invoke ("FadeOut", sceneTime - cameraFadeTime);
	}
	
	public void Update ()
	{
		var y = Mathf.LerpAngle (startRot, -startRot, rotAmount);
		var rotation = logo.transform.rotation;
		var euler = rotation.eulerAngles;
		euler.y = y;
		rotation.eulerAngles = euler;
		logo.transform.rotation = rotation;
		// rotAmount reaches 1 after sceneTime seconds, so the logo swings from startRot to
		// -startRot over the scene.
		rotAmount += Time.deltaTime / sceneTime;
		if (Input.anyKeyDown)
		{
			// Cancelled so a key press does not load the main menu a second time.
			CancelInvoke ("LoadNextScene");
			CancelInvoke ("FadeOut");
			LoadNextScene ();
		}
	}
	
	public void LoadNextScene ()
	{
		Global.LoadLevel ("mainmenu"); //Goes to the main menu when the scene time has finished
	}
	
	public void FadeOut ()
	{
		CameraFade.FadeOut (cameraFadeTime); //Fades out the screen before the scene has ended
	}
}
