/*
 * Drives a frame-rate readout on a TextMesh. It caps the frame rate at 60 and refreshes the text
 * from FPS each frame.
 */
using UnityEngine;

public class Test3 : MonoBehaviour {

	public GameObject goFPS;
	public TextMesh tmFPS;

	private int _oldFPS;

	void Start()
	{
		Application.targetFrameRate = 60; 

		tmFPS = goFPS.GetComponent<TextMesh>();
	}

	void Update () {
		FPS.ProcessInUpdate();
		DisplayFPS();
	}

	void DisplayFPS() {
		int newFPS = (int)Mathf.Ceil(FPS.fps);
		// The cap matches the 60 set as targetFrameRate in Start.
		if (newFPS > 60) newFPS = 60;

		// The text is rewritten only when the rounded value changes.
		if (_oldFPS != newFPS)
		{
			_oldFPS = newFPS;
			
			tmFPS.text = newFPS.ToString();
		}
	}
}
