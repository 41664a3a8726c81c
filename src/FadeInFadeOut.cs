/*
 * Fades the shared material's alpha from zero up to fadeAmount, one step per physics update.
 * Unless infinite is set, it then waits waitTime seconds and fades back down to zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeInFadeOut : MonoBehaviour {

	public float fadeTime = 0.5f;
	public float waitTime = 2.0f;
	public float fadeAmount = 0.5f;
	public bool infinite;
 
	public virtual void Start() {
		StartCoroutine("Fade");
	}
	public virtual IEnumerator Fade() {
		var alpha = 0;
		// make sure that active color is gone
		var col = renderer.sharedMaterial.color;
		col.a = alpha;
		renderer.sharedMaterial.color = col;
 
		// fade in
		while(renderer.sharedMaterial.color.a < fadeAmount) {
			// The step is fixedDeltaTime / fadeTime clamped to 0.005..1. With a 0.02 s step and
			// fadeTime 0.5 that is 0.04, so alpha passes 0.5 after 13 steps and lands slightly
			// above it, at 0.52.
			var myAlpha = renderer.sharedMaterial.color.a + Mathf.Clamp(Time.fixedDeltaTime / fadeTime, 0.005f, 1.0f);
			var c = renderer.sharedMaterial.color;
			c.a = myAlpha;
			renderer.sharedMaterial.color = c;
			yield return new WaitForFixedUpdate();
		}
 
		// fade out
		if(infinite == false) {
			yield return new WaitForSeconds(waitTime);
			while(renderer.sharedMaterial.color.a > 0) {
				var myAlpha = renderer.sharedMaterial.color.a - Mathf.Clamp(Time.fixedDeltaTime / fadeTime, 0.005f, 1.0f);
				var c = renderer.sharedMaterial.color;
				c.a = myAlpha;
				renderer.sharedMaterial.color = c;
				yield return new WaitForFixedUpdate();
			}
		}
	}
}
