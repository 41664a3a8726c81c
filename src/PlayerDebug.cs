using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PlayerDebug : MonoBehaviour
{
	public Player playerScript;
	
	// Runs once on start
	public void Awake()
	{
		// Destroy script if not in editor or dev mode
		if (!Application.isEditor && !Global.development)
		{
			UnityEngine.Object.Destroy(this);
		}
		// Disable script on clients, for robots and for players not owned by the server
		if (!Network.isServer || (playerScript && playerScript.robot) || (Network.isServer && !networkView.isMine))
		{
			enabled = false;
		}
		else
		{
			StartCoroutine("DebugLoop");
		}
	}
	
	/// <summary>
	/// Polls the debug keys once per frame for as long as the coroutine runs.
	/// </summary>
	public IEnumerator DebugLoop()
	{
		while (true)
		{
			// Damage self
			if (Input.GetKeyDown(KeyCode.H) && playerScript)
			{
				// The integer Range excludes its maximum, so damage is 1 to 19.
				int hitDamage = UnityEngine.Random.Range(1, 20);
				playerScript.RequestHit(hitDamage, 0, NetworkViewID.unassigned);
				playerScript.damagePopup.DamageText(hitDamage);
			}
			// Kill self
			if (Input.GetKeyDown(KeyCode.K) && playerScript)
			{
				// 9999 is used as damage meant to exceed any health.
				int killDamage = 9999;
				playerScript.RequestHit(killDamage, 3, NetworkViewID.unassigned);
				playerScript.damagePopup.DamageText(killDamage);
			}
			// Respawn
			if (Input.GetKeyDown(KeyCode.R) && playerScript)
			{
				playerScript.RequestRespawn(Global.desiredTeam);
			}
			// Time Warp
			if (Input.GetKeyDown(KeyCode.T))
			{
				// fixedDeltaTime is scaled with timeScale (0.02 × 0.1 = 0.002), keeping physics
				// steps per real second the same.
				if (Time.timeScale == 1)
				{
					Time.timeScale = 0.1f;
					Time.fixedDeltaTime = 0.002f;
				}
				else
				{
					Time.timeScale = 1;
					Time.fixedDeltaTime = 0.02f;
				}
			}
			// Toggle cinematic mode
			if (Input.GetKeyDown(KeyCode.C) && playerScript)
			{
				playerScript.CinemaMode(!playerScript.cinematic);
			}
			// Spawn AI Player on Team 1
			if (Input.GetKeyDown(KeyCode.LeftBracket))
			{
				// desiredTeam is left at this value after the spawn.
				Global.desiredTeam = 1;
				Global.ReturnLevelScript().SpawnAIPlayer();
			}
			// Spawn AI Player on Team 2
			if (Input.GetKeyDown(KeyCode.RightBracket))
			{
				Global.desiredTeam = 2;
				Global.ReturnLevelScript().SpawnAIPlayer();
			}
			// Remove all AI Players
			if (Input.GetKeyDown(KeyCode.Backslash))
			{
				Global.ReturnLevelScript().RemoveAllAIPlayers();
			}
			// Waiting one frame lets GetKeyDown see each press exactly once.
			yield return null;
		}
	}

	public void Main()
	{
	}
}
