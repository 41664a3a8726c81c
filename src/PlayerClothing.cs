/*
 * Loads clothing prefabs by name from Resources and fits them onto the player's rig with a team
 * material. ApplyClothing fills partsObjects and calls CreateParts, which instantiates each loaded
 * prefab. CreateParts then either rebuilds it as a skinned renderer bound to the player's bones
 * through AttachPart, or clones it onto a named bone through ParentPart. Both helpers find bones
 * with the recursive FindChildByName under playerMesh.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerClothing : MonoBehaviour
{
	public Transform playerRoot;
	public GameObject playerMesh;
	[HideInInspector]
	public string[] parts;
	[HideInInspector]
	public GameObject[] partsObjects;
	public GameObject[] playerParts;
	private Bounds clothingBounds;
	
	public PlayerClothing()
	{
		partsObjects = new GameObject[3];
		playerParts = new GameObject[3];
		// A fixed culling box centred at z 1.1 with size 2, so it spans -1 to 1 on x and y and 0.1
		// to 2.1 on z.
		clothingBounds = new Bounds(new Vector3(0, 0, 1.1f), new Vector3(2, 2, 2));
	}
	
	// Load the chosen clothing parts by name and put them on the player
	public void ApplyClothing(int teamNumber, string cockpit, string fuselage, string accessory)
	{
		// Nothing is loaded on a dedicated server or headless run, so playerParts keep whatever
		// they already held.
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		partsObjects[0] = (GameObject)Resources.Load("Character/Head/" + cockpit, typeof(GameObject));
		partsObjects[1] = (GameObject)Resources.Load("Character/Body/" + fuselage, typeof(GameObject));
		partsObjects[2] = (GameObject)Resources.Load("Character/Other/" + accessory, typeof(GameObject));
		CreateParts(teamNumber);
	}
	
	public void CreateParts(int teamNumber)
	{
		for (var i = 0; i < partsObjects.Length - 1; i++)
		{
			UnityEngine.Object.Destroy(playerParts[i]);
			if (partsObjects[i])
			{
				// The name is read from the prefab before Instantiate, because the copy would
				// carry a (Clone) suffix.
				parts[i] = partsObjects[i].name;
				partsObjects[i] = (GameObject)UnityEngine.Object.Instantiate(partsObjects[i], playerMesh.transform.position, playerMesh.transform.rotation);
				ClothingType type = partsObjects[i].GetComponent<Clothing>().clothingType;
				if (type == ClothingType.Skinned)
				{
					SkinnedMeshRenderer myPart = (SkinnedMeshRenderer)partsObjects[i].GetComponentInChildren(typeof(SkinnedMeshRenderer));
					// teamNumber indexes clothingMaterials directly, so it must be a valid index
					// into that array.
					myPart.material = partsObjects[i].GetComponent<Clothing>().clothingMaterials[teamNumber];
					playerParts[i] = AttachPart(myPart);
				}
				else
				{
					Renderer myPartRenderer = (Renderer)partsObjects[i].GetComponentInChildren(typeof(Renderer));
					myPartRenderer.material = partsObjects[i].GetComponent<Clothing>().clothingMaterials[teamNumber];
					if (type == ClothingType.Hat)
					{
						playerParts[i] = ParentPart(partsObjects[i], "head");
						if (playerParts[i].GetComponent<HatSpin>())
						{
							playerParts[i].GetComponent<HatSpin>().StartSpin((PlayerAnimator)GetComponent(typeof(PlayerAnimator)));
						}
					}
					else if (type == ClothingType.Body)
					{
						playerParts[i] = ParentPart(partsObjects[i], "spine_middle");
					}
				}
				// The temporary instance can be dropped because the worn part is a separate
				// object: a new GameObject for skinned parts, or a clone of this instance that
				// already carries the team material for hats and bodies.
				UnityEngine.Object.Destroy(partsObjects[i]);
				partsObjects[i] = null;
			}
			else
			{
				parts[i] = String.Empty;
			}
		}
	}
	
	// Parent old part to bone on player rig
	public GameObject ParentPart(GameObject myPartObject, string parentBone)
	{
		GameObject clone = (GameObject)UnityEngine.Object.Instantiate(myPartObject, playerMesh.transform.position, playerMesh.transform.rotation);
		clone.name = myPartObject.name.Replace("(Clone)", String.Empty).ToLower();
		clone.transform.parent = FindChildByName(parentBone, playerMesh.transform);
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localRotation = Quaternion.identity;
		clone.transform.localScale = Vector3.one;
		return clone;
	}
	
	// Reattach new part to new skeleton
	public GameObject AttachPart(SkinnedMeshRenderer myPartRenderer)
	{
		GameObject clone = new GameObject(myPartRenderer.gameObject.name);
		clone.transform.parent = playerMesh.transform;
		SkinnedMeshRenderer myRenderer = (SkinnedMeshRenderer)clone.AddComponent(typeof(SkinnedMeshRenderer));
		Transform[] myBones = new Transform[myPartRenderer.bones.Length];
		for (var i = 0; i < myPartRenderer.bones.Length; i++)
		{
			// Bones are matched by name at the same index, so the mesh's bone weights still
			// address the right joints on the player skeleton.
			myBones[i] = FindChildByName(myPartRenderer.bones[i].name, playerMesh.transform);
		}
		myRenderer.bones = myBones;
		myRenderer.sharedMesh = myPartRenderer.sharedMesh;
		myRenderer.materials = myPartRenderer.materials;
		myRenderer.rootBone = playerRoot;
		// Bounds is a struct, so each edit is made on a copy and assigned back; the result is the
		// fixed clothingBounds box in place of the mesh's own bounds.
		Bounds localBounds = myRenderer.localBounds;
		localBounds.center = clothingBounds.center;
		myRenderer.localBounds = localBounds;
		localBounds = myRenderer.localBounds;
		localBounds.size = clothingBounds.size;
		myRenderer.localBounds = localBounds;
		return clone;
	}
	
	// Recursively search for bone name in Transform
	private Transform FindChildByName(string myName, Transform myTransform)
	{
		Transform correctChild = null;
		if (myTransform.name == myName)
		{
			return myTransform;
		}
		else
		{
			foreach (Transform child in myTransform)
			{
				correctChild = FindChildByName(myName, child);
				if (correctChild)
				{
					return correctChild;
				}
			}
			return null;
		}
	}

	public void Main()
	{
	}
}
