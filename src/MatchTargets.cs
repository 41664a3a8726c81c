/*
 * Each frame copies every non-null target's position and rotation onto the follower at the same
 * index, applying rotationMod as a local Euler offset. followers needs at least as many entries as
 * targets.
 */
using UnityEngine; 
using System;

[System.Serializable]
public class MatchTargets : MonoBehaviour {
	
	public Transform[] followers;
	public Transform[] targets;
	public Vector3 rotationMod;

	public virtual void Match(Transform[] myTargets) {
		targets = myTargets;
	}
	
	public virtual void Update() {	
		for(var i = 0; i < targets.Length; i++) {
			if(targets[i]) {
				followers[i].position = targets[i].position;
				followers[i].rotation = targets[i].rotation * Quaternion.Euler(rotationMod);
			}
		}
	}
}
