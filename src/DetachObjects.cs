/*
 * After detachTime seconds, stops the particle systems that Global.GetParticleSystems returns for
 * each detachable and unparents it, so it no longer follows this object's transform.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class DetachObjects : MonoBehaviour {
	
	public GameObject[] detachables;
	public float detachTime;

	public virtual IEnumerator Start () {
		yield return new WaitForSeconds(detachTime);
		
		for(var i = 0; i < detachables.Length; i++) {
		
			var particleSystems = Global.GetParticleSystems(detachables[i]);
			for(var p = 0; p < particleSystems.Length; p++)
				particleSystems[p].Stop();
			
			detachables[i].transform.parent = null;
		}
	}
}
