using UnityEngine;

[System.Serializable]
public class CameraLayers : MonoBehaviour{
	public virtual void Start(){
		// A zero entry uses the camera's far clip, so only layer 11 is given its own distance.
		float[] myCullDistances = new float[32];
		myCullDistances[11] = 75;//Set the cull distance of the dynamic prop layer, which will greatly optimize client FPS.
		camera.layerCullDistances = myCullDistances;
	}
}
