using UnityEngine;
using System.Collections;

[System.Serializable]
public class Clothing : MonoBehaviour
{
	public ClothingType clothingType;
	// Indexed by team number.
	public Material[] clothingMaterials;
}
