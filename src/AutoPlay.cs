/*
 * Pulses the auto-play button, or the text when the button is inactive: x and y scale grow by
 * speed per second until x reaches max, snap to max, then shrink to min and reverse.
 */
using UnityEngine;

public class AutoPlay : MonoBehaviour {
	public GameObject goAutoPlayBtn;
	public GameObject goAutoPlayTxt;
	public Vector3 min;
	public Vector3 max;
	public float speed = 1.0f;

	private Vector3 sc;
	private int direction = 1;
	private Transform tr;

	void Update () {
		if (goAutoPlayBtn.activeSelf) {
			tr = goAutoPlayBtn.transform;
		}else{
			tr = goAutoPlayTxt.transform;
		}

		sc = tr.localScale;
		sc.x += direction*speed*Time.deltaTime;
		sc.y += direction*speed*Time.deltaTime;
		if (direction>0 && sc.x>=max.x) {
			sc = max;
			direction = -1;
		}else
		if (sc.x<=min.x) {
			sc = min;
			direction = 1;
		} 								
		tr.localScale = sc;
	}
}
