/*
 * Activates the editor object on Awake, but only in the level editor scene.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ParticleEffect : MonoBehaviour
{
	public GameObject editorObject;

	public virtual void Awake()
	{
		if(Application.loadedLevelName == "leveleditor")
			editorObject.SetActive(true);
	}
}
