using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ambient : MonoBehaviour{
	private float targetVolume = 0.25f; //The volume that the ambience will maintain at full. 
	public GameObject[] nodes = new GameObject[0]; //Nodes (with AmbientSound scripts attached) that a closest one to the main camera will be chosen per tick.
	public AudioSource[] sources; //AudioSources that will be cross-faded during soundscaping.
	private int activeSource; //Source currently active. 
	private float tickRate = 1.13f; //Closest node to camera is checked every 1.13 seconds. 
	private float fadeSpeed = 0.3f; //Sources fade at this speed.
	
	public virtual void Play(){
		//Ends function if we're a dedicated server.
		if(Global.isDedicatedServer || Global.headless) return;
		
		//Start all the audio sources. 
		for(int i = 0; i < sources.Length; i++){
			sources[i].volume = targetVolume;
			sources[i].Play();
		}

		//Start the tick routine if we have nodes.
		if(nodes.Length > 0) StartCoroutine("AmbientTick");
	}

	public virtual void Stop(){
		StopCoroutine("AmbientFade");
		StopCoroutine("AmbientTick");

		//Stop all the audio sources.
		for(int i = 0; i < sources.Length; i++) sources[i].Stop();
	}

	/// <summary>
	/// Once per tick, picks the node nearest the main camera and cross-fades to its clip; with a
	/// single source, nextSource equals activeSource, so the same source is reused.
	/// </summary>
	public virtual IEnumerator AmbientTick(){
		while(true){
			float distance = Mathf.Infinity;
			// Starting at node 0 with infinite distance means a node is always chosen, because
			// Play only starts this loop when nodes is non-empty.
			int closest = 0;

			//Find closest node to player. 
			for(int i = 0; i < nodes.Length; i++){
				float nodeDistance = Vector3.Distance(Camera.main.transform.position, nodes[i].transform.position);
				if(nodeDistance < distance){
					distance = nodeDistance;
					closest = i;
				}
			}

			//Get sound on closest node.
			AudioClip clip = ((AmbientSound)nodes[closest].GetComponent(typeof(AmbientSound))).sound;
			
			// Sources are cycled round-robin; with two sources this swaps 0 and 1 on each change
			// of clip.
			int nextSource = (activeSource + 1) % sources.Length;

			//Only play the new clip if its different than the current clip.
			if(clip != sources[activeSource].clip){
				sources[nextSource].clip = clip;
				sources[nextSource].Play();
				
				// Stopping the running fade first means only one fade ever writes the volumes; the
				// interrupted one leaves whatever levels it had reached.
				StopCoroutine("AmbientFade");
				StartCoroutine("AmbientFade", nextSource);

				// This has to be set after AmbientFade starts, because the fade copies
				// activeSource as its outgoing source when it is started.
				activeSource = nextSource;
			}

			//Rate if the check for the closest node, not the continued speed of AmbientFade.
			yield return new WaitForSeconds(tickRate);
		}
	}

	//The IEnumerator method is a coroutine, which is a sort of pseudo-thread. 
	//Cross-fades from the active source to the next one.
	public virtual IEnumerator AmbientFade(int myNextSource){
		// Copied into locals so a later change to activeSource cannot redirect a fade that is
		// already running.
		int active = activeSource;
		int next = myNextSource;

		//Fade transition sources. 
		while(sources[next].volume < targetVolume){
			sources[next].volume += Time.deltaTime * fadeSpeed;
			// The two volumes always sum to targetVolume. At fadeSpeed 0.3 and targetVolume 0.25,
			// a fade takes about 0.83 seconds.
			sources[active].volume = targetVolume - sources[next].volume;
			
			//An IEnumerator using a while() loop must ALWAYS have a yield. Make sure you do that, or you'll induce a crash.
			yield return null;
		}

		//Force sources to sit at their tolerances. 
		sources[next].volume = targetVolume;
		// Silences the old source but keeps it playing, so it can be faded back up later; a
		// single source is both, and stays up.
		if(active != next) sources[active].volume = 0;
	}
}
