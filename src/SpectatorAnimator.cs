/*
 * Drives the spectator's Animator: it puts layers 0 and 1 at full weight and starts the Idle
 * state. Each frame it copies the Spectator's cameraPitch into the Pitch float, so the model
 * follows the look angle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SpectatorAnimator : MonoBehaviour
{
	public Spectator mySpectatorScript;
	public Animator spectatorAnimator;
	
	public virtual void Start()
	{
		LayerWeight(0, 1.0f);
		LayerWeight(1, 1.0f);
		spectatorAnimator.Play("Idle", 0);
		StartCoroutine("AnimatorLoop");
	}
	
	public virtual void LayerWeight(int layer, float weight)
	{
		spectatorAnimator.SetLayerWeight(layer, weight);
	}
	
	public virtual IEnumerator AnimatorLoop()
	{
		while(true)
		{
			//blendfloat
			spectatorAnimator.SetFloat("Pitch", mySpectatorScript.cameraPitch);
			yield return null;
		}
	}
}
