/*
 * Plays a player's engine, voice, body and footstep sounds. LoadAudio loads clip sets from
 * Resources and indexes each by clip name, and the RPC handlers look clips up by those names, so
 * it must run first. The engine plays a start clip and then a loop, with pitch following the
 * animator's measured speed. On dedicated servers and headless instances most methods return
 * early.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerAudio : MonoBehaviour {
	public Player playerScript;
	public PlayerAnimator myAnimatorScript;
	public AudioSource voice;
	public AudioSource engine;
	[HideInInspector]
	public string voicePack = "Male01";
	[HideInInspector]
	public AudioClip[] planeSounds;
	public AudioClip[] engineSounds;
	[HideInInspector]
	public AudioClip[] humanSounds;
	[HideInInspector]
	public AudioClip[] bodySounds;
	public AudioClip[] footSounds;
	private int footStepClip;
	private float lastStepTime;
	/// <summary>
	/// Thirty-one indices from 0 to 3, cycled so footsteps vary; footSounds needs at least four
	/// clips.
	/// </summary>
	private int[] stepPattern = new int[]{0, 2, 3, 1, 2, 0, 3, 0, 1, 3, 2, 0, 1, 3, 0, 3, 2, 1, 0, 3, 1, 2, 3, 0, 2, 3, 0, 1, 2, 1, 3};
	private System.Collections.Generic.Dictionary<string, int> humanDict;
	private System.Collections.Generic.Dictionary<string, int> planeDict;
	private System.Collections.Generic.Dictionary<string, int> bodyDict;
	private float enginePitch;
	private float smoothEnginePitch;
	
	public virtual void LoadAudio() {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}		
		humanSounds = Resources.LoadAll<AudioClip>("Audio/Human/" + voicePack);
		planeSounds = Resources.LoadAll<AudioClip>("Audio/Plane");
		bodySounds = Resources.LoadAll<AudioClip>("Audio/Human/Body");
		humanDict = new System.Collections.Generic.Dictionary<string, int>();
		planeDict = new System.Collections.Generic.Dictionary<string, int>();
		bodyDict = new System.Collections.Generic.Dictionary<string, int>();
		for(int i=0; i<humanSounds.Length; i++) {
			// Dictionary.Add throws if two clips in a set share a name.
			humanDict.Add(humanSounds[i].name, i);
		}
		for(int i=0; i<planeSounds.Length; i++) {
			planeDict.Add(planeSounds[i].name, i);
		}
		for(int i=0; i<bodySounds.Length; i++) {
			bodyDict.Add(bodySounds[i].name, i);
		}
		StartEngine();
	}
		
	public virtual IEnumerator PitchEngine() {
		float enginePitch=default(float);
		
		while(true) {
			// Speed 5 gives 25 × 0.01 = 0.25, so pitch approaches 1.25 and volume 0.1875; at speed
			// 10 or more the pitch caps at 2.
			enginePitch = Mathf.Clamp01(myAnimatorScript.currentSpeed.sqrMagnitude * 0.01f);
			smoothEnginePitch = Mathf.Lerp(smoothEnginePitch, enginePitch, Time.fixedDeltaTime * 4);
			engine.pitch = 1 + smoothEnginePitch;
			engine.volume = engine.pitch * 0.15f;
			yield return new WaitForFixedUpdate();
		}
	}
	
	public virtual void StartEngine() {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}		
		// Both coroutines are stopped before restarting, so repeated calls never leave two engine
		// loops running.
		StopCoroutine("EngineOn");
		StopCoroutine("PitchEngine");
		StartCoroutine("PitchEngine");
		StartCoroutine("EngineOn");
	}
	
	public virtual void StopEngine() {
		StopCoroutine("EngineOn");
		EngineOff();
		StopCoroutine("PitchEngine");
	}
	
	public virtual IEnumerator EngineOn() {
 		engine.loop = false;
		// Index 0 is the start clip; after it finishes, index 1 loops, and EngineOff plays index 2
		// once.
		engine.clip = engineSounds[0];
		engine.Play();
		while(engine.isPlaying) {
			yield return null;
		}
		engine.loop = true;
		engine.clip = engineSounds[1];
		engine.Play();
	}
	
	public virtual void EngineOff() {
		engine.loop = false;
		engine.clip = engineSounds[2];
		engine.Play();
	}
	
	public virtual void InitializeAudio() {
		// The owning player's voice has Doppler turned off.
		if(networkView.isMine) {
			voice.dopplerLevel = 0f;
		}
	}
	
	[RPC]
	public virtual void PlayBodySound(string sound, float volume) {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}
		
		voice.PlayOneShot(bodySounds[bodyDict[sound]], volume);
	}
		
	[RPC]
	public virtual void PlayVoiceSound(string sound) {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}
		
		voice.PlayOneShot(planeSounds[planeDict[sound]], voice.volume);
	}

	[RPC]
	public virtual void PlayHumanVoiceSound(string sound) {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}
		
		voice.PlayOneShot(humanSounds[humanDict[sound]], 1f);
	}
		
	[RPC]
	public virtual void PlayVoice(string sound) {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}
		
		// Unlike the one-shot methods, this replaces the source clip, so StopVoice can pause it.
		voice.clip = planeSounds[planeDict[sound]];
		voice.Play();
	}
	
	[RPC]
	public virtual void StopVoice() {
		voice.Pause();
	}
	
	public virtual void FootStep() {
		if(Global.isDedicatedServer || Global.headless) {
			return;
		}
		
		// Steps within 0.25 s of the last one are dropped, so overlapping animation events make
		// one sound.
		if(Time.time - lastStepTime <= 0.25f) {
			return;
		}		
		lastStepTime = Time.time;
		// Volume is squared speed × 0.005: speed 10 gives 0.5, and about 14.1 or more gives full
		// volume.
		voice.PlayOneShot(footSounds[stepPattern[footStepClip % stepPattern.Length]], Mathf.Clamp01(myAnimatorScript.currentSpeed.sqrMagnitude * 0.005f));
		footStepClip++;
	}
}
