/*
 * Builds a Perlin heightmap mesh when the component starts, using a random seed. Vertices form a
 * length by width grid, each cell gets two triangles, and vertices and triangles are copied into a
 * mesh for an existing MeshCollider.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Terrain : MonoBehaviour
{

	public Texture2D heightMap;
	public Material terrainMaterial;

	public virtual void Start()
	{
		GenerateHeightmap(112, 62, 5, 2.0f, UnityEngine.Random.Range(0, 999));
	}

	public virtual void GenerateHeightmap(int length, int width, int height, float noiseScale, int seed)
	{
		gameObject.AddComponent(typeof(MeshFilter));
		gameObject.AddComponent(typeof(MeshRenderer));
		renderer.sharedMaterial = terrainMaterial;
		var mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		// The requested sizes are halved and clamped to 4..255, so Start's 112 by 62 becomes a 56
		// by 31 vertex grid.
		width = (int)Mathf.Clamp(UnityBuiltins.parseFloat(width) / 2.0f, 4, 255);
		length = (int)Mathf.Clamp(UnityBuiltins.parseFloat(length) / 2.0f, 4, 255);
		var j = 0;
		var ii = 0;
		var vertices = new Vector3[length * width];
		var UVs = new Vector2[length * width];

		for(j = 0; j < length; j ++)
		{
			for(ii = 0; ii < width; ii ++)
			{
				var fx = Mathf.PerlinNoise((UnityBuiltins.parseFloat(ii + seed) / width) * noiseScale, (UnityBuiltins.parseFloat(j + seed) / length) * noiseScale);
				var vertex = new Vector3(ii, fx * height, j);
				vertices[j * width + ii] = vertex;
				// Dividing by 4 makes the texture repeat once every 4 vertices.
				UVs[j * width + ii] = new Vector2(ii, j) / 4;
			}
		}

		mesh.vertices = vertices;
		mesh.uv = UVs;
		// There are 6 indices per cell; a 56 by 31 grid gives 55 * 30 * 6 = 9900.
		var triangles = new int[(length - 1) * (width - 1) * 6];
		var index = 0;

		for(j = 0; j < length - 1; j ++)
		{
			for(ii = 0; ii < width - 1; ii ++)
			{
				triangles[index ++] = j * width + ii;
        triangles[index ++] = (j + 1) * width + ii;
        triangles[index ++] = j * width + ii + 1;
        triangles[index ++] = (j + 1) * width + ii;
        triangles[index ++] = (j + 1) * width + ii + 1;
        triangles[index ++] = j * width + ii + 1;
			}
		}
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
    // The collider gets its own mesh with only vertices and triangles, built from the finished
    // render mesh.
    var newMesh = new Mesh();
    newMesh.name = "meshcollider";
    newMesh.vertices = mesh.vertices;
    newMesh.triangles = mesh.triangles;
    ((MeshCollider)GetComponent(typeof(MeshCollider))).sharedMesh = newMesh;
	}
}
