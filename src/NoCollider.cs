/*
 * Enables the object's collider only when the level editor scene is loaded.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class NoCollider : MonoBehaviour
{

	public virtual void Start()
	{
		if (Application.loadedLevelName == "leveleditor")
			collider.enabled = true;
	}
}
