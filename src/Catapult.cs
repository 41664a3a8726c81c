/*
 * A component holding only an integer id and a team number.
 */
using UnityEngine;

[System.Serializable]
public class Catapult : MonoBehaviour
{
	public int myId = 0;
	public int team = 0;
}
