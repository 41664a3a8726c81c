/*
 * Spins the spinner transform about its local z axis every frame. StartSpin stops any running
 * spin, then picks a speed-driven spin when given a PlayerAnimator and a constant 20 degrees per
 * second otherwise.
 */
using UnityEngine; 
using System.Collections; 
using System;

[System.Serializable]
public class HatSpin : MonoBehaviour {
	
	public Transform spinner;
	private PlayerAnimator animatorScript;

	public virtual void StartSpin(PlayerAnimator myAnimator) {
		StopCoroutine("Spin");
		StopCoroutine("SpinIdle");
		animatorScript = myAnimator;
		if(animatorScript)		
			StartCoroutine("Spin");
		else
			StartCoroutine("SpinIdle");
	}

	public virtual IEnumerator Spin() {
		float spinSpeed = 20;
		while(true) {
			// Degrees per second are 20 plus 100 times currentSpeed.z, so z = 0.5 gives 70.
			spinSpeed = (20 + (animatorScript.currentSpeed.z * 100));
			spinner.Rotate(0, 0, spinSpeed * Time.deltaTime, Space.Self);
			yield return null;
		}
	}

	public virtual IEnumerator SpinIdle() {
		var spinSpeed = 20;
		while(true) {
			spinner.Rotate(0, 0, spinSpeed * Time.deltaTime, Space.Self);
			yield return null;
		}
	}
}
