/*
 * Drives the player's Animator from its moving transform and from flags read off the Player
 * script. GetVelocity samples position, yaw and Player state at the network send rate.
 * AnimatorLoop smooths those samples every frame into animator parameters and layer weights, and
 * cross-fades between ground, duck and air states when the grounded or jump-charging flags change.
 * Play, Stop and CancelAnim fade extra layers in and out, with targetLayerWeight counting
 * overlapping requests per layer. Start sets the initial weights and launches both loops.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerAnimator : MonoBehaviour {
	public Player myPlayerScript;
	public Animator playerAnimator;
	private float myCameraPitch;
	private float myCameraSmoothing;
	private bool myJumpCharging;
	private bool myGroundCast;
	private bool myArmsHit;
	/// <summary>
	/// Local-space velocity (z forward, x sideways) in units per second; PlayerAudio reads it for
	/// engine pitch and footstep volume.
	/// </summary>
	public Vector3 currentSpeed;
	private float currentRotationSpeed;
	/// <summary>
	/// Position and yaw from the previous sample, used as the baseline for the next difference.
	/// </summary>
	private Vector3 position;
	private float rotation;
	private float smoothXSpeed;
	private float smoothYSpeed;
	private float smoothZSpeed;
	private float smoothYRot;
	private float smoothPitch;
	/// <summary>
	/// ChangeState and Play store their arguments here, and the started coroutine copies them as it
	/// begins, so a later call does not alter a fade already running.
	/// </summary>
	private string changeStateName;
	private float changeTime;
	private int changeLayer;
	private string playStateName;
	private float playFadeTime;
	private float playDuration;
	private bool playForever;
	/// <summary>
	/// Per-layer count of Play requests still holding the layer up, for layers 0 to 4; it is
	/// clamped so it never goes below zero.
	/// </summary>
	private float[] targetLayerWeight = new float[5];
	private float stopFadeTime;
	
	public virtual void Start() {			
		LayerWeight(0, 1f);
		LayerWeight(2, 1f);
		LayerWeight(3, 0f);
		LayerWeight(4, 0f);
		StartCoroutine("GetVelocity");
		StartCoroutine("AnimatorLoop");
	}
	
	public virtual IEnumerator GetVelocity() {
		// Sample interval in seconds: a send rate of 15 gives about 0.067 s, so moving 0.5 units
		// in one interval yields 7.5 units per second.
		float rate= 1/Network.sendRate;
		

		while(true) {			
			currentSpeed = transform.InverseTransformDirection((transform.position - position) / rate);
			position = transform.position;
			// DeltaAngle handles wraparound, so going from 350 to 10 degrees counts as +20, not
			// -340. The result is negated and converted to radians per second.
			currentRotationSpeed = Mathf.DeltaAngle(rotation, transform.eulerAngles.y) * -Mathf.Deg2Rad / rate;
			rotation = transform.eulerAngles.y;
			myCameraPitch = myPlayerScript.cameraPitch;
			myCameraSmoothing = myPlayerScript.cameraSmoothing;
			myJumpCharging = myPlayerScript.jumpCharging;
			myGroundCast = myPlayerScript.groundCast;
			myArmsHit = myPlayerScript.armsHit;
	
			yield return new WaitForSeconds(rate);
		}
	}
	
	public virtual IEnumerator AnimatorLoop() {
		int groundedHash = Animator.StringToHash("Grounded");
		int jumpChargingHash = Animator.StringToHash("JumpCharging");
		int armsHitHash = Animator.StringToHash("ArmsHit");
		int zSpeedHash = Animator.StringToHash("ZSpeed");
		int xSpeedHash = Animator.StringToHash("XSpeed");
		int ySpeedHash = Animator.StringToHash("YSpeed");
		int rotSpeedHash = Animator.StringToHash("RotSpeed");
		int pitchHash = Animator.StringToHash("Pitch");
		
		// Grounded is held false for one frame and then set true, so the loop always starts from a
		// grounded value.
		playerAnimator.SetBool(groundedHash, false);
		yield return null;
		playerAnimator.SetBool(groundedHash, true);
						
		while(true) {
			smoothXSpeed = Mathf.Lerp(smoothXSpeed, currentSpeed.x, Time.deltaTime * 5);
			// Vertical speed uses a factor of 1 against 5 for the other axes, so it settles more
			// slowly.
			smoothYSpeed = Mathf.Lerp(smoothYSpeed, currentSpeed.y, Time.deltaTime * 1);
			smoothZSpeed = Mathf.Lerp(smoothZSpeed, currentSpeed.z, Time.deltaTime * 5);
			smoothYRot = Mathf.Lerp(smoothYRot, currentRotationSpeed, Time.deltaTime * 5); 
			smoothPitch = Mathf.Lerp(smoothPitch, myCameraPitch, Time.deltaTime * myCameraSmoothing); 
			
			// Movement layer weight grows with smoothed speed: forward speed 4 alone gives 0.6.
			float moveWeight = Mathf.Abs(smoothZSpeed) * 0.15f + Mathf.Abs(smoothYRot) * 0.1f + Mathf.Abs(smoothXSpeed) * 0.1f;
			playerAnimator.SetLayerWeight(1, moveWeight);
			
			// Absolute pitch is mapped from 0–60 degrees onto 0–1, so 30 degrees gives 0.5 and 60
			// or more gives 1.
			float pitchWeight = Mathf.InverseLerp(0, 60, Mathf.Abs(smoothPitch));
			playerAnimator.SetLayerWeight(2, pitchWeight);
			
			bool getGrounded = playerAnimator.GetBool(groundedHash);
			bool getJumpCharging = playerAnimator.GetBool(jumpChargingHash);
			// On landing the state becomes Duck if a jump is charging, otherwise Ground, with a
			// 0.15 s fade; leaving the ground goes to Air with a quicker 0.05 s fade.
			if(getGrounded != myGroundCast) {
				if(myGroundCast) {
					if(myJumpCharging) {
						ChangeState("Duck Movement", 0, 0.15f);
					} else {
				 		ChangeState("Ground Movement", 0, 0.15f);
					}
				} else {
					ChangeState("Air Movement", 0, 0.05f);
				}
						
				playerAnimator.SetBool(groundedHash, myGroundCast);
			}			

			// Re-read after the grounded update above, so a landing handled this frame counts as
			// grounded here.
			getGrounded = playerAnimator.GetBool(groundedHash);
			getJumpCharging = playerAnimator.GetBool(jumpChargingHash);
			// Jump-charge changes only switch between Duck and Ground while grounded; in the air
			// the flag is stored without a cross-fade.
			if(getJumpCharging != myJumpCharging) {
				if(myJumpCharging) {
					if(getGrounded) {					
						ChangeState("Duck Movement", 0, 0.15f);
					}
				} else if(getGrounded)  {
					ChangeState("Ground Movement", 0, 0.15f);
				}
				
				playerAnimator.SetBool(jumpChargingHash, myJumpCharging);
			}
			
			playerAnimator.SetBool(armsHitHash, myArmsHit);
			playerAnimator.SetFloat(zSpeedHash, smoothZSpeed);
			playerAnimator.SetFloat(xSpeedHash, smoothXSpeed);
			playerAnimator.SetFloat(ySpeedHash, smoothYSpeed);
			playerAnimator.SetFloat(rotSpeedHash, smoothYRot);
			playerAnimator.SetFloat(pitchHash, smoothPitch);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Moves the sampling baseline to the new pose and zeroes all speeds, so the next sample does
	/// not read the jump as a huge velocity. Restarting AnimatorLoop repeats its Grounded toggle.
	/// </summary>
	public virtual void Teleport(Vector3 telePos, Quaternion teleRot) {
		position = telePos;
		rotation = teleRot.eulerAngles.y;
		currentSpeed = Vector3.zero;
		currentRotationSpeed = 0f;
		smoothXSpeed = 0f;
		smoothYSpeed = 0f;
		smoothZSpeed = 0f;
		smoothYRot = 0f;
		StopCoroutine("AnimatorLoop");
		StartCoroutine("AnimatorLoop");
	}
		
	public virtual void ChangeState(string stateName, int layer, float time) {
		// Cancels any pending cross-fade, so only the latest requested state is applied.
		StopCoroutine("Change");
	
		changeStateName = stateName;
		changeTime = time;
		changeLayer = layer;
		StartCoroutine("Change");
	}
	
	public virtual IEnumerator Change() {
		int layer = changeLayer;
		string stateName = changeStateName;
		float time = changeTime;
		// Waits until the layer has finished its current transition before cross-fading, so the
		// new fade starts from a settled state.
		while(playerAnimator.IsInTransition(layer)) {
			yield return null;
		}		
		
		playerAnimator.CrossFade(stateName, time, layer);
		
	}
	
	public virtual void Play(int layer, string stateName, float fadeTime, float duration, bool forever) {
		playStateName = stateName;
		playFadeTime = fadeTime;
		playDuration = duration;
		playForever = forever;
		StartCoroutine("PlayAnim", layer);
	}

	public virtual IEnumerator PlayAnim(int layer) {
		string myPlayStateName = playStateName;
		float myPlayFadeTime = playFadeTime;
		float myPlayDuration = playDuration;
		bool myPlayForever = playForever;
				
		playerAnimator.Play(myPlayStateName, layer);
		float weight = playerAnimator.GetLayerWeight(layer);
		// Registers this request and raises the layer weight by 1/fadeTime per second until it
		// reaches the clamped target; a fade time of 0.2 reaches full weight in 0.2 s.
		targetLayerWeight[layer] += 1;
		targetLayerWeight[layer] = Mathf.Clamp(targetLayerWeight[layer], 0, Mathf.Infinity);
		while(weight < Mathf.Clamp01(targetLayerWeight[layer])) {
			weight += Time.deltaTime / myPlayFadeTime;
			weight = Mathf.Clamp01(weight);
			playerAnimator.SetLayerWeight(layer, weight);
			yield return null;
		}
		
		
		// A forever play drops its request count at once but leaves the weight raised, so it stays
		// visible until Stop or CancelAnim.
		if(myPlayForever) {
			targetLayerWeight[layer] -= 1;
			targetLayerWeight[layer] = Mathf.Clamp(targetLayerWeight[layer], 0, Mathf.Infinity);
			yield break;
		}
		
		float time = 0;
		while(time < myPlayDuration) {
			time += Time.deltaTime;
			yield return null;
		}
		
		// After the duration, releases this request and fades down only to what other requests
		// still hold: with one other Play active the target stays 1 and the weight stays up.
		targetLayerWeight[layer] -= 1;
		targetLayerWeight[layer] = Mathf.Clamp(targetLayerWeight[layer], 0, Mathf.Infinity);

		while(!playForever && weight > Mathf.Clamp01(targetLayerWeight[layer])) {
			weight -= Time.deltaTime / myPlayFadeTime;
			weight = Mathf.Clamp01(weight);
			playerAnimator.SetLayerWeight(layer, weight);
			yield return null;
		}
		
		// Layer 4 is also faded fully out and reset once no requests remain.
		if(layer == 4 && targetLayerWeight[layer]==0) {
			weight = playerAnimator.GetLayerWeight(layer);
			while(weight > 0) {
				weight -= Time.deltaTime / myPlayFadeTime;
				weight = Mathf.Clamp01(weight);
				playerAnimator.SetLayerWeight(layer, weight);
				yield return null;
			}		
			CancelAnim(layer);
		}
	}
	
	public virtual void Stop(int layer, float fadeTime) {
		stopFadeTime = fadeTime;
		StartCoroutine("StopAnim", layer);
	}
	
	/// <summary>
	/// Zeroes the weight and puts the layer into the "None" state.
	/// </summary>
	public virtual void CancelAnim(int layer) {
		playerAnimator.SetLayerWeight(layer, 0f);
		playerAnimator.Play("None", layer);
	}
	
	public virtual IEnumerator StopAnim(int layer) {
		float myStopFadeTime = stopFadeTime;
		float weight = playerAnimator.GetLayerWeight(layer);
		// Discards every outstanding request count for the layer, then fades from the current
		// weight to zero at 1/fadeTime per second.
		targetLayerWeight[layer] = 0;
		
		while(weight > Mathf.Clamp01(targetLayerWeight[layer])) {
			weight -= Time.deltaTime / myStopFadeTime;
			weight = Mathf.Clamp01(weight);
			playerAnimator.SetLayerWeight(layer, weight);
			yield return null;
		}		
		
		if(targetLayerWeight[layer] <= 0) {
			CancelAnim(layer);
		}
	}
	
	public virtual void LayerWeight(int layer, float weight) {
		playerAnimator.SetLayerWeight(layer, weight);
	}
}
