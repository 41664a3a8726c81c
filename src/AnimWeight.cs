/*
 * On start, sets Animator layer 0 to full weight; LayerWeight fetches the Animator on this same
 * object at every call.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Action = System.Action;
using Array = System.Array;
using Math = System.Math;
using Random = UnityEngine.Random;

[System.Serializable]
public class AnimWeight : MonoBehaviour {
	public virtual void Start() {
		LayerWeight(0, 1);
	}
	public virtual void LayerWeight(int layer, float weight) {
		GetComponent<Animator>().SetLayerWeight(layer, weight);
	}
}
