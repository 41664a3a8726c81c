/*
 * Lives only as long as its player: Assign must be called first, then DieLoop checks player.dead
 * every quarter second and destroys this object.
 */
using UnityEngine; 
using System.Collections; 
using System; 
using Array = System.Array;

[System.Serializable]
public class Effect : MonoBehaviour {
	
	Player player;
	
	public virtual void Assign(Player myPlayer) {
		player = myPlayer;
		StartCoroutine("DieLoop");
	}
			
	public virtual IEnumerator DieLoop() {
		while(!player.dead)
			yield return new WaitForSeconds(0.25f);
		
		Destroy(gameObject);
	}		
}
