/*
 * Shows the spawn point's marker object only in the level editor scene.
 */
using System;
using UnityEngine;

[Serializable]
public class Respawn : MonoBehaviour
{
	public GameObject renderObject;

	public virtual void Awake()
	{
		if (Application.loadedLevelName == "leveleditor")
		{
			renderObject.SetActive(true);
		}
	}
}
