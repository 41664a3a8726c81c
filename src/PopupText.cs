/*
 * Shows a floating damage number or message that faces along the camera's line of sight and scales
 * with distance. Each call restarts a 0.125 s pop-in, a one-second hold and a two-second fade, and
 * scale also drives alpha.
 */
using UnityEngine;
using System.Collections;
using System; 
using Array = System.Array;
using Object = UnityEngine.Object;

[System.Serializable]
public class PopupText : MonoBehaviour {
	
	public TextMesh myTextMesh;
	int currentInt;
	float timer;
	float scale;
	float distScale;
	Vector3 cameraPos;

	public virtual IEnumerator LookAtLoop() {
		if(Global.headless == true)
			yield break;
		while(true) {
			cameraPos = Camera.main.transform.position;
			transform.rotation = Quaternion.LookRotation(transform.position - cameraPos);
			var distance = Vector3.Distance(cameraPos, transform.position);
			distScale = distance * 0.3f;
			myTextMesh.transform.localScale = new Vector3(scale, scale, scale) * distScale;
			yield return null;
		}
	}

	public virtual void DamageText(int damage) {
		// A new count starts when no hit is pending. Hits that arrive before Fade finishes add up
		// and show as +total, so 5 then 3 shows "+8".
		if(currentInt <= 0) {
			currentInt = damage;
			myTextMesh.text = currentInt.ToString();
		}
		else {
			currentInt += damage;
			myTextMesh.text = "+" + currentInt.ToString();
		}

		StopCoroutine("LookAtLoop");
		StartCoroutine("LookAtLoop");
		StopCoroutine("Popup");
		StartCoroutine("Popup");
	}

	public virtual void MessageText(string message) {
		myTextMesh.text = message;

		StopCoroutine("LookAtLoop");
		StartCoroutine("LookAtLoop");
		StopCoroutine("Popup");
		StartCoroutine("Popup");
	}

	public virtual IEnumerator Popup() {
		// Stops a running fade, so a new hit during fading grows the label back from its current
		// scale.
		StopCoroutine("Fade");
		timer = 0;
		while(timer < 0.125f) {
			timer += Time.deltaTime;
			scale += Time.deltaTime * 8;
			scale = Mathf.Clamp(scale, 0.01f, 1);
			var col = renderer.material.color;
			col.a = scale;
			renderer.material.color = col;
			yield return null;
		}
		yield return new WaitForSeconds(1);
		StartCoroutine("Fade");
	}

	public virtual IEnumerator Fade() {
		timer = 0;
		while(timer < 2) {
			timer += Time.deltaTime;
			scale -= Time.deltaTime * 0.5f;
			scale = Mathf.Clamp(scale, 0.01f, 1);
			var col = renderer.material.color;
			col.a = scale;
			renderer.material.color = col;
			yield return null;
		}
		// Clearing the count here ends accumulation, so the next DamageText shows a fresh number.
		currentInt = 0;
		StopCoroutine("LookAtLoop");
	}
}
