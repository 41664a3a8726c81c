/*
 * Scatters grass over a width by height patch. Grow clears the previous patch with Mow, then fills
 * a Perlin noise texture that fades toward the edges and shows it on the surface object with an
 * alpha cutoff. For each pixel above the cutoff it places a copy of grassMesh with random height,
 * tilt, spin and jitter. All copies are merged into one mesh on the sprite object. Mow destroys
 * the generated mesh and texture and hides both renderers.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MeshGrass : MonoBehaviour
{
	public Mesh grassMesh;
	public GameObject surfaceObject;
	public GameObject spriteObject;

	private Texture2D perlinTexture;
	private Color[] pixels;

	public virtual void Grow(float width, float height)
	{
		var cutoff = 0.15f;
		// The seed is taken from the size and the position before width and height are clamped, so
		// the same patch in the same place gets the same pattern; for example, width 4, height 2
		// at x 10, z 20 gives (8 + 10 + 20) * 9 = 342.
		var seed = (int)(width * height + (UnityBuiltins.parseInt(Mathf.Abs(transform.position.x)) % 6139 + UnityBuiltins.parseInt(Mathf.Abs(transform.position.z)) % 7123)) * 9;
		seed = Mathf.Clamp(seed, -999999, 999999);
		Mow();
		width = Mathf.Clamp(Mathf.Abs(width), 1, 256);
		height = Mathf.Clamp(Mathf.Abs(height), 1, 256);
		cutoff = Mathf.Clamp01(cutoff);

		// This limits pixels, and so blades, to about 65535 / vertexCount, which keeps the merged
		// mesh within 16-bit indices, and caps density at 2 pixels per unit. For example, 12
		// vertices and a 10 by 10 patch give sqrt(5461 / 100) ≈ 7.4, capped to 2, so the texture
		// is 20 by 20.
		var divisor = Mathf.Min(2.0f, Mathf.Sqrt(65535 / grassMesh.vertexCount / (width * height)));

		spriteObject.renderer.enabled = true;
		surfaceObject.renderer.enabled = true;
		surfaceObject.transform.localScale = new Vector3(width, height, 1);
		surfaceObject.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
		surfaceObject.renderer.material.SetFloat("_Cutoff", cutoff);

		perlinTexture = new Texture2D((int)(width * divisor), (int)(height * divisor));
		perlinTexture.wrapMode = TextureWrapMode.Clamp;
		pixels = new Color[perlinTexture.height * perlinTexture.width];

		var increment = width / 10;
		var increment2 = height / 10;
		float mid = perlinTexture.width / 2;
		float mid2 = perlinTexture.height / 2;
		float diminish = perlinTexture.width / 10f;
		float diminish2 = perlinTexture.height / 10f;
		var scale = width / height;
		var offsetRange = 0.25f / divisor;
		
		surfaceObject.renderer.material.SetTexture("_MainTex", perlinTexture);
		var xOffset = -(width / 2) + 0.5f / divisor;
		var yOffset = -(height / 2) + 0.5f / divisor;

		var index = 0;
		var matrices = new Matrix4x4[pixels.Length];

		for(var y = 0; y < perlinTexture.height; y ++){
			for(var x = 0; x < perlinTexture.width; x ++){
				var pixelIndex = y * perlinTexture.width + x;
				var xCoord = (float)x / perlinTexture.width;
				var yCoord = (float)y / perlinTexture.height;
				var value = Mathf.PerlinNoise(seed + xCoord * increment, seed + yCoord * increment2);
				// The factor is diminish at the centre and falls to 0 at the edge, clamped to 1,
				// so only the outer 5 pixels on each side fade. For a 20-pixel width, x = 5 gives
				// 2 - 0.5 * 2 = 1 and x = 0 gives 0.
				value *= Mathf.Clamp01(diminish - Mathf.Abs(x - mid) / mid * diminish);
				value *= Mathf.Clamp01(diminish2 - Mathf.Abs(y - mid2) / mid2 * diminish2);
				pixels[pixelIndex] = new Color(value, value, value);
				// Each pixel above the cutoff adds one blade, and index counts them, so matrices
				// is sized for the case where every pixel passes.
				if(value > cutoff){
					var scl = new Vector3(1, UnityEngine.Random.Range(0.5f, 1.5f), 1);
					// Pixel coordinates map to local space centred on the origin, shifted by half
					// a pixel and jittered by up to a quarter pixel.
					var pos = new Vector3(xCoord * width + xOffset + UnityEngine.Random.Range(-offsetRange, offsetRange), scl.y / 2, yCoord * height + yOffset + UnityEngine.Random.Range(-offsetRange, offsetRange));
					var rot = Quaternion.Euler(UnityEngine.Random.Range(-30f, 30f), UnityEngine.Random.Range(0f, 360f), 0);
					matrices[index] = Matrix4x4.TRS(pos, rot, scl);
					index ++;
				}
			}
		}

		// Only the index filled matrices become combine entries.
		var combine = new CombineInstance[index];
		
		for(var j = 0; j < index; j ++){
			combine[j].mesh = grassMesh;
			combine[j].transform = matrices[j];
		}

		perlinTexture.SetPixels(pixels);
		perlinTexture.Apply();

		((MeshFilter)spriteObject.GetComponent(typeof(MeshFilter))).mesh = new Mesh();
		((MeshFilter)spriteObject.GetComponent(typeof(MeshFilter))).mesh.CombineMeshes(combine, true, true);

		pixels = null;
		matrices = null;
	}

	public virtual void Mow()
	{
		Destroy(((MeshFilter)spriteObject.GetComponent(typeof(MeshFilter))).mesh);
		Destroy(perlinTexture);
		spriteObject.renderer.enabled = false;
		surfaceObject.renderer.enabled = false;
	}
}
