/*
 * Moves a kinematic platform back and forth between a start and an end transform along a sine
 * curve driven by Level.levelTime, so platforms with equal speed and phase stay in step.
 * SetPlatform swaps in the platform object, and in the level editor it also replaces both end
 * markers with ghost copies of the platform.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MovingPlatform : MonoBehaviour
{
	public GameObject platform;

	public Transform startPoint;

	public Transform endPoint;

	private GameObject startGhost;

	private GameObject endGhost;

	public Shader ghostShader;

	[HideInInspector]
	public float speed = 0.5f;

	[HideInInspector]
	public float phase;

	public virtual void Start()
	{
		StartCoroutine("Move");
	}

	public virtual void SetPlatform(GameObject newPlatform, float[] brushParams, Material[] brushMats)
	{
		if ((bool)platform)
		{
			UnityEngine.Object.Destroy(platform);
		}
		// The new platform spawns at the start point and is parented here; any previous platform
		// is destroyed first.
		platform = (GameObject)UnityEngine.Object.Instantiate(newPlatform, startPoint.position, startPoint.rotation);
		platform.transform.parent = transform;
		platform.name = Global.FormatObjectName(platform.name);
		platform.tag = "PlatformProp";
		if ((bool)(Brush)platform.GetComponent(typeof(Brush)))
		{
			((Brush)platform.GetComponent(typeof(Brush))).Create(brushParams, brushMats, true);
			platform.tag = "PlatformBrush";
		}
		// A kinematic rigidbody without gravity is needed because Move drives the platform through
		// MovePosition and MoveRotation.
		if (!platform.GetComponent<Rigidbody>())
		{
			platform.AddComponent(typeof(Rigidbody));
		}
		platform.GetComponent<Rigidbody>().useGravity = false;
		platform.GetComponent<Rigidbody>().isKinematic = true;
		// Outside the level editor no ghosts are built.
		if (!(Application.loadedLevelName == "leveleditor"))
		{
			return;
		}
		if ((bool)startGhost)
		{
			UnityEngine.Object.Destroy(startGhost);
		}
		if ((bool)endGhost)
		{
			UnityEngine.Object.Destroy(endGhost);
		}
		// The old marker is destroyed and the ghost takes its place, so startPoint and endPoint
		// now refer to the ghosts.
		UnityEngine.Object.Destroy(startPoint.gameObject);
		startGhost = (GameObject)UnityEngine.Object.Instantiate(newPlatform, startPoint.position, startPoint.rotation);
		startGhost.transform.parent = transform;
		startGhost.name = "START";
		startGhost.tag = "PrefabGhost";
		startPoint = startGhost.transform;
		UnityEngine.Object.Destroy(endPoint.gameObject);
		endGhost = (GameObject)UnityEngine.Object.Instantiate(newPlatform, endPoint.position, endPoint.rotation);
		endGhost.transform.parent = transform;
		endGhost.name = "END";
		endGhost.tag = "PrefabGhost";
		endPoint = endGhost.transform;
		if ((bool)(Brush)platform.GetComponent(typeof(Brush)))
		{
			((Brush)startGhost.GetComponent(typeof(Brush))).Create(brushParams, brushMats, true);
			((Brush)endGhost.GetComponent(typeof(Brush))).Create(brushParams, brushMats, true);
		}
		SetGhost(startGhost);
		SetGhost(endGhost);
	}

	public virtual IEnumerator Move()
	{
		float progress = 0f;
		while (true)
		{
			// Progress swings between 0 and 1, and phase is a fraction of a cycle. Example: with
			// speed 0.5 and phase 0 the period is about 12.6 s of level time, and the platform is
			// midway at time 0.
			progress = Mathf.Sin(Level.levelTime * speed + (float)Math.PI * phase * 2f) * 0.5f + 0.5f;
			Vector3 movePos = (endPoint.position - startPoint.position) * progress + startPoint.position;
			platform.GetComponent<Rigidbody>().MovePosition(movePos);
			// Each Euler component is blended linearly, so a turn from 350 to 10 degrees sweeps
			// through 180 rather than across 0.
			Vector3 eulerAngles = (endPoint.rotation.eulerAngles - startPoint.rotation.eulerAngles) * progress + startPoint.rotation.eulerAngles;
			platform.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(eulerAngles));
			yield return new WaitForFixedUpdate();
		}
	}

	public virtual void SetGhost(GameObject ghost)
	{
		Material[] materials = Global.GetMaterials(ghost);
		// Every material on the ghost is switched to ghostShader.
		Shader[] savedShaders = new Shader[materials.Length];
		for (int i = 0; i < materials.Length; i++)
		{
			savedShaders[i] = materials[i].shader;
			materials[i].shader = ghostShader;
		}
	}
}
