using UnityEngine;

/// <summary>
/// Drags goMoveGroup vertically with the first touch and coasts after release. Its y is clamped
/// between topPosition (lower) and bottomPosition (higher).
/// </summary>
public class VerticalSmoothScroll : MonoBehaviour
{
	Vector3 v3StartPos;
	Vector3 v3LastPos;
	Vector3 v3Delta;
	Vector3 v3CurrentPos;
	float fStartTime;

	public float fResistanceFactor = 0.98f;

	public float fStopThreashold = 0.01f;
	public float bottomPosition ;
	public float topPosition = -13.8f;

	bool bTranslating = false;
	

	
	Touch touch;
	public GameObject goMoveGroup;
	Transform tr;
	
	void Awake() {
			tr = goMoveGroup.transform;
	}
	
	void Update ()
	{
		// If there is a single touch...
		if ( Input.touchCount > 0 )
		{
			// Take a look at it
			touch = Input.GetTouch(0);
			
			// If it's just begun...
			if ( touch.phase == TouchPhase.Began )
			{
				// Stop any auto translations
				bTranslating = false;
				
				// take note of the start position
				v3StartPos = Camera.main.ScreenToWorldPoint( touch.position );
				
				// The translation for the object is initially zero
				v3Delta = new Vector3( 0.0f, 0.0f, 0.0f );
				
				v3LastPos = v3StartPos;
				
				// grab the deltaTime so that we can calculate velocity on ended
				fStartTime = Time.time;
			}
			
			// if it's ended, start the auto translation
			else if ( touch.phase == TouchPhase.Ended )
			{
				// translate from the current position of the touch to the start position of the touch
				v3Delta = Camera.main.ScreenToWorldPoint( touch.position );
				// Only vertical motion is kept.
				v3Delta.x = 0.0f;
				v3Delta.z = 0.0f;
				// calc initial velocity
				v3Delta.y = ( v3Delta.y - v3StartPos.y ) / ( Time.time - fStartTime ) * Time.deltaTime;
				
				// start the auto translation
				bTranslating = true;
			}
			
			// Finally, if we're translating with a single touch, do it manually
			else if ( touch.phase == TouchPhase.Moved )
			{
				v3CurrentPos = Camera.main.ScreenToWorldPoint( touch.position );
				v3Delta.y = v3CurrentPos.y - v3LastPos.y;
				
				// Keep the last position so that we can calc a delta
				v3LastPos = v3CurrentPos;
				
				// Translate the object

				if (tr.position.y + v3Delta.y > bottomPosition){
					v3CurrentPos = tr.position;
					v3CurrentPos.y = bottomPosition;
					tr.position = v3CurrentPos;
				}
				else if (tr.position.y + v3Delta.y < topPosition){
					v3CurrentPos = tr.position;
					v3CurrentPos.y = topPosition;
					tr.position = v3CurrentPos;
				}
				else {
					tr.Translate(v3Delta);
				}

			}
			
		}
		
		// auto translating
		if ( bTranslating )
		{
			
			// Reaching either limit ends coasting at once.
			if (tr.position.y + v3Delta.y > bottomPosition){
				v3CurrentPos = tr.position;
				v3CurrentPos.y = bottomPosition;
				tr.position = v3CurrentPos;
				
				bTranslating = false;
				return;
			}
			if (tr.position.y + v3Delta.y < topPosition){
				v3CurrentPos = tr.position;
				v3CurrentPos.y = topPosition;
				tr.position = v3CurrentPos;

				bTranslating = false;
				return;
			}

			// Translate the object
			tr.position += v3Delta;

			// Each frame keeps 98% of the step, so 0.12 drops below 0.01 after about 123 frames.
			v3Delta = v3Delta * fResistanceFactor;

			// If we're below some threshold, we can stop the auto translation
			if ( v3Delta.magnitude < fStopThreashold )
			{
				bTranslating = false;
			}
			
		}
	}

}
