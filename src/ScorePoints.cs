/*
 * Floats a score text upward at moveSpeed units per second from the moment it is enabled, fading
 * it in from transparent. After showTime seconds it fades the text out and deactivates the object.
 * Both fades use fadeSpeed, so at 1.0 each lasts about a second.
 */
using UnityEngine;

public class ScorePoints : MonoBehaviour 
{
	public float showTime = 2.0f;
	public float moveSpeed = 1.0f;
	public float fadeSpeed = 1.0f;
	private float moveTime;
	
	private Vector3 pos;
	
	private bool fadeOut = false;
	private bool fadeIn = false;
	
	private Color txtColor;
	
	private TextMesh tmScore;

	// Use this for initialization
	
	void Awake()
	{
		tmScore = GetComponent<TextMesh>();
		txtColor = tmScore.color;
	}
	
	void OnEnable () 
	{
		moveTime = 0.0f;
		fadeOut = false;
		fadeIn = true;
		// Only alpha is reset here, so the colour captured in Awake keeps its RGB values.
		txtColor.a = 0.0f;
		tmScore.color = txtColor;
	}
	
	void Update () 
	{
		if(fadeOut)
		{
			txtColor = tmScore.color;
			txtColor.a -= fadeSpeed * Time.deltaTime;
			if(txtColor.a <= 0.0f)
			{
				txtColor.a = 0.0f;
				fadeOut = false;
				gameObject.SetActive(false);
			}
			tmScore.color = txtColor;
		}
		
		if(fadeIn)
		{
			txtColor = tmScore.color;
			txtColor.a += fadeSpeed * Time.deltaTime;
			if(txtColor.a >= 1.0f)
			{
				txtColor.a = 1.0f;
				fadeIn = false;
			}
			tmScore.color = txtColor;
		}

		pos = transform.position;
		pos.y += moveSpeed*Time.deltaTime;
		transform.position = pos;
		
		moveTime += Time.deltaTime;
		if(moveTime >= showTime)
		{
			fadeOut = true;
		}
	}
}
