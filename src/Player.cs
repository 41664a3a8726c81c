/*
 * Drives one networked player character, human or robot, from input through physics, camera,
 * items, damage, death and respawn. Start sets up settings and character data, then asks the
 * server for a respawn; the Respawn RPC calls PlayerStart, which on the owning instance starts
 * named coroutines that run side by side. These coroutines share state through fields: input
 * readers fill move, mouseX and the button flags, GroundCast sets groundCast and the force levels,
 * Movement computes localVelocity, and the camera and damage loops read it. Items are used by
 * sending an "Effect" or "StopEffect" RPC named after the item to every peer. The owner reports
 * hits to the server through RequestHit, and the server alone decides health, death and kill
 * scoring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class Player : MonoBehaviour {
	public PlayerAnimator myAnimatorScript;
	public PlayerSerialized mySerializedScript;
	public PlayerAudio myAudioScript;
	public Level myLevelScript;
	public MainMenu myMenuScript;
	public SkinnedMeshRenderer bodyRenderer;
	public Ambient myAmbientScript;
	public PlayerClothing myClothingScript;
	public PopupText damagePopup;
	public IndicatorIcon indicator;
	/// <summary>
	/// Copied into bodyRenderer.localBounds by Start, so culling uses this fixed 2x2x2 box centred
	/// 1.1 units along local z rather than the bounds the renderer had before.
	/// </summary>
	private Bounds playerBounds = new Bounds(new Vector3(0, 0, 1.1f), new Vector3(2, 2, 2));
	public bool robot;
	public LayerMask groundCastLayerMask;
	private RaycastHit groundCastHit;
	public bool groundCast;
	private bool lastGroundCast;
	/// <summary>
	/// Extra ray length past the feet used by GroundCast; the ray starts 1.5 above the position and
	/// is 1.5 plus this long. The normal value 0.51 reaches 0.51 below the feet, the air value 0.01
	/// reaches just below them, and Jump sets it to -0.51 so the ray stops 0.51 above the feet
	/// during takeoff.
	/// </summary>
	public float groundCastLength = 0.51f;
	private float normalGroundCastLength = 0.51f;
	private float airGroundCastLength = 0.01f;
	private float forward;
	private float backward;
	private float left;
	private float right;
	private Vector3 move;
	private bool jumpDown;
	private bool jumpUp;
	private bool dropDown;
	private float mouseX;
	private float mouseY;
	private bool fire1Down;
	private bool fire1Up;
	private bool fire2Down;
	private bool fire2Up;
	private bool fire3Down;
	private bool fire3Up;
	private bool panRightDown;
	private bool panLeftDown;
	private bool toggleHudDown;
	/// <summary>
	/// Scales mouseX into the yaw torque that ControlInput applies every frame.
	/// </summary>
	public float mouseXAccel = 3;
	/// <summary>
	/// Previous-frame trigger states, which let the analog trigger axes in Input_XBOX360Windows
	/// report single-frame down and up edges the way buttons do.
	/// </summary>
	private bool lastFire1Down;
	private bool lastfire1Up;
	private bool lastFire2Down;
	private bool lastfire2Up;
	/// <summary>
	/// Set every fixed step by GroundCast to the ground or air values and read by Movement;
	/// localVelocity is the rigidbody velocity in local space, recomputed at the end of each
	/// Movement step.
	/// </summary>
	private float brakeForce;
	private float accelForce;
	private Vector3 localVelocity;
	private float localVelocityMagnitude;
	public float groundAccelForce = 20;
	public float groundBrakeForce = 2;
	public float airAccelForce = 10;
	public float airBrakeForce = 0.5f;
	/// <summary>
	/// cameraDistance is the furthest the camera backs off, cameraTargetDistance is what
	/// CameraCollision allows right now, and cameraCollDistance is the smoothed value that
	/// PlayerCamera actually uses.
	/// </summary>
	public float cameraDistance = 2.0f;
	private float cameraCollDistance;
	private float cameraTargetDistance;
	public float cameraHeight = 0.9f;
	[HideInInspector]
	public float cameraPan = 0.5f;
	public Transform cameraTarget;
	[HideInInspector]
	public float cameraPitch;
	[HideInInspector]
	public float cameraRot;
	public Transform playerCamera;
	[HideInInspector]
	public float cameraPanRange = 0.5f;
	/// <summary>
	/// Limits and gains for the camera effects in PlayerCamera; CineCamera saves them, zeroes most
	/// of them while cinematic, and restores them afterwards.
	/// </summary>
	private float cameraPitchRange = 70.0f;
	private float cameraZoomRange = 10.0f;
	private float cameraTruckRange = 0.05f;
	private float cameraLiftRange = 0.1f;
	private float cameraTiltRange = 1.0f;
	[HideInInspector]
	public float cameraTargetHeight;
	[HideInInspector]
	public float cameraSmoothing = 10.0f;
	[HideInInspector]
	public bool cinematic;
	/// <summary>
	/// jumpCharge runs from 0 to 1 while JumpCharge holds the key; lastJumpTime is set when a
	/// charge starts and keeps a new charge from starting for 0.5 s.
	/// </summary>
	public float jumpCharge;
	public bool jumpCharging;
	private float lastJumpTime;
	public bool armsHit;
	public LayerMask armCastLayerMask;
	private RaycastHit armCastHit;
	private string cockpit = string.Empty;
	private string fuselage = string.Empty;
	private string accessory = string.Empty;
	private string voicePack = string.Empty;
	private string primaryName = string.Empty;
	private string secondaryName = string.Empty;
	private string upgradeName = string.Empty;
	private Color teamColor;
	public Material[] alliesMats;
	public Material[] axisMats;
	public Material[] noTeamMats;
	[HideInInspector]
	public int teamNumber;
	[HideInInspector]
	public string playerName;
	private float sensitivity;
	private float fieldOfView;
	/// <summary>
	/// Either 1 or -1, set by InitializeSettings and multiplied into the look input.
	/// </summary>
	private int xInvert;
	private int yInvert;
	/// <summary>
	/// Recomputed every frame by DamageMultiplier and multiplied into each weapon's damage when a
	/// hit is sent.
	/// </summary>
	private float damageMult = 1.0f;
	private RaycastHit lookRayHit;
	private float lookRayRange = 2000;
	private float minFireSpeed = 5;
	private bool targetingSomething;
	public LayerMask alliesEnemyLayerMask;
	public LayerMask axisEnemyLayerMask;
	public LayerMask noTeamEnemyLayerMask;
	private LayerMask enemyLayerMask;
	/// <summary>
	/// Time of the last shot for each slot, checked against the weapon's fireRate in Use.
	/// </summary>
	private float[] lastFireTime = new float[3];
	private bool canFire;
	private bool playHumanSounds;
	[HideInInspector]
	public bool explosive;
	[HideInInspector]
	public bool busy = false;
	private float effectLoopTime = 0.25f;
	/// <summary>
	/// armorMod multiplies incoming damage in RequestHit, so 0 (Armor upgrade, FlashBack) means no
	/// damage is taken; damageMod goes to 3 during the Damage upgrade and feeds DamageMultiplier.
	/// </summary>
	private int armorMod = 1;
	private float damageMod = 1.0f;
	public Transform[] damageUpgradeTargets;
	public bool flaring;
	public bool disableItemPickup;
	public TrailRenderer[] trails;
	/// <summary>
	/// Multipliers for movement, look speed and jump strength; SpeedMod and UndoSpeedMod are the
	/// only methods that change them.
	/// </summary>
	private float speedBoost = 1;
	private float mouseBoost = 1;
	private float jumpBoost = 1;
	[HideInInspector]
	public Weapon[] weapons = new Weapon[2];
	[HideInInspector]
	public Upgrade upgrade = new Upgrade();
	[HideInInspector]
	public Supply supply = new Supply();
	private float lastResupplyTime;
	[HideInInspector]
	public int health = 100;
	private int maxHealth = 100;
	[HideInInspector]
	public float fuel = 100.0f;
	private float maxFuel = 100.0f;
	[HideInInspector]
	public bool dead;
	[HideInInspector]
	public bool canRespawn = true;
	public GameObject ragdollParent;
	public Transform flagBone;
	public Transform reticleCenter;
	public Transform reticleLevel;
	public Transform reticleTarget;
	private Rect primaryGauge;
	private Rect secondaryGauge;
	private Rect upgradeGauge;
	private Rect healthGauge;
	private Rect fuelGauge;
	private Rect primaryCount;
	private Rect secondaryCount;
	private Rect healthCount;
	private Rect fuelCount;
	private Rect damageRect;
	private Rect timeRect;
	public Texture2D primaryIcon;
	public Texture2D secondaryIcon;
	public Texture2D upgradeIcon;
	public Texture2D healthIcon;
	public Texture2D fuelIcon;
	private string primaryString = string.Empty;
	private string secondaryString = string.Empty;
	private string healthString = string.Empty;
	private string fuelString = string.Empty;
	private string damageString = string.Empty;
	/// <summary>
	/// Explosive damage ramp: 1 normally, reset to 0 and raised toward 3 by RampExplosiveDamage
	/// while an explosive weapon is held.
	/// </summary>
	public float damageRamp = 1.0f;
	[HideInInspector]
	public bool showHud = true;
	public bool enableHud = true;
	public GUISkin skin;
	/// <summary>
	/// Vertical landing speed from which Impact starts dealing fall damage; lastImpactTime
	/// debounces Impact and is set on respawn.
	/// </summary>
	private float minFallDamageSpeed = 15;
	private float minImpactDamageSpeed = 15;
	private float lastImpactTime;

	/// <summary>
	/// Marks the player dead until the Respawn RPC arrives, and forces the renderer's bounds to
	/// playerBounds before the rest of setup runs.
	/// </summary>
	public virtual void Start() {
		dead = true;
		gameObject.name = "Player";
		var bounds = bodyRenderer.localBounds;
		bounds.center = playerBounds.center;
		bodyRenderer.localBounds = bounds;
		bounds = bodyRenderer.localBounds;
		bounds.size = playerBounds.size;
		bodyRenderer.localBounds = bounds;
		Initialize();
		rigidbody.useConeFriction = false;
		myAudioScript.voice.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		myAudioScript.engine.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		rigidbody.maxAngularVelocity = 10;
		if (networkView.isMine) {
			if (Network.isServer) RequestRespawn(Global.desiredTeam);
			else networkView.RPC("RequestRespawn", RPCMode.Server, Global.desiredTeam);
		} else InitializeRemotePlayer();
		if (Global.isDedicatedServer || Global.headless) SetPlayerVisible(false);
	}

	/// <summary>
	/// Called from Respawn on every peer but acts only on the owner. Every loop is stopped before
	/// it is restarted, so a respawn never leaves two copies of the same coroutine running.
	/// </summary>
	public virtual void PlayerStart() {
		if (networkView.isMine) {
			if (myMenuScript.enabled && !robot) myMenuScript.ToggleMenu();
			showHud = true;
			// The loops are started by name so that these name-based StopCoroutine calls can reach
			// them; AIInput, AIBehavior and GamepadInput are not restarted here because GetInput
			// starts whichever of them applies.
			StopCoroutine("GroundCast");
			StopCoroutine("GetInput");
			StopCoroutine("AIInput");
			StopCoroutine("AIBehavior");
			StopCoroutine("GamepadInput");
			StopCoroutine("Movement");
			StopCoroutine("PlayerCamera");
			StopCoroutine("CameraCollision");
			StopCoroutine("ArmCast");
			StopCoroutine("PlayerRaycast");
			StopCoroutine("PlayerFuel");
			StopCoroutine("Reticle");
			StopCoroutine("DamageMultiplier");
			// ResetInput is started from an enumerator and runs its first part at once, clearing
			// input left over from the previous life before the loops restart.
			StartCoroutine(ResetInput());
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			StartCoroutine("GroundCast");
			StartCoroutine("GetInput");
			StartCoroutine("Movement");
			StartCoroutine("PlayerCamera");
			StartCoroutine("CameraCollision");
			StartCoroutine("ArmCast");
			StartCoroutine("PlayerRaycast");
			StartCoroutine("PlayerFuel");
			StartCoroutine("Reticle");
			StartCoroutine("DamageMultiplier");
		}
	}

	/// <summary>
	/// Runs every fixed step for the owner and decides whether the player is grounded, which
	/// chooses between ground snapping with strong forces and gravity with weaker air forces.
	/// </summary>
	public virtual IEnumerator GroundCast() {
		groundCastLength = normalGroundCastLength;
		groundCast = true;
		while (true) {
			// The ray starts 1.5 above the position so it begins above any step the player is
			// standing in.
			Vector3 groundCastOrigin = transform.position + new Vector3(0, 1.5f, 0);
			groundCast = Physics.Raycast(groundCastOrigin, -Vector3.up, out groundCastHit, 1.5f + groundCastLength, groundCastLayerMask.value);
			// Landing edge: the ray is lengthened back to normal and Impact is given the
			// animator's currentSpeed for fall damage or landing sounds.
			if (!lastGroundCast && groundCast) {
				groundCastLength = normalGroundCastLength;
				Impact(myAnimatorScript.currentSpeed);
			}

			// On leaving the ground the ray is shortened to 0.01 past the feet, so the player
			// counts as landed again only when nearly touching the surface, not 0.51 above it.
			if (lastGroundCast && !groundCast) groundCastLength = airGroundCastLength;
			lastGroundCast = groundCast;
			if (groundCast) {
				accelForce = groundAccelForce;
				brakeForce = groundBrakeForce;
				GroundLerp();
			} else {
				ApplyGravity();
				accelForce = airAccelForce;
				brakeForce = airBrakeForce;
			}

			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Keeps a grounded player glued to the surface and carried along by moving rigidbodies. It
	/// does nothing while Jump has shortened the ray, so the takeoff is not pulled back down.
	/// </summary>
	public virtual void GroundLerp() {
		if (groundCastLength >= normalGroundCastLength) {
			float yPos;
			Vector3 groundSpeed;
			Vector3 groundSpin;
			// Moves 75 % of the gap each fixed step; a body at y 1.0 above a hit at y 0.6 goes to
			// 0.7, then 0.625.
			yPos = Mathf.Lerp(rigidbody.position.y, groundCastHit.point.y, 0.75f);
			// On a moving rigidbody, its velocity scaled by brakeForce and its yaw rate scaled by
			// this body's angularDrag are added as accelerations, so the player tends to move and
			// turn with the platform.
			if (groundCastHit.rigidbody) {
				groundSpeed = groundCastHit.rigidbody.velocity * brakeForce;
				groundSpin = new Vector3(0, groundCastHit.rigidbody.angularVelocity.y * rigidbody.angularDrag, 0);
				rigidbody.AddForce(groundSpeed, ForceMode.Acceleration);
				rigidbody.AddRelativeTorque(groundSpin, ForceMode.Acceleration);
			}

			var groundPosition = rigidbody.position;
			groundPosition.y = yPos;
			rigidbody.position = groundPosition;
			// Vertical velocity is cleared while grounded so gravity cannot build up between
			// snaps; kinematic bodies are skipped because their velocity is not simulated.
			if (!rigidbody.isKinematic) {
				var groundVelocity = rigidbody.velocity;
				groundVelocity.y = 0;
				rigidbody.velocity = groundVelocity;
			}
		}
	}

	/// <summary>
	/// Force equal to gravity times mass gives an acceleration of Physics.gravity whatever the
	/// mass; GroundCast applies it only while airborne.
	/// </summary>
	public virtual void ApplyGravity() {
		rigidbody.AddForce(Physics.gravity * rigidbody.mass);
	}

	/// <summary>
	/// Picks the input source once and then either hands off or loops every frame: no input when
	/// headless, the AI coroutines for robots, GamepadInput on Windows when a pad is present,
	/// otherwise keyboard and mouse.
	/// </summary>
	public virtual IEnumerator GetInput() {
		if (Global.headless) yield break;
		// Robots hand off and yield break at once; AIBehavior decides what to do and AIInput
		// applies it every frame.
		if (robot) {
			StartCoroutine("AIInput");
			StartCoroutine("AIBehavior");
			yield break;
		}

		// Gamepad use is tried only on the Windows editor and player; with no pad connected, or on
		// other platforms, the code logs a message and falls through to the keyboard loop.
		if (SettingsInfo.useGamepad)
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
				var gamePads = Input.GetJoystickNames();
				if (gamePads.Length > 0) {
					StartCoroutine("GamepadInput");
					yield break;
				}

				Debug.Log("No gamepads found! Defaulting to mouse and keyboard.");
			} else Debug.Log("Gamepads not supported on this platform.");

		while (true) {
			forward = Input.GetKey(SettingsInfo.forwardKey.code) ? 1 : 0;
			backward = Input.GetKey(SettingsInfo.backwardKey.code) ? 1 : 0;
			left = Input.GetKey(SettingsInfo.leftKey.code) ? 1 : 0;
			right = Input.GetKey(SettingsInfo.rightKey.code) ? 1 : 0;
			jumpDown = Input.GetKeyDown(SettingsInfo.upKey.code);
			jumpUp = Input.GetKeyUp(SettingsInfo.upKey.code);
			dropDown = Input.GetKeyDown(SettingsInfo.dropKey.code);
			fire1Down = Input.GetKeyDown(SettingsInfo.fire1Key.code);
			fire1Up = Input.GetKeyUp(SettingsInfo.fire1Key.code);
			fire2Down = Input.GetKeyDown(SettingsInfo.fire2Key.code);
			fire2Up = Input.GetKeyUp(SettingsInfo.fire2Key.code);
			fire3Down = Input.GetKeyDown(SettingsInfo.fire3Key.code);
			fire3Up = Input.GetKeyUp(SettingsInfo.fire3Key.code);
			panLeftDown = Input.GetKeyDown(SettingsInfo.panLeftKey.code);
			panRightDown = Input.GetKeyDown(SettingsInfo.panRightKey.code);
			toggleHudDown = Input.GetKeyDown(KeyCode.Backspace);
			// Look speed is the raw mouse axis times sensitivity, the temporary mouseBoost and the
			// invert sign.
			mouseX = Input.GetAxis("Mouse X") * sensitivity * mouseBoost * xInvert;
			mouseY = Input.GetAxis("Mouse Y") * sensitivity * mouseBoost * yInvert;
			ControlInput();
			// Each press shifts the camera sideways by cameraPanRange within -0.5 to 0.5; with the
			// default 0.5, pressing left twice from 0.5 goes to 0 and then -0.5, and further
			// presses change nothing.
			if (panRightDown) {
				cameraPan += cameraPanRange;
				cameraPan = Mathf.Clamp(cameraPan, -0.5f, 0.5f);
			} else if (panLeftDown) {
				cameraPan -= cameraPanRange;
				cameraPan = Mathf.Clamp(cameraPan, -0.5f, 0.5f);
			}

			if (toggleHudDown) enableHud = !enableHud;
			yield return null;
		}
	}

	/// <summary>
	/// Gamepad version of the GetInput loop; it is only started by GetInput after GetJoystickNames
	/// returned at least one name, so index 0 exists.
	/// </summary>
	public virtual IEnumerator GamepadInput() {
		var gamePads = Input.GetJoystickNames();
		var inputFunction = "Input_LogitechRumblePad";
		// Chooses one of the two Input_ reader methods by a substring of the first joystick's
		// lowercased name; other pads use the default reader.
		if (gamePads[0].ToLower().Contains("xbox")) inputFunction = "Input_XBOX360Windows";
		while (true) {
			// Invoke calls the chosen reader by name; ControlInput then turns the fields it filled
			// into movement.
			Invoke(inputFunction, 0);
			ControlInput();
			if (panRightDown) {
				cameraPan += cameraPanRange;
				cameraPan = Mathf.Clamp(cameraPan, -0.5f, 0.5f);
			} else if (panLeftDown) {
				cameraPan -= cameraPanRange;
				cameraPan = Mathf.Clamp(cameraPan, -0.5f, 0.5f);
			}

			if (toggleHudDown) enableHud = !enableHud;
			yield return null;
		}
	}

	public virtual void Input_LogitechRumblePad() {
		// Stick axes are analog, so forward can be negative and stands in for backward, which this
		// reader never sets, like left.
		forward = Input.GetAxis("LeftStick_Vertical_Logitech") * -1;
		right = Input.GetAxis("LeftStick_Horizontal_Logitech");
		jumpDown = Input.GetButtonDown("Jump_Logitech");
		jumpUp = Input.GetButtonUp("Jump_Logitech");
		dropDown = Input.GetButtonDown("Throw_Logitech");
		fire1Down = Input.GetButtonDown("Fire1_Logitech");
		fire1Up = Input.GetButtonUp("Fire1_Logitech");
		fire2Down = Input.GetButtonDown("Fire2_Logitech");
		fire2Up = Input.GetButtonUp("Fire2_Logitech");
		fire3Down = Input.GetButtonDown("Fire3_Logitech");
		fire3Up = Input.GetButtonUp("Fire3_Logitech");
		panLeftDown = Input.GetButtonDown("PanLeft_Logitech");
		panRightDown = Input.GetButtonDown("PanRight_Logitech");
		toggleHudDown = Input.GetKeyDown(KeyCode.Backspace);
		// Right-stick look uses an extra factor of 10 over the mouse path, and vertical look is
		// negated relative to yInvert.
		mouseX = Input.GetAxis("RightStick_Horizontal_Logitech") * sensitivity * 10 * mouseBoost * xInvert;
		mouseY = Input.GetAxis("RightStick_Vertical_Logitech") * sensitivity * 10 * mouseBoost * -yInvert;
	}

	public virtual void Input_XBOX360Windows() {
		forward = Input.GetAxis("LeftStick_Vertical_X360Win") * -1;
		right = Input.GetAxis("LeftStick_Horizontal_X360Win");
		jumpDown = Input.GetButtonDown("A_X360Win");
		jumpUp = Input.GetButtonUp("A_X360Win");
		dropDown = Input.GetButtonDown("Y_X360Win");
		// A trigger counts as pressed above 0.2; the down flag is true only on the frame the
		// trigger crosses from released to pressed, and the up flag only on the reverse crossing.
		fire1Down = Input.GetAxis("RightTrigger_X360Win") > 0.2f && !lastFire1Down;
		lastFire1Down = Input.GetAxis("RightTrigger_X360Win") > 0.2f;
		fire1Up = Input.GetAxis("RightTrigger_X360Win") <= 0.2f && !lastfire1Up;
		lastfire1Up = Input.GetAxis("RightTrigger_X360Win") <= 0.2f;
		fire2Down = Input.GetAxis("LeftTrigger_X360Win") > 0.2f && !lastFire2Down;
		lastFire2Down = Input.GetAxis("LeftTrigger_X360Win") > 0.2f;
		fire2Up = Input.GetAxis("LeftTrigger_X360Win") <= 0.2f && !lastfire2Up;
		lastfire2Up = Input.GetAxis("LeftTrigger_X360Win") <= 0.2f;
		fire3Down = Input.GetButtonDown("X_X360Win");
		fire3Up = Input.GetButtonUp("X_X360Win");
		panLeftDown = Input.GetButtonDown("LeftBumper_X360Win");
		panRightDown = Input.GetButtonDown("RightBumper_X360Win");
		toggleHudDown = Input.GetKeyDown(KeyCode.Backspace);
		mouseX = Input.GetAxis("RightStick_Horizontal_X360Win") * sensitivity * 10 * mouseBoost * xInvert;
		mouseY = Input.GetAxis("RightStick_Vertical_X360Win") * sensitivity * 10 * mouseBoost * -yInvert;
	}

	/// <summary>
	/// Converts the raw input fields into the move vector Movement reads, applies yaw torque and
	/// starts jump charging; both the keyboard/gamepad loops and AIInput call it every frame.
	/// </summary>
	public virtual void ControlInput() {
		// Normalized before clamping, so a diagonal keeps unit length: forward plus right gives
		// about (0.71, 0, 0.71). Clamping then caps backward at 0.5 and strafing at 0.75, so pure
		// backward becomes -0.5.
		move = (new Vector3(right - left, 0, forward - backward)).normalized;
		move.z = Mathf.Clamp(move.z, -0.5f, 1);
		move.x = Mathf.Clamp(move.x, -0.75f, 0.75f);
		move *= speedBoost;
		// Turning is done with torque, not by setting rotation, so the rigidbody's angular drag
		// decides how fast the yaw settles.
		rigidbody.AddRelativeTorque(0, mouseX * mouseXAccel, 0, ForceMode.Acceleration);
		// A new charge needs 0.5 s since the last charge started; restarting JumpCharge by name
		// resets any charge already in progress.
		if (jumpDown && !(Time.time - lastJumpTime <= 0.5f)) {
			StopCoroutine("JumpCharge");
			StartCoroutine("JumpCharge");
		}

		// jumpCharge times jumpBoost above 0.001 counts as charging, so a zero jumpBoost during
		// bombs always reads as not charging.
		jumpCharging = jumpCharge * jumpBoost > 0.001f;
		if (dropDown) StartCoroutine(FlagDrop(rigidbody.velocity));
	}

	/// <summary>
	/// Robot brain that ticks every 0.1 to 0.2 s and only writes input fields and weapon calls;
	/// AIInput turns those fields into motion every frame. The local lastJumpTime is separate from
	/// the field of the same name that ControlInput checks.
	/// </summary>
	public virtual IEnumerator AIBehavior() {
		RaycastHit robotCastHit;
		RaycastHit robotJumpCastHit;
		RaycastHit robotEnemyCastHit;
		float lastJumpTime = default(float);
		var weaponPref = Random.Range(0, 2);
		mouseX = 0;
		mouseY = 0;
		forward = 0;
		backward = 0;
		left = 0;
		right = 0;
		while (true) {
			forward = 1;
			// Three forward rays: a low one 0.1 up and a high one 2 up, both 6 m against ground
			// layers, and an enemy ray 1.5 up, 20 m long, against enemyLayerMask.
			var robotCast = Physics.Raycast(transform.position + new Vector3(0, 0.1f, 0), transform.forward, out robotCastHit, 6.0f, groundCastLayerMask.value);
			var robotJumpCast = Physics.Raycast(transform.position + new Vector3(0, 2.0f, 0), transform.forward, out robotJumpCastHit, 6.0f, groundCastLayerMask.value);
			var robotEnemyCast = Physics.Raycast(transform.position + new Vector3(0, 1.5f, 0), transform.forward, out robotEnemyCastHit, 20.0f, enemyLayerMask.value);
			// On a low hit the forward direction is reflected off the surface and the side of the
			// reflected point picks the turn direction; turn rate grows as the wall nears, so a
			// hit at 2 m gives ±12 and one at 5 m gives ±3.
			if (robotCast) {
				var reflect = Vector3.Reflect(transform.forward, robotCastHit.normal);
				var rel = transform.InverseTransformPoint(robotCastHit.point + reflect);
				float sign = Mathf.Sign(rel.x);
				mouseX = sign * (6 - robotCastHit.distance) * 3;
				// Closer than 0.75 m the robot always turns at 25 in the positive direction,
				// whatever the reflection said.
				if (robotCastHit.distance < 0.75f) mouseX = 25;
				// Low blocked but high clear means the obstacle is short enough to jump; jumps are
				// at least 2 s apart.
				if (!robotJumpCast && !(Time.time - lastJumpTime <= 2.0f)) {
					StartCoroutine("Jump");
					lastJumpTime = Time.time;
				}
			} else mouseX *= 0.9f;

			// About a 1 in 300 chance per tick to stop the preferred weapon and switch to the
			// other slot.
			if (Random.Range(0, 300) == 0) {
				StopUse(weapons[weaponPref], weaponPref);
				if (weaponPref == 0) weaponPref = 1;
				else weaponPref = 0;
			}

			// Fires only while an enemy is straight ahead and stops as soon as none is; the
			// upgrade roll below only happens while the preferred weapon is idle.
			if (robotEnemyCast) {
				if (!weapons[weaponPref].firing) Use(weapons[weaponPref], weaponPref);
			} else if (weapons[weaponPref].firing) StopUse(weapons[weaponPref], weaponPref);

			if (Random.Range(0, 500) == 0) if (!weapons[weaponPref].firing) Use(upgrade, 2);
			// Forward speed under 0.5 is treated as being stuck and triggers a jump, under the
			// same 2 s limit.
			if (myAnimatorScript.currentSpeed.z < 0.5f)
				if (!(Time.time - lastJumpTime <= 2.0f)) {
					StartCoroutine("Jump");
					lastJumpTime = Time.time;
				}

			// The random tick length keeps several robots from updating in step with each other.
			var randomTick = Random.Range(0.1f, 0.2f);
			yield return new WaitForSeconds(randomTick);
		}
	}

	/// <summary>
	/// Applies the AI's latest input fields every frame, since AIBehavior only changes them every
	/// 0.1 to 0.2 s.
	/// </summary>
	public virtual IEnumerator AIInput() {
		while (true) {
			ControlInput();
			yield return null;
		}
	}

	/// <summary>
	/// Applies drive and braking every fixed step, limits vertical speed and refreshes
	/// localVelocity and the HUD strings.
	/// </summary>
	public virtual IEnumerator Movement() {
		while (true) {
			// Drive force is in local space, so move.z is always along the player's facing.
			rigidbody.AddRelativeForce(move * accelForce, ForceMode.Acceleration);
			// Braking opposes horizontal local velocity; it uses the localVelocity computed at the
			// end of the previous step.
			var brake = new Vector3(localVelocity.x, 0, localVelocity.z) * -brakeForce;
			if (groundCast) {
				// On the ground an axis with no input brakes twice as hard; with groundBrakeForce
				// 2 and a local sideways speed of 3, the brake on x is -12 instead of -6.
				if (Mathf.Abs(move.x) <= 0.01f) brake.x = brake.x * 2;
				if (Mathf.Abs(move.z) <= 0.01f) brake.z = brake.z * 2;
			}

			rigidbody.AddRelativeForce(brake, ForceMode.Acceleration);
			// Vertical speed is held within ±70 in both directions.
			float yVelocity = Mathf.Clamp(rigidbody.velocity.y, -70, 70);
			var clampedVelocity = rigidbody.velocity;
			clampedVelocity.y = yVelocity;
			rigidbody.velocity = clampedVelocity;
			// Recomputed after the forces so the camera, DamageMultiplier and the next brake all
			// read the current local velocity.
			localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
			localVelocityMagnitude = localVelocity.magnitude;
			FormatStats();
			FormatAmmo();
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Owner camera rig: the main camera is unparented and placed every frame behind cameraTarget,
	/// whose pose follows pitch, pan and the player's velocity.
	/// </summary>
	public virtual IEnumerator PlayerCamera() {
		// Robots and headless instances use cameraTarget itself as playerCamera, so WeaponHitScan
		// and FlashBack still have a ray origin.
		if (Global.isDedicatedServer || Global.headless || robot) {
			playerCamera = cameraTarget;
			yield break;
		}

		// Unparenting lets the camera be positioned in world space each frame without inheriting
		// the body's rotation.
		playerCamera = Camera.main.transform;
		playerCamera.parent = null;
		cameraRot = 0;
		cameraPitch = 0;
		while (true) {
			// Pitch accumulates from vertical look at 0.1 per unit and is clamped to
			// ±cameraPitchRange, 70 degrees by default.
			cameraPitch -= mouseY * 0.1f;
			cameraPitch = Mathf.Clamp(cameraPitch, -cameraPitchRange, cameraPitchRange);
			// Target offset: x is the pan, y rises with vertical speed between 1 and 2 above
			// cameraTargetHeight, and z moves ahead with forward speed; at forward 20 and upward 5
			// the target sits at (pan, 1.5, 1.0).
			var targetPos = new Vector3(cameraPan, cameraTargetHeight + Mathf.Clamp(1 + localVelocity.y * cameraLiftRange, 1, 2), localVelocity.z * cameraTruckRange);
			cameraTarget.localPosition = Vector3.Lerp(cameraTarget.localPosition, targetPos, Time.deltaTime * 5);
			// Roll tilts with sideways speed plus twice the yaw rate, scaled by cameraTiltRange,
			// and is smoothed at cameraSmoothing per second.
			cameraTarget.localRotation = Quaternion.Slerp(cameraTarget.localRotation, Quaternion.Euler(cameraPitch, cameraRot, (localVelocity.x + rigidbody.angularVelocity.y * 2) * cameraTiltRange), Time.deltaTime * cameraSmoothing);
			cameraCollDistance = Mathf.Lerp(cameraCollDistance, cameraTargetDistance, Time.deltaTime * 20);
			playerCamera.position = cameraTarget.position;
			playerCamera.rotation = cameraTarget.rotation;
			// The camera is pulled back along the target's forward by the collision-limited
			// distance, then raised by cameraHeight along its up.
			playerCamera.position = playerCamera.position - cameraTarget.forward * cameraCollDistance;
			playerCamera.position = playerCamera.position + cameraTarget.up * cameraHeight;
			// Field of view widens with forward speed and narrows when reversing, by at most
			// cameraZoomRange; with a base of 60 and forward speed 25 it is 70.
			playerCamera.camera.fieldOfView = fieldOfView + Mathf.Clamp(localVelocity.z, -cameraZoomRange, cameraZoomRange);
			yield return null;
		}
	}

	/// <summary>
	/// Started by Ragdoll after PlayerCamera is stopped, so the camera stays where it was and only
	/// turns toward the flag bone, offset sideways by the pan.
	/// </summary>
	public virtual IEnumerator DeathCam() {
		if (robot || Global.headless) yield break;
		while (true) {
			var targetRot = Quaternion.LookRotation(flagBone.position + cameraTarget.right * cameraPan - playerCamera.position);
			playerCamera.rotation = Quaternion.Slerp(playerCamera.rotation, targetRot, 5 * Time.deltaTime);
			yield return null;
		}
	}

	/// <summary>
	/// Limits camera distance by a ray backward from the camera target; it polls every fixed step
	/// while blocked and every 0.25 s while clear.
	/// </summary>
	public virtual IEnumerator CameraCollision() {
		if (robot || Global.headless) yield break;
		var delay = 0.25f;
		while (true) {
			var cameraCollDirection = -cameraTarget.forward;
			RaycastHit cameraCollHit;
			// The ray starts from the target shifted by the pan to the left and reaches at most
			// cameraDistance.
			var cameraCollSomething = Physics.Raycast(cameraTarget.position - cameraTarget.right * cameraPan, cameraCollDirection, out cameraCollHit, cameraDistance, groundCastLayerMask.value);
			// A hit brings the camera in to the hit distance; PlayerCamera then eases
			// cameraCollDistance toward it.
			if (cameraCollSomething) {
				cameraTargetDistance = cameraCollHit.distance;
				yield return new WaitForFixedUpdate();
			} else {
				cameraTargetDistance = cameraDistance;
				yield return new WaitForSeconds(delay);
			}
		}
	}

	/// <summary>
	/// A true mode starts CineCamera; clearing cinematic ends its loop, which then restores the
	/// saved camera settings.
	/// </summary>
	public virtual void CinemaMode(bool mode) {
		if (mode) {
			cinematic = false;
			StartCoroutine("CineCamera");
		} else cinematic = false;
	}

	/// <summary>
	/// Free-look camera mode: velocity effects and the HUD are turned off while the arrow keys turn
	/// and pitch the camera, and the previous values are restored when cinematic goes false.
	/// </summary>
	public virtual IEnumerator CineCamera() {
		var currentCameraSmoothing = cameraSmoothing;
		var currentCameraPitchRange = cameraPitchRange;
		var currentCameraZoomRange = cameraZoomRange;
		var currentCameraTruckRange = cameraTruckRange;
		var currentCameraLiftRange = cameraLiftRange;
		var currentCameraTiltRange = cameraTiltRange;
		var currentCameraPan = cameraPan;
		var currentEnableHud = enableHud;
		cameraSmoothing = 4.0f;
		cameraPitchRange = 70.0f;
		cameraZoomRange = 0;
		cameraTruckRange = 0;
		cameraLiftRange = 0;
		cameraTiltRange = 0;
		cameraPan = 0;
		enableHud = false;
		cinematic = true;
		// Each held arrow key changes rotation or pitch by one degree per frame; PlayerCamera
		// still clamps the pitch.
		while (cinematic) {
			float camUp = Input.GetKey(KeyCode.UpArrow) ? 1 : 0;
			float camDown = Input.GetKey(KeyCode.DownArrow) ? 1 : 0;
			float camLeft = Input.GetKey(KeyCode.LeftArrow) ? 1 : 0;
			float camRight = Input.GetKey(KeyCode.RightArrow) ? 1 : 0;
			cameraRot += camLeft - camRight;
			cameraPitch += camUp - camDown;
			yield return null;
		}

		// Restoring only happens when the loop exits normally; rotation and pitch are reset to 0
		// so the camera looks forward again.
		cameraSmoothing = currentCameraSmoothing;
		cameraPitchRange = currentCameraPitchRange;
		cameraZoomRange = currentCameraZoomRange;
		cameraTruckRange = currentCameraTruckRange;
		cameraLiftRange = currentCameraLiftRange;
		cameraTiltRange = currentCameraTiltRange;
		cameraPan = currentCameraPan;
		enableHud = currentEnableHud;
		cameraRot = 0;
		cameraPitch = 0;
	}

	/// <summary>
	/// Charges a jump while the key is held and starts Jump on release. A zero jumpBoost, as during
	/// bombs, skips the charge entirely.
	/// </summary>
	public virtual IEnumerator JumpCharge() {
		// The time is stored first so ControlInput's 0.5 s lockout counts from the start of the
		// charge.
		if (!(jumpBoost <= 0.001f)) {
			lastJumpTime = Time.time;
			jumpCharge = 0;
			var jumpChargeSpeed = 0.9f;
			while (true) {
				// Charge grows at 0.9 per second and is capped at 1, so a full charge takes about
				// 1.1 s.
				jumpCharge += jumpChargeSpeed * Time.deltaTime;
				jumpCharge = Mathf.Clamp01(jumpCharge);
				// jumpUp is a one-frame key-up flag; with no release the loop keeps waiting with
				// the charge held at 1.
				if (jumpUp) {
					StartCoroutine("Jump");
					break;
				}

				yield return null;
			}
		}
	}

	/// <summary>
	/// Launches the player only when grounded and alive; otherwise the pending charge is dropped.
	/// Afterwards it keeps the ground ray short until the player has cleared the ground.
	/// </summary>
	public virtual IEnumerator Jump() {
		Catapult catapultScript = default;
		if (groundCast && !dead) {
			float catapultStrength = default;
			bool onCatapult = default;
			bool myCatapult = default;
			// Standing on a catapult of the player's own team adds Global.catapultStrength;
			// another team's catapult adds nothing and triggers the deny RPC.
			if (groundCastHit.collider.GetComponent(typeof(Catapult))) {
				onCatapult = true;
				catapultScript = (Catapult) groundCastHit.collider.GetComponent(typeof(Catapult));
				if (catapultScript.team == teamNumber) {
					myCatapult = true;
					catapultStrength = Global.catapultStrength;
				}
			}

			var groundYSpeed = default(float);
			// A rising platform's upward speed is added; downward platform speed is clamped to 0
			// so it never weakens the jump.
			if (groundCastHit.rigidbody) groundYSpeed = Mathf.Clamp(groundCastHit.rigidbody.velocity.y, 0, float.PositiveInfinity);
			// With a full charge, no catapult, jumpBoost 1 and a still floor the jump adds
			// (1*3+5)*1 = 8 to vertical speed; an empty charge adds 5.
			var jumpForce = (jumpCharge * 3 + 5 + catapultStrength) * jumpBoost + groundYSpeed;
			if (!(jumpBoost <= 0.001f) && !rigidbody.isKinematic) {
				var jumpVelocity = rigidbody.velocity;
				jumpVelocity.y = rigidbody.velocity.y + jumpForce;
				rigidbody.velocity = jumpVelocity;
				// Cleared at once so the current GroundCast and Movement steps already treat the
				// player as airborne.
				groundCast = false;
				// Sound volume follows charge but never drops below 0.2.
				var jumpVolume = Mathf.Clamp(jumpCharge, 0.2f, 1.0f);
				if (!onCatapult) {
					var randomJump = Random.Range(1, 5).ToString();
					var jumpString = "jump_0" + randomJump;
					networkView.RPC("PlayBodySound", RPCMode.All, jumpString, jumpVolume);
				} else if (myCatapult) myLevelScript.networkView.RPC("CatapultBounce", RPCMode.All, catapultScript.myId);
				else myLevelScript.networkView.RPC("CatapultDeny", RPCMode.All, catapultScript.myId);
			}

			// A negative length makes the ground ray end 0.51 above the feet, so the surface just
			// left cannot register as a landing.
			groundCastLength = -normalGroundCastLength;
			jumpCharge = 0;
			var jumpStartHeight = transform.position.y;
			float jumpTimer = 0;
			// Waits until the body has risen 0.51 or 0.5 s has passed, whichever comes first.
			while (!(transform.position.y - jumpStartHeight > normalGroundCastLength) && jumpTimer < 0.5f) {
				jumpTimer += Time.deltaTime;
				yield return null;
			}

			// Switching to the air length lets GroundCast detect the next landing.
			groundCastLength = airGroundCastLength;
		} else jumpCharge = 0;
	}

	/// <summary>
	/// Jumps with a set charge after 0.05 s, used for detonation bounces, FlashBack and the
	/// Ejector; a charge of 5 gives a jump of 5*3+5 = 20 times jumpBoost.
	/// </summary>
	public virtual IEnumerator ForceJump(float charge) {
		yield return new WaitForSeconds(0.05f);
		jumpCharge = charge;
		StartCoroutine(Jump());
	}

	/// <summary>
	/// Every 0.2 s casts 1.2 m to each side at 1.5 up; armsHit is true when either side is blocked.
	/// </summary>
	public virtual IEnumerator ArmCast() {
		while (true) {
			var armCastPosition = transform.position + transform.up * 1.5f;
			var leftArmHit = Physics.Raycast(armCastPosition, transform.right, out armCastHit, 1.2f, armCastLayerMask.value);
			var rightArmHit = Physics.Raycast(armCastPosition, -transform.right, out armCastHit, 1.2f, armCastLayerMask.value);
			armsHit = leftArmHit || rightArmHit;
			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Runs on every peer from Start and again from Respawn; the owner also tells the level it is
	/// not spawning and picks up the ambient script.
	/// </summary>
	public virtual void Initialize() {
		myMenuScript = Global.ReturnMenuScript();
		myLevelScript = Global.ReturnLevelScript();
		if (networkView.isMine) {
			myLevelScript.SetSpawning(false);
			myAmbientScript = Global.ReturnAmbientScript();
		}

		InitializeSettings();
		myAudioScript.InitializeAudio();
		InitializeCharacter();
	}

	/// <summary>
	/// Owner only; sets the appearance fields from the first four entries of the stored character
	/// and sets the loadout names that Broadcast later sends to all peers.
	/// </summary>
	public virtual void InitializeCharacter() {
		if (networkView.isMine) {
			Global.GetActiveCharacter();
			string[] character = null;
			if (!robot) character = Global.ReadCharacter(Global.activeCharacter);
			else character = Global.ReadCharacter(Global.RandomCharacter());

			cockpit = character[0];
			fuselage = character[1];
			accessory = character[2];
			voicePack = character[3];
			primaryName = "MachineGun";
			secondaryName = "NoWeapon";
			upgradeName = "NoUpgrade";
			// Humans always start with only the machine gun; robots also get a random secondary
			// weapon and upgrade.
			if (robot) {
				secondaryName = Global.weaponItems[Random.Range(0, Global.weaponItems.Length)];
				upgradeName = Global.upgradeItems[Random.Range(0, Global.upgradeItems.Length)];
			}
		}
	}

	/// <summary>
	/// Owner sends its name, stats, clothing, voice and equipment as RPCs to other peers. Robots
	/// get a new random name on every broadcast.
	/// </summary>
	public virtual void Broadcast(bool reset) {
		if (networkView.isMine) {
			var mode = RPCMode.Others;
			// A reset broadcast also reaches this instance, so SetEquipment and SetStats run here
			// too and rebuild its items and team.
			if (reset) mode = RPCMode.All;
			var broadcastName = PlayerInfo.playerName;
			if (robot) broadcastName = Global.RandomPlayerName();
			networkView.RPC("SetName", mode, broadcastName);
			networkView.RPC("SetStats", mode, teamNumber, health, dead, armorMod, explosive, busy);
			networkView.RPC("SetClothing", mode, teamNumber, cockpit, fuselage, accessory);
			networkView.RPC("SetVoice", mode, voicePack);
			networkView.RPC("SetEquipment", mode, primaryName, secondaryName, upgradeName);
		}
	}

	/// <summary>
	/// Copies the sender's state, then SetTeam updates layers, tags and colours to match.
	/// </summary>
	[RPC]
	public virtual void SetStats(int setTeam, int setHealth, bool setDead, int setArmorMod, bool setExplosive, bool setBusy) {
		health = setHealth;
		dead = setDead;
		armorMod = setArmorMod;
		explosive = setExplosive;
		busy = setBusy;
		SetTeam(setTeam);
	}

	/// <summary>
	/// Applies a team number to layers, tags, enemy mask, materials and trail colours. Numbers
	/// other than 1 and 2 fall to the no-team case.
	/// </summary>
	[RPC]
	public virtual void SetTeam(int myTeam) {
		float trailAlpha = 1;
		float trailTime = 2;
		// Indicators appear on other players' copies and on robots hosted by this server; the
		// owner's own indicator is destroyed and its trails are hidden with zero alpha and zero
		// length.
		if (!networkView.isMine || (Network.isServer && robot)) indicator.StartIndicator(myTeam);
		else {
			trailAlpha = 0;
			trailTime = 0;
			// The check matters because SetTeam runs again on each respawn after the first call
			// has already destroyed the indicator.
			if (indicator) Destroy(indicator.gameObject);
		}

		if (Global.isDedicatedServer || Global.headless) {
			trailAlpha = 0;
			trailTime = 0;
		}

		// enemyLayerMask chosen here decides what WeaponHitScan, the sphere casts, FlareCast and
		// the robot's enemy ray can hit.
		switch (myTeam) {
			case 1:
				teamNumber = 1;
				enemyLayerMask = alliesEnemyLayerMask;
				gameObject.tag = "Allies";
				gameObject.layer = LayerMask.NameToLayer("PlayerAllies");
				teamColor = Global.alliesColor;
				if (!Global.isDedicatedServer && !Global.headless) {
					bodyRenderer.materials = alliesMats;
					damagePopup.renderer.material.color = Global.alliesColor;
					// The popup takes the team colour but with alpha 0, so it stays invisible
					// until DamageText shows it.
					var popupColor = damagePopup.renderer.material.color;
					popupColor.a = 0;
					damagePopup.renderer.material.color = popupColor;
					for (int i = 0, n = trails.Length; i < n; i++) {
						trails[i].material.color = Global.alliesColor;
						var trailColor = trails[i].material.color;
						trailColor.a = trailAlpha;
						trails[i].material.color = trailColor;
						trails[i].time = trailTime;
					}
				}

				break;
			case 2:
				teamNumber = 2;
				enemyLayerMask = axisEnemyLayerMask;
				gameObject.tag = "Axis";
				gameObject.layer = LayerMask.NameToLayer("PlayerAxis");
				teamColor = Global.axisColor;
				if (!Global.isDedicatedServer && !Global.headless) {
					bodyRenderer.materials = axisMats;
					damagePopup.renderer.material.color = Global.axisColor;
					var popupColor = damagePopup.renderer.material.color;
					popupColor.a = 0;
					damagePopup.renderer.material.color = popupColor;
					for (int i = 0, n = trails.Length; i < n; i++) {
						trails[i].material.color = Global.axisColor;
						var trailColor = trails[i].material.color;
						trailColor.a = trailAlpha;
						trails[i].material.color = trailColor;
						trails[i].time = trailTime;
					}
				}

				break;
			default:
				teamNumber = 0;
				enemyLayerMask = noTeamEnemyLayerMask;
				gameObject.tag = "Generic";
				gameObject.layer = LayerMask.NameToLayer("PlayerGeneric");
				teamColor = Global.noTeamColor;
				if (!Global.isDedicatedServer && !Global.headless) {
					bodyRenderer.materials = noTeamMats;
					damagePopup.renderer.material.color = Global.noTeamColor;
					var popupColor = damagePopup.renderer.material.color;
					popupColor.a = 0;
					damagePopup.renderer.material.color = popupColor;
					for (int i = 0, n = trails.Length; i < n; i++) {
						trails[i].material.color = Global.noTeamColor;
						var trailColor = trails[i].material.color;
						trailColor.a = trailAlpha;
						trails[i].material.color = trailColor;
						trails[i].time = trailTime;
					}
				}

				break;
		}
	}

	/// <summary>
	/// The object name becomes "Player_" followed by the broadcast name.
	/// </summary>
	[RPC]
	public virtual void SetName(string myName) {
		playerName = myName;
		gameObject.name = "Player" + "_" + myName;
	}

	[RPC]
	public virtual void SetClothing(int myTeamNumber, string myCockpit, string myFuselage, string myAccessory) {
		myClothingScript.ApplyClothing(myTeamNumber, myCockpit, myFuselage, myAccessory);
	}

	[RPC]
	public virtual void SetVoice(string myVoicePack) {
		myAudioScript.voicePack = "Male01";
		myAudioScript.LoadAudio();
	}

	/// <summary>
	/// Each GetItem call runs without its effect delay, so it never yields and all three items are
	/// in place when this RPC returns.
	/// </summary>
	[RPC]
	public virtual void SetEquipment(string myPrimary, string mySecondary, string myUpgrade) {
		StartCoroutine(GetItem(myPrimary, 0, false));
		StartCoroutine(GetItem(mySecondary, 1, false));
		StartCoroutine(GetItem(myUpgrade, 2, false));
	}

	[RPC]
	public virtual void ForceBroadcast() {
		Broadcast(false);
	}

	public virtual void InitializeAIPlayer() { }

	/// <summary>
	/// Remote copies do no physics of their own and lose their camera target; disabling the
	/// component also stops OnGUI from drawing a HUD for them.
	/// </summary>
	public virtual void InitializeRemotePlayer() {
		if (cameraTarget) Destroy(cameraTarget.gameObject);
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		// The disabled component still answers calls from other code, such as SetTeam and the
		// Effect RPCs.
		enabled = false;
	}

	/// <summary>
	/// Stops every input source for the owner and clears input left over from it.
	/// </summary>
	public virtual void DisableInput() {
		if (networkView.isMine) {
			StartCoroutine(ResetInput());
			StopCoroutine("GetInput");
			StopCoroutine("AIInput");
			StopCoroutine("AIBehavior");
			StopCoroutine("GamepadInput");
		}
	}

	/// <summary>
	/// Refused once the game has ended; only GetInput is restarted because it starts the AI or
	/// gamepad loop itself when needed.
	/// </summary>
	public virtual void EnableInput() {
		if (networkView.isMine && !Level.gameEnded) {
			StopCoroutine("GetInput");
			StopCoroutine("AIInput");
			StopCoroutine("AIBehavior");
			StopCoroutine("GamepadInput");
			StartCoroutine(ResetInput());
			StartCoroutine("GetInput");
		}
	}

	/// <summary>
	/// Clears all input and, for one frame, raises the fire up flags so PlayerRaycast stops any
	/// weapon still firing; the next frame lowers them and stops JumpCharge.
	/// </summary>
	public virtual IEnumerator ResetInput() {
		forward = 0;
		backward = 0;
		right = 0;
		left = 0;
		move = Vector3.zero;
		mouseX = 0;
		mouseY = 0;
		jumpDown = false;
		// jumpUp and the fire up flags start true on purpose so the release is seen exactly once.
		jumpUp = true;
		fire1Down = false;
		fire2Down = false;
		fire3Down = false;
		fire1Up = true;
		fire2Up = true;
		fire3Up = true;
		dropDown = false;
		jumpCharging = false;
		// The wait of one frame lets the per-frame loops see the raised up flags before they are
		// cleared.
		yield return null;
		fire1Up = false;
		fire2Up = false;
		fire3Up = false;
		jumpUp = false;
		StopCoroutine("JumpCharge");
	}

	/// <summary>
	/// Owner reads look settings and lays out the HUD rectangles from the screen size at the time
	/// of the call; every peer applies the sound settings.
	/// </summary>
	public virtual void InitializeSettings() {
		if (networkView.isMine) {
			fieldOfView = SettingsInfo.fieldOfView;
			sensitivity = SettingsInfo.sensitivity;
			xInvert = SettingsInfo.invertX ? -1 : 1;
			yInvert = SettingsInfo.invertY ? -1 : 1;
			// Left gauges sit 8 px from the left edge and stack upward from the bottom in 64 px
			// rows.
			primaryGauge = new Rect(8, Screen.height - 72, 128, 64);
			secondaryGauge = new Rect(8, Screen.height - 136, 128, 64);
			upgradeGauge = new Rect(Screen.width * 0.5f - 32, Screen.height - 72, 64, 64);
			// Negative widths make the health and fuel rectangles run leftward from 8 px inside
			// the right edge.
			healthGauge = new Rect(Screen.width - 8, Screen.height - 136, -128, 64);
			fuelGauge = new Rect(Screen.width - 8, Screen.height - 72, -128, 64);
			primaryCount = new Rect(72, Screen.height - 51, 64, 32);
			secondaryCount = new Rect(72, Screen.height - 115, 64, 32);
			healthCount = new Rect(Screen.width - 136, Screen.height - 115, 64, 32);
			fuelCount = new Rect(Screen.width - 136, Screen.height - 51, 64, 32);
			damageRect = new Rect(8, Screen.height - 182, 128, 32);
			timeRect = new Rect(Screen.width - 140, 8, 136, 32);
		}

		myAudioScript.engine.mute = !SettingsInfo.engineSound;
		playHumanSounds = SettingsInfo.humanSound;
	}

	/// <summary>
	/// Maps this frame's button edges to item use for the owner every frame.
	/// </summary>
	public virtual IEnumerator PlayerRaycast() {
		while (true) {
			if (fire2Down) Use(weapons[1], 1);
			if (fire1Down) Use(weapons[0], 0);
			// The upgrade button first stops both weapons, because Use refuses a weapon while the
			// other is firing and upgrades are meant to run alone.
			if (fire3Down) {
				StopUse(weapons[0], 0);
				StopUse(weapons[1], 1);
				Use(upgrade, 2);
			}

			if (fire2Up) StopUse(weapons[1], 1);
			if (fire1Up) StopUse(weapons[0], 0);
			yield return null;
		}
	}

	/// <summary>
	/// Hitscan from the camera through the reticle with random spread, applied against enemy layers
	/// only. Feedback is shown locally at once, while the server decides the real outcome.
	/// </summary>
	public virtual void WeaponHitScan(int i) {
		var lookRayDirection = (reticleTarget.transform.position - playerCamera.position).normalized;
		// Spread is added per axis after normalizing, each component getting a uniform offset
		// within ±spread.
		lookRayDirection.x = lookRayDirection.x + Random.Range(-weapons[i].spread, weapons[i].spread);
		lookRayDirection.y = lookRayDirection.y + Random.Range(-weapons[i].spread, weapons[i].spread);
		lookRayDirection.z = lookRayDirection.z + Random.Range(-weapons[i].spread, weapons[i].spread);
		RaycastHit lookRayHit;
		var playerLookRay = Physics.Raycast(playerCamera.position, lookRayDirection, out lookRayHit, lookRayRange, enemyLayerMask.value);
		if (playerLookRay && lookRayHit.collider.GetComponent(typeof(Player))) {
			var hitEnemy = (Player) lookRayHit.collider.GetComponent(typeof(Player));
			// Damage scales with damageMult and is at least 1; a weapon doing 10 at a multiplier
			// of 0.3 deals 3.
			var setDamage = Mathf.RoundToInt(weapons[i].damage * damageMult);
			setDamage = Mathf.Clamp(setDamage, 1, 999999999);
			// Multiplying by the target's armorMod only predicts the result for the local popup
			// and sound; the server applies armorMod again itself.
			var setHitDamage = setDamage * hitEnemy.armorMod;
			// A predicted survivor gets a hit effect and a small or large ding by the 10-damage
			// threshold; a predicted kill always gets the large ding. Robots skip popups and
			// dings.
			if (!hitEnemy.dead)
				if (hitEnemy.health - setHitDamage > 0) {
					hitEnemy.HitEffect(setHitDamage);
					if (!robot) {
						hitEnemy.damagePopup.DamageText(setHitDamage);
						if (setHitDamage <= 10) myLevelScript.DingSmall();
						else myLevelScript.DingLarge();
					}
				} else if (!robot) {
				hitEnemy.damagePopup.DamageText(setHitDamage);
				myLevelScript.DingLarge();
			}

			// The unscaled damage goes to the target: called directly on the server, otherwise
			// sent by RPC to the server through the target's networkView.
			if (Network.isServer) ((Player) lookRayHit.collider.gameObject.GetComponent(typeof(Player))).RequestHit(setDamage, weapons[i].damageType, networkView.viewID);
			else lookRayHit.collider.gameObject.networkView.RPC("RequestHit", RPCMode.Server, setDamage, weapons[i].damageType, networkView.viewID);
		}
	}

	/// <summary>
	/// Area damage around the player used by explosive detonations, with the same feedback and
	/// server request as WeaponHitScan for every enemy collider in the weapon's radius.
	/// </summary>
	public virtual void WeaponSphereCast(int i) {
		var sphereCastCollisions = Physics.OverlapSphere(transform.position, weapons[i].radius, enemyLayerMask.value);
		foreach (var hit in sphereCastCollisions)
			if (hit && hit.GetComponent(typeof(Player))) {
				var hitEnemy = (Player) hit.GetComponent(typeof(Player));
				var setDamage = Mathf.RoundToInt(weapons[i].damage * damageMult);
				setDamage = Mathf.Clamp(setDamage, 1, 999999999);
				var setHitDamage = setDamage * hitEnemy.armorMod;
				if (!hitEnemy.dead)
					if (hitEnemy.health - setHitDamage > 0) {
						hitEnemy.HitEffect(setHitDamage);
						if (!robot) {
							hitEnemy.damagePopup.DamageText(setHitDamage);
							if (setHitDamage <= 10) myLevelScript.DingSmall();
							else myLevelScript.DingLarge();
						}
					} else if (!robot) {
					hitEnemy.damagePopup.DamageText(setHitDamage);
					myLevelScript.DingLarge();
				}

				if (Network.isServer) ((Player) hit.gameObject.GetComponent(typeof(Player))).RequestHit(setDamage, weapons[i].damageType, networkView.viewID);
				else hit.gameObject.networkView.RPC("RequestHit", RPCMode.Server, setDamage, weapons[i].damageType, networkView.viewID);
			}
	}

	/// <summary>
	/// Flares every enemy player within 8 m; the effect is shown locally while the server decides
	/// whether it matters.
	/// </summary>
	public virtual void FlareCast() {
		var flareCollisions = Physics.OverlapSphere(transform.position, 8, enemyLayerMask.value);
		foreach (var hit in flareCollisions)
			if (hit && hit.GetComponent(typeof(Player))) {
				var hitEnemy = (Player) hit.GetComponent(typeof(Player));
				((Player) hitEnemy.GetComponent(typeof(Player))).FlareHitEffect();
				if (!robot) hitEnemy.damagePopup.MessageText("Flare!");
				if (Network.isServer) ((Player) hit.gameObject.GetComponent(typeof(Player))).RequestFlareHit(networkView.viewID);
				else hit.gameObject.networkView.RPC("RequestFlareHit", RPCMode.Server, networkView.viewID);
			}
	}

	/// <summary>
	/// Nothing happens while canFire is false. Weapons also need both slots idle, the slot's
	/// fireRate elapsed and ammo left; upgrades and supplies skip those checks.
	/// </summary>
	public virtual void Use(Item usedItem, int slot) {
		if (canFire)
			if (RuntimeServices.EqualityOperator(usedItem.SuperType(), typeof(Weapon))) {
				// Because both firing flags are checked, a weapon cannot start while the other is
				// still marked as firing.
				if (!weapons[0].firing && !weapons[1].firing && !(Time.time - lastFireTime[slot] <= weapons[slot].fireRate) && weapons[slot].ammo > 0) {
					weapons[slot].firing = true;
					// The RPC name is "Effect" followed by the item's string form, so each item
					// type needs matching Effect and StopEffect methods here.
					networkView.RPC("Effect" + usedItem, RPCMode.All, slot);
				}
			} else networkView.RPC("Effect" + usedItem, RPCMode.All, slot);
	}

	/// <summary>
	/// Clears a slot's firing flag and ends its effect on all peers when called on the owner, or
	/// only locally on another peer; a slot that is not firing is left alone.
	/// </summary>
	public virtual void StopUse(Item usedItem, int slot) {
		if (weapons[slot].firing) {
			if (networkView.isMine) networkView.RPC("StopEffect" + usedItem, RPCMode.All, slot);
			else StartCoroutine("StopEffect" + usedItem, slot);
			weapons[slot].firing = false;
		}
	}

	/// <summary>
	/// Fires at once, then every fireRate seconds while the slot is firing and has ammo; the last
	/// round calls StopUse, which ends the loop.
	/// </summary>
	public virtual IEnumerator FireRepeat(int i) {
		while (weapons[i].firing && weapons[i].ammo > 0) {
			lastFireTime[i] = Time.time;
			weapons[i].ammo = weapons[i].ammo - 1;
			WeaponHitScan(i);
			// Running dry stops the weapon on every peer just as releasing the button would.
			if (weapons[i].ammo <= 0) StopUse(weapons[i], i);
			yield return new WaitForSeconds(weapons[i].fireRate);
		}
	}

	/// <summary>
	/// Single shot for the laser and rail gun: stamps the cooldown, spends one round and casts.
	/// </summary>
	public virtual void FireOnce(int i) {
		lastFireTime[i] = Time.time;
		weapons[i].ammo = weapons[i].ammo - 1;
		WeaponHitScan(i);
	}

	/// <summary>
	/// Explosive weapons spend their ammo on launch; the damage comes later from FireDetonate.
	/// </summary>
	public virtual void FireLaunch(int i) {
		weapons[i].ammo = weapons[i].ammo - 1;
	}

	/// <summary>
	/// Detonation stamps the cooldown and deals area damage without spending ammo.
	/// </summary>
	public virtual void FireDetonate(int i) {
		lastFireTime[i] = Time.time;
		WeaponSphereCast(i);
	}

	/// <summary>
	/// The item's own voice sound always plays; when human sounds are on, a human voice line is
	/// added about one time in four.
	/// </summary>
	public virtual void PlayRandomVoice(string soundString) {
		myAudioScript.PlayVoiceSound(soundString);
		if (playHumanSounds)
			if (Random.Range(0, 4) == 0) myAudioScript.PlayHumanVoiceSound(soundString);
	}

	/// <summary>
	/// Runs on every peer: only the owner starts FireRepeat to deal damage, while every peer runs
	/// the looping animation and sound. The heavy machine gun and gatling gun methods below work
	/// the same way.
	/// </summary>
	[RPC]
	public virtual void EffectMachineGun(int i) {
		if (networkView.isMine) {
			StopCoroutine("FireRepeat");
			StartCoroutine(FireRepeat(i));
		}

		StopCoroutine("EffectUseRepeat");
		StartCoroutine("EffectUseRepeat", weapons[i]);
	}

	[RPC]
	public virtual void StopEffectMachineGun(int i) {
		if (networkView.isMine) StopCoroutine("FireRepeat");
		StopCoroutine("EffectUseRepeat");
		EffectStopUseRepeat(weapons[i]);
	}

	[RPC]
	public virtual void EffectHeavyMachineGun(int i) {
		if (networkView.isMine) {
			StopCoroutine("FireRepeat");
			StartCoroutine(FireRepeat(i));
		}

		StopCoroutine("EffectUseRepeat");
		StartCoroutine("EffectUseRepeat", weapons[i]);
	}

	[RPC]
	public virtual void StopEffectHeavyMachineGun(int i) {
		if (networkView.isMine) StopCoroutine("FireRepeat");
		StopCoroutine("EffectUseRepeat");
		EffectStopUseRepeat(weapons[i]);
	}

	[RPC]
	public virtual void EffectGatlingGun(int i) {
		if (networkView.isMine) {
			StopCoroutine("FireRepeat");
			StartCoroutine(FireRepeat(i));
		}

		StopCoroutine("EffectUseRepeat");
		StartCoroutine("EffectUseRepeat", weapons[i]);
	}

	[RPC]
	public virtual void StopEffectGatlingGun(int i) {
		if (networkView.isMine) StopCoroutine("FireRepeat");
		StopCoroutine("EffectUseRepeat");
		EffectStopUseRepeat(weapons[i]);
	}

	/// <summary>
	/// Only the owner fires the single shot; the firing flag set by Use stays true until the button
	/// is released, so neither weapon can fire again before then.
	/// </summary>
	[RPC]
	public virtual void EffectLaser(int i) {
		if (networkView.isMine) FireOnce(i);
		StopCoroutine("EffectUseRepeat");
		EffectUseSingle(weapons[i]);
	}

	[RPC]
	public virtual void StopEffectLaser(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void EffectRailGun(int i) {
		if (networkView.isMine) FireOnce(i);
		StopCoroutine("EffectUseRepeat");
		EffectUseSingle(weapons[i]);
	}

	[RPC]
	public virtual void StopEffectRailGun(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	/// <summary>
	/// Starts an explosive charge: the player is marked busy and explosive, damage ramps up, the
	/// ammo is spent and the player moves at double speed while turning at 1 % speed. The damage is
	/// dealt on release in StopEffectRockets.
	/// </summary>
	[RPC]
	public virtual void EffectRockets(int i) {
		StopCoroutine("EffectUseRepeat");
		busy = true;
		explosive = true;
		PlayRandomVoice(weapons[i].useSounds[0]);
		myAnimatorScript.Play(3, weapons[i].useAnimations[0], 0.15f, 0f, true);
		if (networkView.isMine) {
			StopCoroutine("RampExplosiveDamage");
			StartCoroutine("RampExplosiveDamage");
			FireLaunch(i);
			// SpeedMod keeps any boost already below 1, so a slowdown already in place is not
			// overwritten.
			SpeedMod(2, 0.01f, 1);
		}
	}

	/// <summary>
	/// Releases the charge on every peer; the owner detonates with the current damageMult, bounces
	/// with a 0.2 jump and resets the ramp.
	/// </summary>
	[RPC]
	public virtual void StopEffectRockets(int i) {
		// explosive has to be cleared first, because UndoSpeedMod does nothing while it is set
		// unless forced.
		explosive = false;
		if (networkView.isMine) {
			UndoSpeedMod(false);
			FireDetonate(i);
			StartCoroutine(ForceJump(0.2f));
			damageRamp = 1.0f;
		}

		PlayRandomVoice(weapons[i].useSounds[2]);
		if (!dead) myAnimatorScript.Play(3, weapons[i].useAnimations[1], 0.15f, 0.6f, false);
		StopCoroutine("EffectUseRepeat");
		busy = false;
	}

	/// <summary>
	/// Same as rockets but steering is kept at 40 % and a different launch sound plays.
	/// </summary>
	[RPC]
	public virtual IEnumerator EffectMissiles(int i) {
		StopCoroutine("EffectUseRepeat");
		busy = true;
		explosive = true;
		myAnimatorScript.Play(3, weapons[i].useAnimations[0], 0.15f, 0f, true);
		PlayRandomVoice(weapons[i].useSounds[1]);
		if (networkView.isMine) {
			StopCoroutine("RampExplosiveDamage");
			StartCoroutine("RampExplosiveDamage");
			FireLaunch(i);
			SpeedMod(2, 0.4f, 1);
		}

		return UnityRuntimeServices.EmptyEnumerator;
	}

	/// <summary>
	/// Rises from 0 by 0.1 every 0.2 s while explosive and stops at 3, which takes 6 s; after 2 s
	/// it is 1.0, the normal multiplier.
	/// </summary>
	public virtual IEnumerator RampExplosiveDamage() {
		damageRamp = 0;
		while (explosive) {
			damageRamp += 0.1f;
			damageRamp = Mathf.Clamp(damageRamp, 0, 3);
			yield return new WaitForSeconds(0.2f);
		}
	}

	[RPC]
	public virtual void StopEffectMissiles(int i) {
		explosive = false;
		if (networkView.isMine) {
			UndoSpeedMod(false);
			FireDetonate(i);
			StartCoroutine(ForceJump(0.2f));
			damageRamp = 1.0f;
		}

		PlayRandomVoice(weapons[i].useSounds[3]);
		if (!dead) myAnimatorScript.Play(3, weapons[i].useAnimations[2], 0.15f, 0.6f, false);
		StopCoroutine("EffectUseRepeat");
		busy = false;
	}

	/// <summary>
	/// Bombs stop horizontal movement and jumping (speed and jump boosts 0), cut look speed to 20 %
	/// and lower the camera by 0.6; BombsFall handles the falling sound.
	/// </summary>
	[RPC]
	public virtual void EffectBombs(int i) {
		StopCoroutine("EffectUseRepeat");
		busy = true;
		explosive = true;
		PlayRandomVoice(weapons[i].useSounds[0]);
		myAnimatorScript.Play(3, weapons[i].useAnimations[0], 0.15f, 0f, true);
		if (networkView.isMine) {
			StopCoroutine("RampExplosiveDamage");
			StartCoroutine("RampExplosiveDamage");
			StopCoroutine("BombsFall");
			StartCoroutine("BombsFall", weapons[i].useSounds[1]);
			FireLaunch(i);
			// With jumpBoost 0, JumpCharge returns at once and any forced jump adds nothing until
			// UndoSpeedMod runs.
			SpeedMod(0f, 0.2f, 0f);
			cameraTargetHeight = -0.6f;
		}
	}

	/// <summary>
	/// Polls every 0.1 s: starts the given sound on every peer once the player falls faster than
	/// 0.5 and stops it when the fall ends.
	/// </summary>
	public virtual IEnumerator BombsFall(string audioClip) {
		while (myAnimatorScript.currentSpeed.y > -0.5f) yield return new WaitForSeconds(0.1f);
		networkView.RPC("PlayVoice", RPCMode.All, audioClip);
		while (myAnimatorScript.currentSpeed.y < -0.5f) yield return new WaitForSeconds(0.1f);
		networkView.RPC("StopVoice", RPCMode.All);
	}

	/// <summary>
	/// Detonates the bomb with a 0.3 bounce (jump force 5.9) and restores the camera height; every
	/// peer stops the falling sound first.
	/// </summary>
	[RPC]
	public virtual void StopEffectBombs(int i) {
		explosive = false;
		if (networkView.isMine) {
			StopCoroutine("BombsFall");
			UndoSpeedMod(false);
			FireDetonate(i);
			cameraTargetHeight = 0;
			StartCoroutine(ForceJump(0.3f));
			damageRamp = 1.0f;
		}

		myAudioScript.voice.Stop();
		PlayRandomVoice(weapons[i].useSounds[2]);
		if (!dead) myAnimatorScript.Play(3, weapons[i].useAnimations[1], 0.15f, 0.6f, false);
		StopCoroutine("EffectUseRepeat");
		busy = false;
	}

	/// <summary>
	/// Gives immunity for 10 s by setting armorMod to 0, measured in 0.25 s steps and ended early
	/// by death. The upgrade is captured before RemoveUpgrade replaces it, so the end sound comes
	/// from the item that was used.
	/// </summary>
	[RPC]
	public virtual IEnumerator EffectArmor(int i) {
		// RemoveUpgrade swaps upgrade for NoUpgrade right away, so later reads need this saved
		// reference.
		Item currentUpgrade = upgrade;
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Armor", 10.5f);
		RemoveUpgrade();
		// RequestHit multiplies damage by armorMod, so hits deal 0 until it is set back to 1.
		armorMod = 0;
		float timer = 0;
		while (!(timer >= 10) && !dead) {
			timer += effectLoopTime;
			yield return new WaitForSeconds(effectLoopTime);
		}

		armorMod = 1;
		PlayRandomVoice(currentUpgrade.useSounds[1]);
	}

	[RPC]
	public virtual void StopEffectArmor(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectArmor(int i) { }

	/// <summary>
	/// Triples damage for 10 s through damageMod, which DamageMultiplier reads every frame and
	/// which turns the HUD multiplier coloured.
	/// </summary>
	[RPC]
	public virtual IEnumerator EffectDamage(int i) {
		Item currentUpgrade = upgrade;
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) {
			GameObject damagePrefab = VisualEffectSimple("Damage", 10f);
			((MatchTargets) damagePrefab.GetComponent(typeof(MatchTargets))).Match(damageUpgradeTargets);
		}

		RemoveUpgrade();
		// ResetLocalStats puts this back to 1 when the player dies.
		damageMod = 3.0f;
		float timer = 0;
		while (!(timer >= 10) && !dead) {
			timer += effectLoopTime;
			yield return new WaitForSeconds(effectLoopTime);
		}

		damageMod = 1.0f;
		PlayRandomVoice(currentUpgrade.useSounds[1]);
	}

	[RPC]
	public virtual void StopEffectDamage(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectDamage(int i) { }

	/// <summary>
	/// Makes the player immune to damage type 2 for 2 s through the flaring check in RequestHit;
	/// only the owner casts the flare at nearby enemies.
	/// </summary>
	[RPC]
	public virtual IEnumerator EffectFlares(int i) {
		flaring = true;
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Flares", 3f);
		RemoveUpgrade();
		if (networkView.isMine) FlareCast();
		float timer = 0;
		while (!(timer >= 2) && !dead) {
			timer += effectLoopTime;
			yield return new WaitForSeconds(effectLoopTime);
		}

		flaring = false;
	}

	[RPC]
	public virtual void StopEffectFlares(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectFlares(int i) { }

	/// <summary>
	/// Short-range teleport: the player cannot fire, takes no damage and hops, then after 0.75 s
	/// the owner flies kinematically toward the reticle point while hidden on every peer.
	/// EndEffectFlashBack restores everything on all peers.
	/// </summary>
	[RPC]
	public virtual IEnumerator EffectFlashBack(int i) {
		Item currentUpgrade = upgrade;
		EffectUseSingle(upgrade);
		RemoveUpgrade();
		// canFire stays false until EndEffectFlashBack, so Use ignores every item during the move.
		canFire = false;
		armorMod = 0;
		if (networkView.isMine) StartCoroutine(ForceJump(0.2f));
		yield return new WaitForSeconds(0.75f);
		if (!Global.isDedicatedServer && !Global.headless) {
			var flashBackPrefab = VisualEffectSimple("FlashBack", 1.5f);
		}

		if (networkView.isMine) {
			cameraTruckRange = 0;
			// Destination is the ground hit under the reticle, or a point lookRayRange away if the
			// ray hits nothing.
			var flashCastDirection = (reticleTarget.transform.position - playerCamera.position).normalized;
			RaycastHit flashCastHit;
			var flashCastSomething = Physics.Raycast(playerCamera.position, flashCastDirection, out flashCastHit, lookRayRange, groundCastLayerMask.value);
			Vector3 flashDestination = transform.position;
			if (flashCastSomething) flashDestination = flashCastHit.point;
			else flashDestination = playerCamera.position + flashCastDirection * lookRayRange;
			SetPlayerVisible(false);
			StopCoroutine("GroundCast");
			StopCoroutine("Movement");
			groundCast = false;
			float forceMoveStrength = 20.0f;
			float travelTime = 0;
			var centerOffset = new Vector3(0, 1.1f, 0);
			// Ground snapping and Movement are stopped and the body made kinematic so MovePosition
			// alone drives it.
			rigidbody.isKinematic = true;
			localVelocity.z = forceMoveStrength;
			// Travel always lasts 1.5 s of fixed time at 20 m/s, so it covers at most about 30 m
			// and stops once within 1 m of the destination.
			while (travelTime < 1.5f) {
				if (!(Vector3.Distance(flashDestination, transform.position + centerOffset) <= 1.0f)) {
					var moveDir = (flashDestination - (rigidbody.position + centerOffset)).normalized * forceMoveStrength;
					rigidbody.MovePosition(rigidbody.position + moveDir * Time.fixedDeltaTime);
				}

				travelTime += Time.fixedDeltaTime;
				yield return new WaitForFixedUpdate();
			}

			rigidbody.isKinematic = false;
			StopCoroutine("GroundCast");
			StopCoroutine("Movement");
			StartCoroutine("GroundCast");
			StartCoroutine("Movement");
			networkView.RPC("EndEffectFlashBack", RPCMode.All, currentUpgrade.useSounds[1]);
		} else SetPlayerVisible(false);
	}

	/// <summary>
	/// Runs on every peer at the end of a FlashBack, restoring firing, damage and visibility; the
	/// owner gets its camera truck range back at 0.05.
	/// </summary>
	[RPC]
	public virtual void EndEffectFlashBack(string endSound) {
		if (networkView.isMine) cameraTruckRange = 0.05f;
		armorMod = 1;
		canFire = true;
		SetPlayerVisible(true);
		myAudioScript.PlayVoiceSound(endSound);
	}

	[RPC]
	public virtual void StopEffectFlashBack(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectFlashBack(int i) { }

	/// <summary>
	/// Adds the upgrade's amount to fuel, capped at maxFuel, on every peer.
	/// </summary>
	[RPC]
	public virtual void EffectFuelTank(int i) {
		fuel = Mathf.Clamp(fuel + upgrade.amount, 0, maxFuel);
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("FuelTank", 3f);
		RemoveUpgrade();
	}

	[RPC]
	public virtual void StopEffectFuelTank(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectFuelTank(int i) { }

	/// <summary>
	/// Only the owner launches; a forced charge of 5 gives a jump of 20 times jumpBoost.
	/// </summary>
	[RPC]
	public virtual void EffectEjector(int i) {
		if (networkView.isMine) StartCoroutine(ForceJump(5f));
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Ejector", 1.5f);
		RemoveUpgrade();
	}

	[RPC]
	public virtual void StopEffectEjector(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectEjector(int i) { }

	/// <summary>
	/// Adds the upgrade's amount to health on every peer, capped at maxHealth.
	/// </summary>
	[RPC]
	public virtual void EffectRepair(int i) {
		health = Mathf.Clamp(health + upgrade.amount, 0, maxHealth);
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Repair", 3f);
		RemoveUpgrade();
	}

	[RPC]
	public virtual void StopEffectRepair(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectRepair(int i) { }

	[RPC]
	public virtual IEnumerator EffectSpeed(int i) {
		Item currentUpgrade = upgrade;
		EffectUseSingle(upgrade);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Speed", 5f);
		RemoveUpgrade();
		if (networkView.isMine) SpeedMod(2, 0.4f, 1);
		float timer = 0;
		while (!(timer >= 5) && !dead) {
			timer += effectLoopTime;
			yield return new WaitForSeconds(effectLoopTime);
		}

		if (networkView.isMine) UndoSpeedMod(false);
		PlayRandomVoice(currentUpgrade.useSounds[1]);
	}

	[RPC]
	public virtual void StopEffectSpeed(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectSpeed(int i) { }

	[RPC]
	public virtual void EffectNoUpgrade(int i) { }

	[RPC]
	public virtual void StopEffectNoUpgrade(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectNoUpgrade(int i) { }

	[RPC]
	public virtual void EffectNoWeapon(int i) { }

	[RPC]
	public virtual void StopEffectNoWeapon(int i) {
		StopCoroutine("EffectUseRepeat");
	}

	[RPC]
	public virtual void CancelEffectNoWeapon(int i) { }

	[RPC]
	public virtual void CancelEffect(int i) { }

	/// <summary>
	/// Replaces the upgrade at once, since GetItem without effect never yields.
	/// </summary>
	public virtual void RemoveUpgrade() {
		StartCoroutine(GetItem("NoUpgrade", 2, false));
	}

	/// <summary>
	/// Supplies arrive through GetSupply and Use with slot 3; the amount is applied and supply is
	/// cleared so it cannot be used twice.
	/// </summary>
	[RPC]
	public virtual void EffectHealth(int i) {
		health = Mathf.Clamp(health + supply.amount, 0, maxHealth);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Health", 3f);
		supply = null;
	}

	[RPC]
	public virtual void StopEffectHealth(int i) { }

	[RPC]
	public virtual void CancelEffectHealth(int i) { }

	[RPC]
	public virtual void EffectAmmo(int i) {
		// Ammo supplies only refill the primary weapon, up to its maxAmmo.
		weapons[0].ammo = Mathf.Clamp(weapons[0].ammo + supply.amount, 0, weapons[0].maxAmmo);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Ammo", 3f);
		supply = null;
	}

	[RPC]
	public virtual void StopEffectAmmo(int i) { }

	[RPC]
	public virtual void CancelEffectAmmo(int i) { }

	[RPC]
	public virtual void EffectFuel(int i) {
		fuel = Mathf.Clamp(fuel + supply.amount, 0, maxFuel);
		if (!Global.isDedicatedServer && !Global.headless) VisualEffectSimple("Fuel", 3f);
		supply = null;
	}

	[RPC]
	public virtual void StopEffectFuel(int i) { }

	[RPC]
	public virtual void CancelEffectFuel(int i) { }

	/// <summary>
	/// Loads the effect prefab named "Effect" plus the given name from Resources, attaches it at
	/// the player's origin, tints its materials and particles to the team colour and destroys it
	/// after length seconds.
	/// </summary>
	public virtual GameObject VisualEffectSimple(string name, float length) {
		GameObject effectPrefab = (GameObject) Resources.Load("Prefabs/Effects/" + "Effect" + name, typeof(GameObject));
		var effectObject = (GameObject) Instantiate(effectPrefab, transform.position, transform.rotation);
		((Effect) effectObject.GetComponent(typeof(Effect))).Assign(this);
		effectObject.transform.parent = transform;
		effectObject.transform.localPosition = Vector3.zero;
		effectObject.transform.localRotation = Quaternion.identity;
		Material[] matList = Global.GetMaterials(effectObject);
		foreach (var mat in matList) mat.color = teamColor;
		ParticleSystem[] particleList = Global.GetParticleSystems(effectObject);
		foreach (var particleSystem in particleList) particleSystem.startColor = teamColor;
		if (effectObject) Destroy(effectObject, length);
		return effectObject;
	}

	/// <summary>
	/// Replaces only boosts that are currently 1 or more, so an active slowdown wins: after bombs
	/// set speed to 0, a later Speed upgrade leaves it at 0 until UndoSpeedMod.
	/// </summary>
	public virtual void SpeedMod(float speedMod, float mouseMod, float jumpMod) {
		if (!(speedBoost < 1)) speedBoost = speedMod;
		if (!(mouseBoost < 1)) mouseBoost = mouseMod;
		if (!(jumpBoost < 1)) jumpBoost = jumpMod;
	}

	/// <summary>
	/// Resets all three boosts to 1, but is ignored while an explosive weapon is held unless
	/// forced, as in Respawn and ResetLocalStats.
	/// </summary>
	public virtual void UndoSpeedMod(bool force) {
		if (!explosive || force) {
			speedBoost = 1;
			mouseBoost = 1;
			jumpBoost = 1;
		}
	}

	/// <summary>
	/// Plays the first use sound and a one-shot animation on layer 3.
	/// </summary>
	public virtual void EffectUseSingle(Item thisItem) {
		PlayRandomVoice(thisItem.useSounds[0]);
		myAnimatorScript.Play(3, thisItem.useAnimations[0], 0.15f, 0.5f, false);
	}

	/// <summary>
	/// Loops the first use animation on layer 3 and repeats the first use sound every fireRate
	/// until stopped by name.
	/// </summary>
	public virtual IEnumerator EffectUseRepeat(Item thisItem) {
		myAnimatorScript.Play(3, thisItem.useAnimations[0], 0.15f, 0f, true);
		while (true) {
			myAudioScript.PlayVoiceSound(thisItem.useSounds[0]);
			yield return new WaitForSeconds(thisItem.fireRate);
		}
	}

	/// <summary>
	/// Fades out layer 3 over 0.15 s.
	/// </summary>
	public virtual void EffectStopUseRepeat(Item thisItem) {
		myAnimatorScript.Stop(3, 0.15f);
	}

	/// <summary>
	/// Shows or hides the body, clothing parts and trails; servers and headless instances always
	/// hide them.
	/// </summary>
	public virtual void SetPlayerVisible(bool visible) {
		if (Global.isDedicatedServer || Global.headless) visible = false;
		bodyRenderer.enabled = visible;
		for (int i = 0; i < myClothingScript.playerParts.Length; i++)
			if (myClothingScript.playerParts[i]) myClothingScript.playerParts[i].SetActive(visible);
		for (int i = 0; i < trails.Length; i++) trails[i].enabled = visible;
	}

	/// <summary>
	/// Kinematic dash at 40 m/s toward a point until within 2 m or 2 s pass, then restarts
	/// GroundCast; Movement keeps running meanwhile.
	/// </summary>
	public virtual IEnumerator ForceMoveTo(Vector3 destination) {
		StopCoroutine("GroundCast");
		float forceMoveStrength = 40.0f;
		float travelTime = 0;
		var centerOffset = new Vector3(0, 1.1f, 0);
		rigidbody.isKinematic = true;
		while (!(Vector3.Distance(destination, transform.position + centerOffset) <= 2.0f) && travelTime < 2.0f) {
			var moveDir = (destination - (rigidbody.position + centerOffset)).normalized * forceMoveStrength;
			rigidbody.MovePosition(rigidbody.position + moveDir * Time.fixedDeltaTime);
			travelTime += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}

		rigidbody.isKinematic = false;
		StopCoroutine("GroundCast");
		StartCoroutine("GroundCast");
	}

	/// <summary>
	/// Only logs, at most once every 2.5 s.
	/// </summary>
	[RPC]
	public virtual void Resupply() {
		if (!(Time.time - lastResupplyTime <= 2.5f)) {
			Debug.Log("Resupplying " + PlayerInfo.playerName);
			lastResupplyTime = Time.time;
		}
	}

	/// <summary>
	/// Builds an item from its name and stores it by kind: upgrades in upgrade, weapons in the
	/// given slot, supplies in supply, with unknown names logged.
	/// </summary>
	[RPC]
	public virtual IEnumerator GetItem(string itemType, int slot, bool effect) {
		var myItem = Global.CreateItem(itemType);
		// With effect on, a randomize sound plays and the pickup waits 1 s; without it the method
		// never yields and finishes inside the StartCoroutine call.
		if (effect) {
			myAudioScript.PlayVoiceSound("item_randomize");
			yield return new WaitForSeconds(1.0f);
			myAudioScript.PlayVoiceSound(myItem.getSound);
		}

		// SuperType picks the kind, so a concrete weapon class is matched against Weapon, not its
		// own type.
		Type myType = myItem.SuperType();
		if (RuntimeServices.EqualityOperator(myType, typeof(Upgrade))) GetUpgrade(myItem as Upgrade);
		else if (RuntimeServices.EqualityOperator(myType, typeof(Weapon))) GetWeapon(myItem as Weapon, slot);
		else if (RuntimeServices.EqualityOperator(myType, typeof(Supply))) GetSupply(myItem as Supply);
		else Debug.Log("No such item: " + itemType);
	}

	/// <summary>
	/// The HUD icon is loaded only for the owner.
	/// </summary>
	public virtual void GetUpgrade(Upgrade gotItem) {
		upgrade = gotItem;
		upgradeName = gotItem.ToString();
		if (networkView.isMine) upgradeIcon = (Texture2D) Resources.Load("Textures/" + upgrade.icon, typeof(Texture2D));
	}

	/// <summary>
	/// Both weapons are stopped first so a firing weapon ends its effects before its slot is
	/// replaced.
	/// </summary>
	public virtual void GetWeapon(Weapon gotItem, int slot) {
		StopUse(weapons[1], 1);
		StopUse(weapons[0], 0);
		weapons[slot] = gotItem;
		if (slot == 0) primaryName = weapons[slot].ToString();
		if (slot == 1) secondaryName = weapons[slot].ToString();
		if (networkView.isMine) {
			if (slot == 0) primaryIcon = (Texture2D) Resources.Load("Textures/" + weapons[slot].icon, typeof(Texture2D));
			if (slot == 1) secondaryIcon = (Texture2D) Resources.Load("Textures/" + weapons[slot].icon, typeof(Texture2D));
		}
	}

	/// <summary>
	/// The owner uses a supply as soon as it is picked up.
	/// </summary>
	public virtual void GetSupply(Supply gotItem) {
		supply = gotItem;
		if (networkView.isMine) Use(supply, 3);
	}

	/// <summary>
	/// Every 2 s burns fuel equal to move.sqrMagnitude, keeps the server's copy in sync and handles
	/// running empty.
	/// </summary>
	public virtual IEnumerator PlayerFuel() {
		while (true) {
			// Full forward input costs 1 per tick, so 100 fuel lasts 200 s; under a speed boost of
			// 2 the cost is 4 per tick and standing still costs nothing.
			fuel -= move.sqrMagnitude * 1.0f;
			fuel = Mathf.Clamp(fuel, 0, maxFuel);
			// Clients send the fuel as an integer to the server's copy while the game runs.
			if (Network.isClient && !Level.gameEnded) networkView.RPC("SyncFuel", RPCMode.Server, UnityBuiltins.parseInt(fuel));
			// Humans get a low-fuel warning at 10 or below; at 0 they are marked dead, drop the
			// flag and OutOfFuel runs on every peer. Robots skip this block.
			if (fuel <= 10 && !dead && !robot) {
				myAudioScript.PlayVoiceSound("fuel_low");
				if (fuel <= 0) {
					dead = true;
					StartCoroutine(FlagDrop(rigidbody.velocity));
					networkView.RPC("OutOfFuel", RPCMode.All);
				}
			}

			yield return new WaitForSeconds(2f);
		}
	}

	[RPC]
	public virtual void SyncFuel(int myFuel) {
		fuel = UnityBuiltins.parseFloat(myFuel);
	}

	/// <summary>
	/// Server-side damage resolution. Damage type 2 is ignored while flaring, type 3 kills
	/// outright, and otherwise health drops by damage times armorMod and is clamped to
	/// 0..maxHealth.
	/// </summary>
	[RPC]
	public virtual void RequestHit(int hitDamage, int damageType, NetworkViewID viewID) {
		// Clients also receive this method but do nothing, since only the server resolves hits.
		if (Network.isServer && !dead)
			if (damageType != 2 || !flaring) {
				health -= hitDamage * armorMod;
				health = Mathf.Clamp(health, 0, maxHealth);
				// Type 3 kills even at armorMod 0, because health is set to 0 after the
				// subtraction.
				if (damageType == 3) health = 0;
				// A survivor's new health is sent to all peers; a kill sends Die with one random
				// value so every peer uses the same number.
				if (health > 0) networkView.RPC("TakeHit", RPCMode.All, health, hitDamage, viewID);
				else {
					var deathRandom = Random.Range(0.0f, 1.0f);
					networkView.RPC("Die", RPCMode.All, deathRandom);
					// Kill credit goes to the player behind viewID; the player's own ID, as sent
					// by Impact for fall damage, gives the ground message, and an unassigned ID
					// gives a plain death message.
					if (viewID != NetworkViewID.unassigned)
						if (viewID != networkView.viewID) {
							var hitByPlayer = (Player) NetworkView.Find(viewID).GetComponent(typeof(Player));
							// The new score is sent as the team's current score plus killValue; an
							// attacker with team 0 gets only the chat message.
							if (hitByPlayer.teamNumber == 1) myLevelScript.networkView.RPC("ScoreKill", RPCMode.All, hitByPlayer.playerName, playerName, 1, (Level.alliesScore + Level.killValue));
							else if (hitByPlayer.teamNumber == 2) myLevelScript.networkView.RPC("ScoreKill", RPCMode.All, hitByPlayer.playerName, playerName, 2, (Level.axisScore + Level.killValue));
							((ChatBox) myMenuScript.GetComponent(typeof(ChatBox))).GameMessage(hitByPlayer.playerName + " killed " + playerName + ".", hitByPlayer.teamNumber);
						} else ((ChatBox) myMenuScript.GetComponent(typeof(ChatBox))).GameMessage(playerName + " hit the ground too hard.", teamNumber);
					else ((ChatBox) myMenuScript.GetComponent(typeof(ChatBox))).GameMessage(playerName + " died.", teamNumber);
				}
			}
	}

	/// <summary>
	/// Asks the level to drop the flag with the given velocity, then after 0.1 s clears the shared
	/// has-flag flag.
	/// </summary>
	public virtual IEnumerator FlagDrop(Vector3 dropVelocity) {
		if (Network.isServer) myLevelScript.RequestDropFlag(networkView.viewID, dropVelocity);
		else myLevelScript.networkView.RPC("RequestDropFlag", RPCMode.Server, networkView.viewID, dropVelocity);
		yield return new WaitForSeconds(0.1f);
		SetHasFlag(false);
	}

	[RPC]
	public virtual void SetHasFlag(bool hasFlag) {
		Level.playerHasFlag = hasFlag;
	}

	/// <summary>
	/// Applies server-confirmed health; the attacker's own instance skips the hit effect because
	/// WeaponHitScan or Impact already played it there.
	/// </summary>
	[RPC]
	public virtual void TakeHit(int newHealth, int hitDamage, NetworkViewID viewID) {
		if (!viewID.isMine || viewID == NetworkViewID.unassigned) HitEffect(hitDamage);
		health = newHealth;
	}

	public virtual void StopUseAll() {
		for (int i = 0; i < weapons.Length; i++)
			if (weapons[i].firing) StopUse(weapons[i], i);
	}

	/// <summary>
	/// Damage of 10 or less picks a small hit sound, anything larger a large one, from four
	/// variants; the hit animation is skipped while busy so it does not cut into an explosive
	/// action.
	/// </summary>
	public virtual void HitEffect(int hitDamage) {
		var randomExp = Random.Range(1, 5).ToString();
		string hitString = null;
		if (hitDamage <= 10) hitString = "hit_small_0" + randomExp;
		else hitString = "hit_large_0" + randomExp;
		if (!busy) myAnimatorScript.Play(4, hitString, 0.1f, 0.25f, false);
		PlayRandomVoice(hitString);
	}

	/// <summary>
	/// Flares only matter against a target that is holding an explosive.
	/// </summary>
	[RPC]
	public virtual void RequestFlareHit(NetworkViewID viewID) {
		if (Network.isServer && !dead && explosive) networkView.RPC("TakeFlareHit", RPCMode.All, viewID);
	}

	/// <summary>
	/// The owner of a flared explosive player stops its weapons, which detonates the charge early
	/// through the StopEffect RPCs.
	/// </summary>
	[RPC]
	public virtual void TakeFlareHit(NetworkViewID viewID) {
		if (!viewID.isMine || viewID == NetworkViewID.unassigned) FlareHitEffect();
		if (networkView.isMine && explosive) {
			for (int i = 0; i < weapons.Length; i++)
				if (weapons[i].firing) StopUse(weapons[i], i);
		}
	}

	public virtual void FlareHitEffect() { }

	/// <summary>
	/// Owner only; forces speed boosts back to normal even while explosive and resets damage
	/// scaling.
	/// </summary>
	public virtual void ResetLocalStats() {
		if (networkView.isMine) {
			UndoSpeedMod(true);
			damageMod = 1.0f;
			damageMult = 1.0f;
		}
	}

	/// <summary>
	/// Runs on every peer when the server declares a death: input and firing stop, the player
	/// explodes, then ragdolls. After 3 s respawning is allowed again and the owner reopens the
	/// menu.
	/// </summary>
	[RPC]
	public virtual IEnumerator Die(float deathRandom) {
		if (networkView.isMine) StartCoroutine(FlagDrop(Vector3.zero));
		DisableInput();
		canFire = false;
		dead = true;
		showHud = false;
		ResetLocalStats();
		armorMod = 1;
		explosive = false;
		health = 0;
		myAudioScript.StopEngine();
		var randomExp = Random.Range(1, 5).ToString();
		var expString = "explode_0" + randomExp;
		PlayRandomVoice(expString);
		// When busy the ragdoll starts at once instead of after the 1.5 s death animation.
		if (!busy) {
			myAnimatorScript.Play(4, expString, 0.15f, 1.5f, false);
			Invoke("Ragdoll", 1.5f);
		} else Invoke("Ragdoll", 0f);
		busy = false;
		// canRespawn turns true 3 s after death; the owner, robots included, then lets the level
		// spawn it again.
		yield return new WaitForSeconds(3.0f);
		canRespawn = true;
		if (networkView.isMine) {
			if (!myMenuScript.enabled && !robot) myMenuScript.ToggleMenu();
			myLevelScript.SetSpawning(true);
		}
	}

	[RPC]
	public virtual void ShutDown() {
		DisableInput();
		showHud = false;
		ResetLocalStats();
		armorMod = 1;
		myAudioScript.StopEngine();
	}

	/// <summary>
	/// Same shutdown as Die without an explosion or flag drop; respawn is allowed after 5 s.
	/// </summary>
	[RPC]
	public virtual IEnumerator OutOfFuel() {
		Debug.Log(playerName + " ran out of fuel.");
		DisableInput();
		dead = true;
		showHud = false;
		ResetLocalStats();
		armorMod = 1;
		explosive = false;
		myAudioScript.StopEngine();
		Invoke("Ragdoll", 1.5f);
		busy = false;
		yield return new WaitForSeconds(5.0f);
		canRespawn = true;
		if (networkView.isMine) myLevelScript.SetSpawning(true);
	}

	/// <summary>
	/// Switches the body to physics-driven parts that start with the main body's velocity, disables
	/// the animator and main collider, and on the owner switches to DeathCam and freezes the main
	/// body.
	/// </summary>
	public virtual void Ragdoll() {
		var ragdollParts = Global.GetColliders(ragdollParent);
		foreach (var ragdollPart in ragdollParts) {
			ragdollPart.enabled = true;
			if (ragdollPart.rigidbody) {
				ragdollPart.rigidbody.detectCollisions = true;
				ragdollPart.rigidbody.isKinematic = false;
				ragdollPart.rigidbody.useGravity = true;
				// Each part inherits the main body's velocity so the ragdoll keeps its momentum.
				ragdollPart.rigidbody.velocity = rigidbody.velocity;
			}
		}

		((Animator) ragdollParent.GetComponent(typeof(Animator))).enabled = false;
		collider.enabled = false;
		// The owner stops Movement and makes the root kinematic so it no longer moves on its own.
		if (networkView.isMine) {
			StopCoroutine("PlayerCamera");
			StopCoroutine("DeathCam");
			StartCoroutine("DeathCam");
			StopCoroutine("Movement");
			rigidbody.isKinematic = true;
		}

		myAnimatorScript.enabled = false;
	}

	/// <summary>
	/// Reverses Ragdoll; on the owner it restarts PlayerCamera and Movement and stops DeathCam.
	/// </summary>
	public virtual void UnRagdoll() {
		// Cancels a pending Ragdoll so a respawn inside the 1.5 s death delay is not ragdolled.
		CancelInvoke("Ragdoll");
		var ragdollParts = Global.GetColliders(ragdollParent);
		foreach (var ragdollPart in ragdollParts) {
			ragdollPart.enabled = false;
			if (ragdollPart.rigidbody) {
				ragdollPart.rigidbody.detectCollisions = false;
				ragdollPart.rigidbody.isKinematic = true;
				ragdollPart.rigidbody.useGravity = false;
			}
		}

		((Animator) ragdollParent.GetComponent(typeof(Animator))).enabled = true;
		collider.enabled = true;
		if (networkView.isMine) {
			rigidbody.isKinematic = false;
			StopCoroutine("PlayerCamera");
			StartCoroutine("PlayerCamera");
			StopCoroutine("DeathCam");
			StopCoroutine("Movement");
			StartCoroutine("Movement");
		}

		myAnimatorScript.enabled = true;
	}

	/// <summary>
	/// Server picks the team and a spawn point, then sends Respawn to every peer; element 0 is the
	/// position and the y of element 1 is the heading.
	/// </summary>
	[RPC]
	public virtual void RequestRespawn(int myDesiredTeam) {
		if (Network.isServer) {
			var assignedTeam = Global.AssignTeam(myDesiredTeam);
			var spawnPoint = Global.FindSpawnPoint(assignedTeam);
			var spawnPos = spawnPoint[0];
			var spawnRot = spawnPoint[1].y;
			// A robot that has no team yet spawns where the main camera's view hits the ground,
			// facing back toward the camera.
			if (robot && teamNumber == 0) {
				RaycastHit targetShoot;
				var targetCast = Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out targetShoot, lookRayRange, groundCastLayerMask.value);
				spawnPos = targetShoot.point;
				spawnRot = Quaternion.LookRotation(Camera.main.transform.position - targetShoot.point).eulerAngles.y;
			}

			networkView.RPC("Respawn", RPCMode.All, assignedTeam, spawnPos, spawnRot);
		}
	}

	[RPC]
	public virtual void ForceRequestRespawn() {
		if (Network.isServer) RequestRespawn(Global.desiredTeam);
		else if (networkView.isMine) networkView.RPC("RequestRespawn", RPCMode.Server, Global.desiredTeam);
	}

	/// <summary>
	/// Moves both the serialized state and the animator to the new pose, yawed by newRot degrees.
	/// </summary>
	public virtual void Tele(Vector3 newPos, float newRot) {
		mySerializedScript.Teleport(newPos, Quaternion.Euler(0, newRot, 0));
		myAnimatorScript.Teleport(newPos, Quaternion.Euler(0, newRot, 0));
	}

	/// <summary>
	/// Runs on every peer. The order matters: the player is teleported and given the team, the
	/// ragdoll undone, the loops restarted, state reset, then Initialize and Broadcast(true)
	/// rebuild the character and equipment everywhere.
	/// </summary>
	[RPC]
	public virtual void Respawn(int assignedTeam, Vector3 spawnPos, float spawnRot) {
		// Stamping the impact time blocks Impact for 0.5 s, so landing at the spawn point does no
		// damage.
		lastImpactTime = Time.time;
		Tele(spawnPos, spawnRot);
		teamNumber = assignedTeam;
		UnRagdoll();
		PlayerStart();
		dead = false;
		canRespawn = false;
		ResetLocalStats();
		armorMod = 1;
		explosive = false;
		busy = false;
		canFire = true;
		UndoSpeedMod(true);
		myAnimatorScript.ChangeState("Ground Movement", 0, 0.01f);
		myAnimatorScript.playerAnimator.SetLayerWeight(3, 0f);
		health = maxHealth;
		fuel = maxFuel;
		Initialize();
		// The reset broadcast also reaches this instance, so SetStats and SetEquipment rebuild
		// team visuals and items here as well.
		Broadcast(true);
	}

	/// <summary>
	/// Keeps the three reticle quads facing the camera target every frame and hides them when the
	/// HUD is off; robots and headless instances turn the HUD off and stop.
	/// </summary>
	public virtual IEnumerator Reticle() {
		if (robot || Global.headless) {
			enableHud = false;
			showHud = false;
			reticleCenter.renderer.enabled = false;
			reticleLevel.renderer.enabled = false;
			reticleTarget.renderer.enabled = false;
			yield break;
		}

		while (true) {
			var showReticle = showHud && enableHud;
			reticleCenter.renderer.enabled = showReticle;
			reticleLevel.renderer.enabled = showReticle;
			reticleTarget.renderer.enabled = showReticle;
			reticleCenter.LookAt(cameraTarget);
			reticleLevel.LookAt(cameraTarget);
			reticleTarget.LookAt(cameraTarget);
			var centerAngles = reticleCenter.localEulerAngles;
			// The centre reticle rolls at twice the camera's roll.
			centerAngles.z = playerCamera.localEulerAngles.z * 2;
			reticleCenter.localEulerAngles = centerAngles;
			// The level reticle has its world roll forced to 0 so it stays level with the horizon.
			var levelAngles = reticleLevel.eulerAngles;
			levelAngles.z = 0;
			reticleLevel.eulerAngles = levelAngles;
			yield return null;
		}
	}

	/// <summary>
	/// Rounds and left-pads with zeros to three characters: 7.6 becomes "008".
	/// </summary>
	public virtual string FormatFloat(float myFloat) {
		return Mathf.RoundToInt(myFloat).ToString().PadLeft(3, "0"[0]);
	}

	public virtual string FormatInt(int myInt) {
		return myInt.ToString().PadLeft(3, "0"[0]);
	}

	/// <summary>
	/// Health of 20 or less and fuel of 10 or less are wrapped in a rich-text colour tag for the
	/// HUD.
	/// </summary>
	public virtual void FormatStats() {
		if (health > 20) healthString = FormatInt(health);
		else healthString = "<color=#ff3333ff>" + FormatInt(health) + "</color>";
		if (fuel > 10) fuelString = FormatFloat(fuel);
		else fuelString = "<color=#ff3333ff>" + FormatFloat(fuel) + "</color>";
	}

	/// <summary>
	/// Computes the speed-based damage multiplier every frame and formats its HUD label.
	/// </summary>
	public virtual IEnumerator DamageMultiplier() {
		float smoothLocalVelocityMagnitude = default;
		while (true) {
			smoothLocalVelocityMagnitude = Mathf.Lerp(smoothLocalVelocityMagnitude, localVelocityMagnitude, Time.deltaTime * 2);
			// The speed factor runs from 0.1 at smoothed speed 1 or less to 1.0 at 10 or more; at
			// speed 5.5 InverseLerp gives 0.5, so the factor is 0.5, then scaled by damageMod and
			// damageRamp.
			damageMult = damageMod * damageRamp * (Mathf.Clamp(Mathf.InverseLerp(1, 10, smoothLocalVelocityMagnitude) * 10, 1, 10) * 0.1f);
			var finalDamage = Mathf.RoundToInt(damageMult * 10);
			// The label shows the multiplier times 10 as "x" plus a number, with font size 20 plus
			// 2.5 per point clamped to 20..45; x10 gives size 45.
			var damageSize = (int) (20 + finalDamage * 2.5f);
			damageSize = Mathf.Clamp(damageSize, 20, 45);
			damageString = "<size=" + damageSize.ToString() + ">x" + finalDamage.ToString() + "</size>";
			if (damageMod > 1.1f) damageString = "<color=#ff4411ff>" + damageString + "</color>";
			yield return null;
		}
	}

	/// <summary>
	/// Slots that are still null keep their previous string.
	/// </summary>
	public virtual void FormatAmmo() {
		if (weapons[0] != null) primaryString = FormatFloat(weapons[0].ammo);
		if (weapons[1] != null) secondaryString = FormatFloat(weapons[1].ammo);
	}

	/// <summary>
	/// Draws the HUD only while the game runs and both HUD flags are on; the rectangles come from
	/// InitializeSettings.
	/// </summary>
	public virtual void OnGUI() {
		if (!Level.gameEnded && showHud && enableHud) {
			GUI.skin = skin;
			GUI.DrawTexture(primaryGauge, primaryIcon);
			GUI.DrawTexture(secondaryGauge, secondaryIcon);
			GUI.DrawTexture(upgradeGauge, upgradeIcon);
			GUI.DrawTexture(healthGauge, healthIcon);
			GUI.DrawTexture(fuelGauge, fuelIcon);
			GUI.Label(primaryCount, primaryString);
			GUI.Label(secondaryCount, secondaryString);
			GUI.Label(healthCount, healthString);
			GUI.Label(fuelCount, fuelString);
			GUI.Label(damageRect, damageString, skin.customStyles[0]);
			GUI.Label(timeRect, Level.levelTimeString, skin.customStyles[0]);
		}
	}

	public virtual void OnCollisionEnter(Collision collision) { }

	/// <summary>
	/// Owner-only landing handler called by GroundCast at touchdown, at most once every 0.5 s; it
	/// handles catapult landings, fall damage or a landing sound depending on vertical speed.
	/// </summary>
	public virtual void Impact(Vector3 velocity) {
		if (networkView.isMine) {
			// The stamp is set before any checks, so a second landing within 0.5 s is ignored.
			if (!(Time.time - lastImpactTime <= 0.5f)) {
				lastImpactTime = Time.time;
				var localSpeed = Mathf.RoundToInt(new Vector2(velocity.x, velocity.z).magnitude);
				var verticalSpeed = Mathf.RoundToInt(velocity.y);
				// Only downward speeds of at least 1 on an actual ground collider count.
				if (verticalSpeed <= -1 && groundCastHit.collider)
					if (!groundCastHit.collider.GetComponent(typeof(Catapult))) {
						if (!(Mathf.Abs(verticalSpeed) < minFallDamageSpeed)) {
							// Fall damage is twice the vertical speed minus 15, at least 1;
							// landing at -20 deals 25, and -15 is the first speed that hurts.
							var fallDamage = (int) Mathf.Clamp(Mathf.Abs(verticalSpeed) * 2 - minFallDamageSpeed, 1, 999999);
							// The local hit effect plays only if the player is expected to
							// survive; the server gets the player's own view ID so a death reads
							// as hitting the ground.
							if (health - fallDamage > 0) HitEffect(fallDamage);
							if (Network.isServer) RequestHit(fallDamage, 0, networkView.viewID);
							else networkView.RPC("RequestHit", RPCMode.Server, fallDamage, 0, networkView.viewID);
							if (explosive) StopUseAll();
						} else {
							// Softer landings play a sound whose volume rises from 0 at -3 to 1 at
							// -7; landing at -5 plays at 0.5.
							var landVolume = Mathf.InverseLerp(-3, -7, verticalSpeed);
							var randomExp = Random.Range(1, 5).ToString();
							var landString = "land_0" + randomExp;
							networkView.RPC("PlayBodySound", RPCMode.All, landString, landVolume);
						}
					} else {
						var catapultScript = (Catapult) groundCastHit.collider.GetComponent(typeof(Catapult));
						// Landing on a catapult sends its id to every peer and deals no fall
						// damage.
						myLevelScript.networkView.RPC("CatapultLand", RPCMode.All, catapultScript.myId);
					}
			}
		}
	}
}
