using UnityEngine;

[System.Serializable]
public class CameraMenu : MonoBehaviour{
	private Vector3 posTarget;
	private Quaternion rotTarget;
	private Vector3 velocity = Vector3.zero;
	[System.NonSerialized]
	public static Transform cameraRoot; //The empty that the Main Camera should be following in the current menu. 
	[System.NonSerialized]
	public static float shakeSpeed = 2; //How much the Camera shakes...
	[System.NonSerialized]
	public static float shakeRadius = 2.5f; //How far away each shake is from the intended position. 
	public Transform nextRoot; //The empty that we'll be following after a transition is over. 
	
	public virtual void Start(){
		// Until SwitchToNextRoot runs, the root is the camera itself, so it shakes around its own moving
		// position.
		cameraRoot = Camera.main.transform;
		//Calls the function SwitchToNextRoot after 3 seconds.
		Invoke("SwitchToNextRoot", 3f);
	}
	
	public virtual void Update(){
		posTarget = cameraRoot.position + (Random.insideUnitSphere * shakeRadius);
		rotTarget = cameraRoot.rotation;
		// shakeSpeed is used as the SmoothDamp smoothing time, so a larger value gives slower,
		// softer drift.
		Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, posTarget, ref velocity, shakeSpeed);
		// Rotates at most 5 degrees per frame, so the rate depends on frame rate.
		Camera.main.transform.rotation = Quaternion.RotateTowards(Camera.main.transform.rotation, rotTarget, 5);
	}

	//Switches the camera over to the next root.
	public virtual void SwitchToNextRoot(){
		cameraRoot = nextRoot;
	}
}
