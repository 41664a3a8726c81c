/*
 * Destroys its own game object once destroyTime seconds have passed after Start, using a coroutine
 * started by name.
 */
using UnityEngine; 
using System.Collections; 
using System;

[System.Serializable]
public class AutoDestructTimer : MonoBehaviour {

	public float destroyTime;
		
	public virtual void Start () {
		StartCoroutine("AutoDestruct");
	}

	public virtual IEnumerator AutoDestruct () {
		yield return new WaitForSeconds(destroyTime);
		Destroy(gameObject);
	}
}
