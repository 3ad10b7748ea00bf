using UnityEngine;

public class CameraLookAt : MonoBehaviour 
{
    public Transform target;

	// Update is called once per frame
	void LateUpdate () 
    {
        // This runs in LateUpdate so the target has finished moving this frame before the camera
        // aims.
        transform.LookAt(target);
	}
}
