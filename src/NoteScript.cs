/*
 * Shows a text note that fades in from zero alpha, stays opaque for showTime, then fades out and
 * deactivates its GameObject, all driven by a per-frame state machine in Update. Each enable
 * resets the position to startPos and restarts the fade-in. Dismiss jumps to a fade that also
 * drifts upward. Alpha is applied together to the object's own TextMesh and an optional child
 * "Note" TextMesh.
 */
using UnityEngine;

public class NoteScript : MonoBehaviour {

	/// <summary>
	/// Order matters: Update advances with state++, so FADEIN goes to SHOW and then to FADEONLY,
	/// and Dismiss treats FADEANDMOVE as the highest value.
	/// </summary>
	private const int STATE_IDLE = 0;
	private const int STATE_FADEIN = 1;
	private const int STATE_SHOW = 2;
	private const int STATE_FADEONLY = 3;
	private const int STATE_FADEANDMOVE = 4;

	public float fadeInTime = 1.0f;
	public float showTime = 3.0f;
	public float fadeOutTime = 1.0f;
	public float fadeMoveSpeed = 1.0f;

	public Vector3 startPos;
	public string noteText;
	public float startTime;
	public TextMesh text1;
	public TextMesh text2;
	private Color col1;
	private Color col2;
	private int state = 0;
	private float stateTime;
	private Vector3 pos;

	public void Init() {
		text1 = GetComponent<TextMesh>();

		Transform note = transform.FindChild("Note");
		if (note != null)
		{
			text2 = note.GetComponent<TextMesh>();
		}
	}

	void OnEnable() {

		// Init position
		pos = startPos;
		transform.position = pos;

		text1 = GetComponent<TextMesh>();
		col1 = text1.color;
		col1.a = 0;
		text1.color = col1;

		// text2 only fades if it was already assigned by Init, SetText or the inspector.
		if (text2 != null) {
			col2 = text2.color;
			col2.a = 0;
			text2.color = col2;
		}
		
		stateTime = 0;
		state = STATE_FADEIN;
	}
	
	void Update () {
		stateTime += Time.deltaTime;

		if (state == STATE_FADEIN) {
			if (stateTime >= fadeInTime) {
				SetAlpha(1.0f);
				stateTime = 0;
				state++;
			}
			else {
				// Linear ramp, e.g. fadeInTime 1 and stateTime 0.25 give alpha 0.25.
				SetAlpha(stateTime / fadeInTime);
			}
		}
		else if (state == STATE_SHOW) {
			if (stateTime >= showTime) {
				state++;
				stateTime = 0;
			}
		}
		else if (state == STATE_FADEONLY) {
			if (stateTime >= fadeOutTime) {
				state = STATE_IDLE;
				stateTime = 0;
				gameObject.SetActive(false);
			}
			else {
				SetAlpha(1.0f - (stateTime / fadeOutTime));
			}
		}
		else if (state == STATE_FADEANDMOVE) {
			if (stateTime >= fadeOutTime) {
				state = STATE_IDLE;
				stateTime = 0;
				gameObject.SetActive(false);
			}
			else {
				SetAlpha(1.0f - (stateTime / fadeOutTime));

				// Moves the stored pos upward at fadeMoveSpeed units per second.
				pos.y+= fadeMoveSpeed * Time.deltaTime;
				transform.position = pos;
			}
		}
	}
	
	void SetAlpha(float a) {
		if (text1 != null) {
			col1.a = a;
			text1.color = col1;
		}
		
		if (text2 != null) {
			col2.a = a;
			text2.color = col2;
		}
	}

	public void SetText(string text) {
		if (text1 == null && text2 == null){
			text1 = GetComponent<TextMesh>();
			text2 = transform.FindChild("Note").GetComponent<TextMesh>();
		}

		if (text1 != null) {
			text1.text = text;
		}
		
		if (text2 != null) {
			text2.text = text;
		}
	}

	public void Dismiss() {
		// Idle notes and notes already moving are left alone; resetting stateTime makes the fade
		// start near full alpha, even mid fade-in.
		if (state > STATE_IDLE && state < STATE_FADEANDMOVE) {
			state = STATE_FADEANDMOVE;
			stateTime = 0;
		}
	}
}
