// Stands in for Unity's Bloom image effect (Standard Assets): holds what the game sets, renders nothing.
using UnityEngine;

public class Bloom : MonoBehaviour
{
	public float bloomIntensity = 0.5f;
}
