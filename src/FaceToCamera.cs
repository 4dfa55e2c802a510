using UnityEngine;

public class FaceToCamera : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{
		// Needs a camera tagged MainCamera in the scene on every frame.
		transform.LookAt( Camera.main.transform );
	}
}
