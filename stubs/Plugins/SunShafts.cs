// Stands in for Unity's SunShafts image effect (Standard Assets): holds what the game sets, renders nothing.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
	public Color sunColor;
	public float sunShaftIntensity = 1.15f;
}
