/*
 * Shows a team-colored marker that faces along the camera's line of sight, scales with distance
 * and fades in beyond 20 units. StartIndicator does nothing when indicators are off, when running
 * headless or on a dedicated server.
 */
using UnityEngine;
using System.Collections;
using System; 
using Array = System.Array;

[System.Serializable]
public class IndicatorIcon : MonoBehaviour {

	public Material[] iconMaterials;

	public virtual void StartIndicator(int team) {
		if(SettingsInfo.showIndicators == false)
			return;
		if(Global.isDedicatedServer == true || Global.headless == true)
			return;
		// team indexes iconMaterials directly, so it must lie within the array's bounds.
		renderer.sharedMaterial = iconMaterials[team];
		StopCoroutine("IndicatorLoop");
		StartCoroutine("IndicatorLoop");
	}
	
	public virtual IEnumerator IndicatorLoop() {
		if(Global.headless == true)
			yield break;
		float distScale;
		Vector3 cameraPos;
		float distance;
		float distBlend;
		while(true) {
			cameraPos = Camera.main.transform.position;
			transform.rotation = Quaternion.LookRotation(transform.position - cameraPos);
			distance = Vector3.Distance(cameraPos, transform.position);
			distScale = distance * 0.09f;
			transform.localScale = Vector3.one * distScale;
			// Alpha is distance / 2 - 10 clamped to 0..1: zero up to 20 units, 0.5 at 21 and full
			// from 22. While alpha is zero, the loop re-checks every 0.1 s instead of every frame.
			distBlend = Mathf.Clamp01((distance * 0.5f) - 10);
			
			var col = renderer.material.color;
			col.a = distBlend;
			renderer.material.color = col;

			if(distBlend > 0)
				yield return null;
			else
				yield return new WaitForSeconds(0.1f);
		}
	}
}
