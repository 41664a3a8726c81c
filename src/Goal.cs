/*
 * A team's goal trigger that decides, on the server and while the game is running, what happens
 * when a flag enters it. Score works out who brought the flag in, builds an outcome key from the
 * scorer's team, the flag's team and the goal's team, and broadcasts the matching capture, score,
 * return or wrong-flag RPC through the level script. CarrierHasFlag then clears the carrier's flag
 * state on the peer that owns it. Indicator draws a distance-scaled marker while
 * Level.playerHasFlag stays true.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Goal : MonoBehaviour
{
	public int team;

	public int myId;

	public Transform indicator;

	public Transform quad;

	public virtual void OnTriggerEnter(Collider other)
	{
		if (Network.isServer && !Level.gameEnded)
		{
			Score(other);
		}
	}

	public virtual void Score(Collider other)
	{
		if ((bool)other.attachedRigidbody && (bool)(GameFlag)other.attachedRigidbody.GetComponent(typeof(GameFlag)))
		{
			GameFlag gameFlag = (GameFlag)other.attachedRigidbody.GetComponent(typeof(GameFlag));
			Player player = null;
			string scorerTeam = string.Empty;
			string scorerName = string.Empty;
			// The scorer is the current carrier, else the last carrier if its view still exists,
			// else "Someone" credited to this goal's team.
			if (gameFlag.carrier != NetworkViewID.unassigned)
			{
				player = (Player)NetworkView.Find(gameFlag.carrier).GetComponent(typeof(Player));
				scorerTeam = player.teamNumber.ToString();
				scorerName = player.playerName;
			}
			else if (gameFlag.lastCarrier != NetworkViewID.unassigned && (bool)NetworkView.Find(gameFlag.lastCarrier))
			{
				player = (Player)NetworkView.Find(gameFlag.lastCarrier).GetComponent(typeof(Player));
				scorerTeam = player.teamNumber.ToString();
				scorerName = player.playerName;
			}
			else
			{
				scorerTeam = team.ToString();
				scorerName = "Someone";
			}
			// The key is three concatenated digits: scorer team, flag team, goal team. Example: a
			// team 1 player bringing team 2's flag into goal 1 gives "121", a capture. "111" and
			// "222" return a flag to its own base, and flag team 0 ("102", "201") sends ScoreFlag.
			// Keys starting with 2 add to axisScore, the others to alliesScore, and any other
			// combination sends WrongFlag.
			string outcome = RuntimeServices.op_Addition(RuntimeServices.op_Addition(scorerTeam, gameFlag.team.ToString()), team.ToString());
			if (outcome == "121")
			{
				Global.ReturnLevelScript().networkView.RPC("CaptureFlag", RPCMode.All, gameFlag.myId, gameFlag.startPos, gameFlag.startRot, scorerName, Level.alliesScore + Level.flagValue);
				CarrierHasFlag(player, false);
			}
			else if (outcome == "111")
			{
				Global.ReturnLevelScript().networkView.RPC("ReturnFlag", RPCMode.All, gameFlag.myId, gameFlag.startPos, gameFlag.startRot, scorerName);
				CarrierHasFlag(player, false);
			}
			else if (outcome == "102")
			{
				Global.ReturnLevelScript().networkView.RPC("ScoreFlag", RPCMode.All, gameFlag.myId, gameFlag.startPos, gameFlag.startRot, team, scorerName, Level.alliesScore + Level.flagValue);
				CarrierHasFlag(player, false);
			}
			else if (outcome == "222")
			{
				Global.ReturnLevelScript().networkView.RPC("ReturnFlag", RPCMode.All, gameFlag.myId, gameFlag.startPos, gameFlag.startRot, scorerName);
				CarrierHasFlag(player, false);
			}
			else if (outcome == "212")
			{
				Global.ReturnLevelScript().networkView.RPC("CaptureFlag", RPCMode.All, gameFlag.myId, gameFlag.startPos, gameFlag.startRot, scorerName, Level.axisScore + Level.flagValue);
				CarrierHasFlag(player, false);
			}
			else if (outcome == "201")
			{
				Global.ReturnLevelScript().networkView.RPC("ScoreFlag", RPCMode.All, gameFlag.myId, gameFlag.startPos, gameFlag.startRot, team, scorerName, Level.axisScore + Level.flagValue);
				CarrierHasFlag(player, false);
			}
			else
			{
				Global.ReturnLevelScript().networkView.RPC("WrongFlag", RPCMode.All, gameFlag.myId);
			}
		}
	}

	public virtual void CarrierHasFlag(Player myCarrier, bool hasFlag)
	{
		// A null player means nobody was credited, so there is no flag state to clear.
		if (myCarrier == null)
		{
			return;
		}
		// Called directly when this peer owns the carrier's view; otherwise the RPC goes only to
		// that view's owner, and both paths pass false.
		if (myCarrier.GetComponent<NetworkView>().isMine)
		{
			myCarrier.SetHasFlag(false);
		}
		else
		{
			myCarrier.GetComponent<NetworkView>().RPC("SetHasFlag", myCarrier.networkView.owner, false);
		}
	}

	public virtual void StartIndicator()
	{
		StopCoroutine("Indicator");
		StartCoroutine("Indicator");
	}

	public virtual IEnumerator Indicator()
	{
		indicator.gameObject.SetActive(true);
		quad.gameObject.SetActive(true);
		// Unlike the flag's marker, this loop ends once Level.playerHasFlag turns false and then
		// hides the marker; it also turns 40 degrees per second.
		while (Level.playerHasFlag)
		{
			Vector3 position = Camera.main.transform.position;
			float distance = Vector3.Distance(position, quad.position);
			indicator.LookAt(position);
			quad.Rotate(0f, 0f, 40f * Time.deltaTime, Space.Self);
			float scale = distance * 0.09f;
			quad.localScale = new Vector3(scale, scale, scale);
			// Same fade as the flag: invisible within 8 units, opaque from 10.
			float alpha = Mathf.Clamp01(distance * 0.5f - 4f);
			Color color = quad.GetComponent<Renderer>().material.color;
			color.a = alpha;
			quad.GetComponent<Renderer>().material.color = color;
			yield return null;
		}
		quad.gameObject.SetActive(false);
		indicator.gameObject.SetActive(false);
	}
}
