using UnityEngine;
using System.Collections;

[System.Serializable]
public class Brush : MonoBehaviour
{
	public BrushType brushType;
	public Mesh referenceMesh;
	// Fixed materials: the level editor hides its material sliders.
	public bool specialBrush;
	public float up;
	public float down;
	public float left;
	public float right;
	public float back;
	public float front;
	private Mesh builtMesh;

	public virtual void Awake()
	{
		if (!referenceMesh)
		{
			referenceMesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).sharedMesh;
		}
	}

	// parameters: face offsets up, down, left, right, back (-z), front (+z). Null materials keep
	// the renderer's. Only a final build refits the colliders and grows grass.
	public virtual void Create(float[] parameters, Material[] materials, bool finalize)
	{
		up = parameters[0];
		down = parameters[1];
		left = parameters[2];
		right = parameters[3];
		back = parameters[4];
		front = parameters[5];
		Vector3 min = referenceMesh.bounds.min;
		Vector3 max = referenceMesh.bounds.max;
		Vector3[] vertices = referenceMesh.vertices;
		for (int i = 0; i < vertices.Length; i++)
		{
			// A vertex on a face moves by that face's offset and one between faces by the
			// proportional share, so each axis grows by exactly its two offsets.
			Vector3 v = vertices[i];
			v.x += Mathf.Lerp(-left, right, Mathf.InverseLerp(min.x, max.x, v.x));
			v.y += Mathf.Lerp(-down, up, Mathf.InverseLerp(min.y, max.y, v.y));
			v.z += Mathf.Lerp(-back, front, Mathf.InverseLerp(min.z, max.z, v.z));
			vertices[i] = v;
		}
		if (!builtMesh)
		{
			builtMesh = new Mesh();
		}
		Mesh mesh = builtMesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = referenceMesh.uv;
		mesh.subMeshCount = referenceMesh.subMeshCount;
		for (int s = 0; s < mesh.subMeshCount; s++)
		{
			mesh.SetTriangles(referenceMesh.GetTriangles(s), s);
		}
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = mesh;
		if (materials != null && renderer)
		{
			renderer.sharedMaterials = materials;
		}
		if (finalize)
		{
			MeshCollider meshCollider = (MeshCollider)GetComponent(typeof(MeshCollider));
			if (meshCollider)
			{
				// Cleared first so the collider rebuilds from the changed mesh.
				meshCollider.sharedMesh = null;
				meshCollider.sharedMesh = mesh;
			}
			BoxCollider boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
			if (boxCollider)
			{
				boxCollider.center = mesh.bounds.center;
				boxCollider.size = mesh.bounds.size;
			}
			MeshGrass grass = (MeshGrass)GetComponent(typeof(MeshGrass));
			if (grass)
			{
				grass.Grow(mesh.bounds.size.x, mesh.bounds.size.z);
			}
		}
	}
}
