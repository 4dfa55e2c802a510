using UnityEngine;

public class FPSDisplay : MonoBehaviour 
{
	public TextMesh tmFPS;

	private int _oldFPS;
	
	void Awake()
	{
		Destroy(this.gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		tmFPS = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		FPS.ProcessInUpdate();
		
		DisplayFPS();
	}
	
	void DisplayFPS()
	{
		// Rounded up, so 59.2 shows as 60. The text is only rebuilt when the integer changes.
		int newFPS = (int) Mathf.Ceil(FPS.fps);
		if(_oldFPS != newFPS)
		{
			_oldFPS = newFPS;
			
			tmFPS.text = newFPS.ToString();
		}
	}
}
