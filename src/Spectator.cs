/*
 * Flies a physics-driven spectator around and keeps it networked through Unity's legacy
 * NetworkView. On Start, a copy owned by another peer turns kinematic, plays its sound and
 * disables this script. The owning copy hides its own renderer, loads settings, sends its name to
 * every peer through the SetName RPC, and then starts three coroutines. GetInput writes key and
 * mouse state into shared fields each frame. Movement reads move and accelForce each physics step
 * and stores localVelocity. PlayerCamera reads mouseY and localVelocity to place the main camera,
 * so InitializeSettings must run before these coroutines to supply sensitivity and fieldOfView.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Rigidbody))]
public class Spectator : MonoBehaviour
{
	public AudioSource speaker;
	public Renderer spectatorRenderer;
	[HideInInspector] public string playerName;
	/// <summary>
	/// Each of these six fields is either 0 or 1, set in GetInput from whether its key is held.
	/// </summary>
	private float forward;
	private float backward;
	private float left;
	private float right;
	private float up;
	private float down;
	private Vector3 move;
	private float mouseX;
	private float mouseY;
	private bool fire1Down;
	private bool fire1Up;
	private bool fire2Down;
	private bool fire2Up;
	private bool fasterDown;
	private bool slowerDown;
	/// <summary>
	/// Applied each physics step as the negated velocity times this value, so it works as linear
	/// drag: with 2 and a velocity of (5,0,0), the added acceleration is (-10,0,0).
	/// </summary>
	public float brakeForce;
	/// <summary>
	/// Changed in steps of 4 by the plus and minus keys and held between 4 and 28.
	/// </summary>
	public float accelForce;
	/// <summary>
	/// Rigidbody velocity expressed in the spectator's own axes; its sideways x part feeds the
	/// camera roll.
	/// </summary>
	private Vector3 localVelocity;
	private float cameraDistance;
	private float cameraHeight;
	private float cameraPan;
	public Transform cameraTarget;
	/// <summary>
	/// Public because SpectatorAnimator reads it, and on remote copies SpectatorSerialized
	/// overwrites it.
	/// </summary>
	public float cameraPitch;
	public Transform playerCamera;
	private float sensitivity;
	private float fieldOfView;
	
	[RPC]
	public virtual void SetName(string myName) //name
	{
		playerName = myName;
	}
	
	public virtual void Start()
	{
		//audio
		speaker.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		//physics
		rigidbody.maxAngularVelocity = 10.0f;
		
		//check ownership
		if (!networkView.isMine)
		{
			//physics
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
			//audio
			speaker.Play();
			//scripts
			enabled = false;
		}
		else
		{
		
			//hide renderer
			spectatorRenderer.enabled = false;
			//initialize
			InitializeSettings();
			//broadcast name
			Broadcast();
			//player start
			PlayerStart();
		}
		
		//headless or dedicated
		if (Global.isDedicatedServer||Global.headless)
		{
			spectatorRenderer.enabled = false;
		}
	}
	
	public virtual void PlayerStart()
	{
		if (networkView.isMine)
		{
			// Stopping by name before starting keeps a repeated PlayerStart from running two
			// copies of each loop; the string form of StartCoroutine is what lets StopCoroutine
			// find them.
			StopCoroutine("GetInput");
			StopCoroutine("Movement");
			StopCoroutine("PlayerCamera");
            ResetInput();
			rigidbody.velocity = new Vector3(0,0,0);
			rigidbody.angularVelocity = new Vector3(0,0,0);
			StartCoroutine("GetInput");
			StartCoroutine("Movement");
			StartCoroutine("PlayerCamera");
		}
	}
	
	[RPC]
	public virtual void Broadcast()
	{
		if (networkView.isMine)
		{
			// RPCMode.All includes the sender, so the owner's own playerName is set as well.
			networkView.RPC("SetName", RPCMode.All, new object[]
				{
					PlayerInfo.playerName
				});
		}
	}
	
	[RPC]
	public virtual void ForceBroadcast()
	{
		// RPC entry point that lets a peer ask for the name again; only the owner's copy actually
		// re-sends it.
		Broadcast();
	}
	
	public virtual IEnumerator GetInput()
	{
		while(true)
		{
			//directional keys
			forward = Input.GetKey(SettingsInfo.forwardKey.code) ? 1.0f : 0;
			backward = Input.GetKey(SettingsInfo.backwardKey.code) ? 1.0f : 0;
			left = Input.GetKey(SettingsInfo.leftKey.code) ? 1.0f : 0;
			right = Input.GetKey(SettingsInfo.rightKey.code) ? 1.0f : 0;
			up = Input.GetKey(SettingsInfo.upKey.code) ? 1.0f : 0;
			down = Input.GetKey(SettingsInfo.downKey.code) ? 1.0f : 0;
			//action keys
			fire1Down = Input.GetKeyDown(SettingsInfo.fire1Key.code);
			fire1Up = Input.GetKeyUp(SettingsInfo.fire1Key.code);
			fire2Down = Input.GetKeyDown(SettingsInfo.fire2Key.code);
			fire2Up = Input.GetKeyUp(SettingsInfo.fire2Key.code);
			// GetKeyDown is true only on the frame of the press, so each press changes accelForce
			// by exactly one step.
			fasterDown = Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus);
			slowerDown = Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.Underscore) || Input.GetKeyDown(KeyCode.KeypadMinus);
			//acceleration adjust
			if (fasterDown)
			{
				accelForce += 4;
				// For example, 28 + 4 = 32 is clamped back to 28.
				accelForce = Mathf.Clamp(accelForce, 4.0f, 28.0f);
			}
			if (slowerDown)
			{
				accelForce -= 4;
				accelForce = Mathf.Clamp(accelForce, 4.0f, 28.0f);
			}
			//mouse
			mouseX = Input.GetAxis("Mouse X")*sensitivity;
			mouseY = Input.GetAxis("Mouse Y")*sensitivity;
			//input conpensation
			move = Vector3.Normalize(new Vector3(right-left,up-down,forward-backward));
			//add right torque
			rigidbody.AddRelativeTorque(0, mouseX*3, 0, ForceMode.Acceleration);
			//loop
			yield return null;
		}
	}
	
	public virtual IEnumerator Movement()
	{
		while(true)
		{
			//add acceleration
			rigidbody.AddRelativeForce(move*accelForce, ForceMode.Acceleration);
			//add inverted brake force
			var brake = new Vector3(rigidbody.velocity.x,rigidbody.velocity.y,rigidbody.velocity.z) * -brakeForce;
			rigidbody.AddForce(brake, ForceMode.Acceleration);
			//local velocity
			localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
			//new physics frame
			yield return new WaitForFixedUpdate();
		}
	}
	
	public virtual IEnumerator PlayerCamera()
	{
		//get main camera
		playerCamera = Camera.main.transform;
		//reset parent to null
		playerCamera.parent = null;
		//camera loop
		while(true)
		{
			//pitch
			cameraPitch -= mouseY*0.1f;
			//ceiling
			cameraPitch = Mathf.Clamp(cameraPitch, -70, 70);
			//rotations
			cameraTarget.localRotation = Quaternion.Slerp(cameraTarget.localRotation, Quaternion.Euler(cameraPitch, 0, localVelocity.x + rigidbody.angularVelocity.y*2), Time.deltaTime*10);
			playerCamera.position = cameraTarget.position;
			playerCamera.rotation = cameraTarget.rotation;
			//pan
			playerCamera.position -= cameraTarget.forward*cameraDistance;
			playerCamera.position += cameraTarget.up*cameraHeight;
			//fov
			playerCamera.camera.fieldOfView = fieldOfView;
			//loop for
			yield return null;
		}
	}
	
	public virtual void DisableInput()
	{
		if (networkView.isMine)
		{
			// Clearing move first matters because Movement keeps running and would otherwise keep
			// pushing with the last keys held; with move at zero, only the brake acts.
			ResetInput();
			StopCoroutine("GetInput");
		}
	}
	
	public virtual void EnableInput()
	{
		if (networkView.isMine)
		{
			// Stopping first avoids running two GetInput loops if input is already enabled.
			StopCoroutine("GetInput");
			ResetInput();
			StartCoroutine("GetInput");
		}
	}
	
	public virtual void ResetInput()
	{
		//keys
		forward = 0;
		backward = 0;
		right = 0;
		left = 0;
		up = 0;
		down = 0;
		// Movement reads move, not the individual key fields, so move has to be cleared as well.
		move = Vector3.zero;
		//mouse
		mouseX = 0;
		mouseY = 0;
		//action keys
		fire1Down = false;
		fire2Down = false;
	}
	
	public virtual void InitializeSettings()
	{
		speaker.mute = !SettingsInfo.engineSound;
		fieldOfView = SettingsInfo.fieldOfView;
		sensitivity = SettingsInfo.sensitivity;
	}
}
