/*
 * Loops a sparkle effect. Each cycle places trSprite at a random local position and resets
 * trScaledObj to scaleStart. It then grows the x and y scale by scaleSpeed per second until x
 * reaches scaleEnd.x, and a new cycle starts. sparkleArea's width and height act as upper bounds
 * for the x and y ranges.
 */
using UnityEngine;

public class SparkleStar : MonoBehaviour 
{
	
	public Transform trSprite;
	public float scaleSpeed = 1.0f;
	public Vector3 scaleStart;
	public Vector3 scaleEnd;
	private Vector3 curScale;
	public Transform trScaledObj;

	public Rect sparkleArea = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	// Use this for initialization
	void OnEnable() 
	{
		RandomPosition();
	}
	
	// Update is called once per frame
	void Update () 
	{
		curScale = trScaledObj.localScale;
		curScale.x += scaleSpeed*Time.deltaTime;
		curScale.y += scaleSpeed*Time.deltaTime;
		if(curScale.x >= scaleEnd.x)
		{
			RandomPosition();
		}
		else
		{
			trScaledObj.localScale = curScale;
		}
	}
	
	void RandomPosition()
	{
		Vector3 pos = trSprite.localPosition;
		pos.x = Random.Range(sparkleArea.x, sparkleArea.width);
		pos.y = Random.Range(sparkleArea.y, sparkleArea.height);
		trSprite.localPosition = pos;
		
		trScaledObj.localScale = scaleStart;
	}
}
