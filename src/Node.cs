using UnityEngine;

[System.Serializable]
public struct Node{
	public Vector3 position; //Where is this node actually?
	public Vector3 parent; //Where is this node coming from? 
	public float g; //How costly is it to arrive at here? 
	public float h; //How long would it take to arrive at here? 
	public float f; //The sum...
	public Node(Vector3 position, Vector3 parent){
		this.position = position;
		this.parent = parent;
		g = 0;
		h = 0;
		f = 0;
	}
	
	/// <summary>
	/// g is only the straight-line step from parent, not a total from the start. h is Manhattan
	/// distance on x and z, ignoring height. For example, a goal 3 along x and 4 along z gives h =
	/// 7.
	/// </summary>
	public void Cost(Vector3 goal){
		g = Vector3.Distance(position, parent);
		h = Mathf.Abs(goal.x - position.x) + Mathf.Abs(goal.z - position.z);
		f = g + h;
	}
}
