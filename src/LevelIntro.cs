/*
 * Fades a text in, holds it, fades it out, then deactivates its own object. The state field works
 * as a small state machine: 1 fades in, 2 holds for state2Time seconds, 3 fades out and 0 is idle.
 * fadeInSpeed drives both fades, so at 1.0 each fade takes about a second. SetLevel shows
 * "Tutorial" for level 0.
 */
using UnityEngine;

public class LevelIntro : MonoBehaviour {
	
	public GameObject goParticle;
	public float fadeInSpeed = 1.0f;
	public float state2Time = 2.0f;
	private int state = 0;
	
	private TextMesh tmTxt;
	private Color cCol;
	
	private float timer2;
	
	void Awake()
	{
		tmTxt = transform.FindChild("Txt").GetComponent<TextMesh>();
	}
	
	void OnEnable()
	{
		Color col = tmTxt.color;
		col.a = 0.0f;
		tmTxt.color = col;
		state = 1;
		goParticle.SetActive(true);
	}
	
	void Update()
	{
		if(state == 1)
		{
			cCol = tmTxt.color;
			cCol.a += fadeInSpeed * Time.deltaTime;
			if(cCol.a >= 1.0f)
			{
				cCol.a = 1.0f;
				state = 2;
				timer2 = 0.0f;
			}
			tmTxt.color = cCol;
		}
		else if(state == 2)
		{
			timer2 += Time.deltaTime;
			if(timer2 >= state2Time)
			{
				state = 3;
			}
		}
		else if(state == 3)
		{
			cCol = tmTxt.color;
			cCol.a -= fadeInSpeed * Time.deltaTime;
			if(cCol.a <= 0.0f)
			{
				cCol.a = 0.0f;
				state = 0;
				gameObject.SetActive(false);
			}
			tmTxt.color = cCol;
		}
	}
	
	public void SetLevel(int lvl)
	{
		if(lvl == 0)
		{
			tmTxt.text = "Tutorial";
		}
		else
		{
			tmTxt.text = "Level " + lvl.ToString();
		}
	}
	
}
