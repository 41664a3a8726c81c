/*
 * Steps the main texture offset through a grid of uvAnimationTileX by uvAnimationTileY frames at
 * framesPerSecond, with rows counted from the top.
 */
using UnityEngine;
using System; 

[System.Serializable]
public class UVAnimation : MonoBehaviour {
	public int uvAnimationTileX = 4;
	public int uvAnimationTileY = 1;
	public float framesPerSecond = 5.0f;
	
	public virtual void Update() {
		int index = (int)(Time.time * framesPerSecond);
		index = index % (uvAnimationTileX * uvAnimationTileY);
		var size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY); 
		var uIndex = index % uvAnimationTileX;
		var vIndex = index / uvAnimationTileX;
		// With 4×1 tiles at 5 fps, a time of 1.3 s gives index 6 % 4 = 2 and an offset of (0.5,
		// 0).
		var offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);
		renderer.materials[0].SetTextureOffset("_MainTex", offset);
	}
}
