/*
 * Receives animation event callbacks and forwards footstep events to PlayerAudio; the voice
 * callbacks have empty bodies.
 */
using UnityEngine;

[System.Serializable]
public class PlayerAnimatorEventHandler : MonoBehaviour {
	public Player playerScript;
	public PlayerAudio playerAudioScript;

	public virtual void FootStep() {
		playerAudioScript.FootStep();
	}
	
	public virtual void Voice(string name) {
	}
	
	public virtual void VoiceLoop(string name) {
	}
	
	public virtual void VoiceOnce(string name) {
	}
	
	public virtual void VoiceInOut(string name, float time) {
	}
}
