/*
 * Orbits this camera around the target while the left mouse button is held. The pointer's screen
 * offset from the press point sets the orbit axis. Start aims the camera at the target once.
 */
using UnityEngine;

public class CamAround : MonoBehaviour {

	private Vector3 v3StartPos;
	private Vector3 v3LastPos;
	
	private Vector3 v3Delta;
	private Vector3 v3CurrentPos;
	
	public GameObject target;
	
	private Vector3 point;
	private float speedMod = 10.0f;
	
	
	// Use this for initialization
	void Start () {
		point = target.transform.position;
		transform.LookAt(point);
	}
	
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonUp(0)) {
		}
		else if(Input.GetMouseButtonDown(0)) {
			v3StartPos = Input.mousePosition;
			v3LastPos = v3StartPos;
			v3Delta = Vector3.zero;
		}
		else if(Input.GetMouseButton(0)) {
			v3CurrentPos = Input.mousePosition;
			// v3LastPos is set only on press, so this is the offset from the press point. The turn
			// rate stays at speedMod degrees per second (10) however far the pointer moves.
			v3Delta = v3LastPos - v3CurrentPos;
			
			point = target.transform.position;
			transform.RotateAround (point, v3Delta, Time.deltaTime * speedMod);
		}
	}
}
