/*
 * Scrolls a horizontal strip of frames with the first touch. Dragging moves the strip, a tap on a
 * frame sends OnFramePressed with the frame's name, and a fling keeps it coasting after release.
 * While a finger is down, Update handles the touch phases. Once no finger is down, it either
 * coasts with decaying velocity inside the bounds or eases the strip back toward the nearer bound.
 * CalcVelocity turns the last drag sample into the fling speed.
 */
using UnityEngine;

public class HorizontalSmoothScroll : MonoBehaviour 
{
	public GameObject goFrameGroup;

	public float pressScale = 0.99f;

	/// <summary>
	/// rightPosition is the lower x bound and leftPosition the upper one; coasting runs only while
	/// the strip's x is strictly between them.
	/// </summary>
	public float rightPosition = -13.8f;
	public float leftPosition;

	public float smoothVelocity = 20f;

	public float pressThreshold = 0.1f;

	public GameObject messageReceiver;

	Vector3 theScale;
	Vector3 origScale;

	Touch touch;
	Vector2 touchStartPos;
	Vector3 frameStartPos;

	float deltaX;

	public float scrollDuration = 0.5f;

	float velocity;
	float releaseTime;

	Vector2 lastDeltaPos;
	float lastDeltaTime;

	int direction;		// 1 = To Right, -1 = To Left

	Vector3 leftV3;
	Vector3 rightV3;

	bool isPress;

	Vector2 currentTouchPos;
	bool moveFrame;

	int layerMask;

	void Awake()
	{
		// Mask with only the Frame layer's bit set, so OverlapPoint below ignores colliders on
		// other layers.
		layerMask = 1 << LayerMask.NameToLayer("Frame");
	}

	// Use this for initialization
	void Start () 
	{
		trFrameGroup = goFrameGroup.transform;

		leftV3 = trFrameGroup.position;
		leftV3.x = leftPosition;

		rightV3 = trFrameGroup.position;
		rightV3.x = rightPosition;
	}


	Vector2 sp = new Vector2(0, 0);
	Collider2D hitS;
	Transform trFrameGroup;

	// Update is called once per frame
	void Update ()
	{
		moveFrame = false;

		if (Input.touchCount > 0)
		{
			moveFrame = false;

			touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Moved)
			{
				currentTouchPos = Camera.main.ScreenToWorldPoint (touch.position);
				deltaX = currentTouchPos.x - touchStartPos.x;
				// Motion within pressThreshold world units of the start still counts as a press.
				// Beyond it the gesture becomes a drag and can no longer trigger OnFramePressed.
				if (Mathf.Abs(deltaX) > pressThreshold)
				{
					isPress = false;

					// The position is rebuilt from where the strip was at touch start plus the
					// total offset, so per-frame drift doesn't accumulate.
					Vector3 tPos = frameStartPos;
					tPos.x += deltaX;

					goFrameGroup.transform.position = tPos;
				}

				// A finger moving left gives 1. The coasting in Update subtracts velocity, so the strip
				// keeps moving the way it was dragged.
				if (touch.deltaPosition.x < 0)
				{
					direction = 1;
				}
				else 
				{
					direction = -1;	
				}

				// Only the latest Moved sample is kept, so the fling reflects the final finger
				// motion.
				lastDeltaPos = touch.deltaPosition;
				lastDeltaTime = touch.deltaTime;
			} 
			else if (touch.phase == TouchPhase.Began) 
			{
				isPress = true;
				touchStartPos = Camera.main.ScreenToWorldPoint (touch.position);
				frameStartPos = trFrameGroup.position;
				deltaX = 0;
				sp.x = touchStartPos.x;
				sp.y = touchStartPos.y;
				// Tests the touch point against Frame-layer colliders. A hit is shrunk by
				// pressScale as press feedback; 0.99 makes it 1% smaller.
				hitS = Physics2D.OverlapPoint(sp, layerMask);
				if(hitS != null) 
				{
					theScale = hitS.transform.localScale;
					origScale = hitS.transform.localScale;
					theScale.x *= pressScale;
					theScale.y *= pressScale;
					hitS.transform.localScale = theScale;
				}
			}
			else if (touch.phase == TouchPhase.Ended) 
			{
				if(hitS != null)
				{
					// Restores the scale saved at touch start.
					hitS.transform.localScale = origScale;
				}
				if(isPress) 
				{
					if(hitS != null)
					{
						messageReceiver.SendMessage("OnFramePressed", hitS.gameObject.name, SendMessageOptions.DontRequireReceiver);
						// Returning skips the release handling below; no coasting would run this
						// frame anyway, because a finger was down.
						return;
					}
				}
				else 
				{
					CalcVelocity();
				}
			}
		}
		else 
		{
			// Coasting and bound correction run only on frames with no touch.
			moveFrame = true;
		}

		if(moveFrame)
		{
			isPress = false;
			
			Vector3 currentUIPos = trFrameGroup.position;
			if (currentUIPos.x < leftPosition && currentUIPos.x > (rightPosition))
			{
				if (Mathf.Abs(velocity) > 0)
				{
					// elapsed goes from 0 to 1 over scrollDuration seconds after release, and
					// speed falls linearly from velocity to 0 over that span. With 0.5 s, a
					// quarter second after release the strip moves at half speed.
					float elapsed = (Time.time - releaseTime)/scrollDuration;
					float damping = Mathf.Lerp(velocity, 0, elapsed);
					
					currentUIPos.x -= damping * Time.deltaTime;
					trFrameGroup.position = currentUIPos;
					
					if (elapsed > 1)
					{
						velocity = 0;
					}
				}
			}
			else 
			{
				// Outside the bounds, the strip closes a fraction deltaTime * smoothVelocity of
				// the gap to the nearer bound each frame.
				if (currentUIPos.x > leftPosition)
				{
					trFrameGroup.position = Vector3.Lerp(trFrameGroup.position, leftV3, Time.deltaTime * smoothVelocity);
				}
				else if (currentUIPos.x < rightPosition)
				{
					trFrameGroup.position = Vector3.Lerp(trFrameGroup.position, rightV3, Time.deltaTime * smoothVelocity);
				}
			}
		}
	}
	
	/// <summary>
	/// Converts the last drag sample from pixels per second into a signed speed divided by 100. For
	/// example, 30 px in 0.016 s gives 18.75; with direction 1 (finger moving left), coasting
	/// subtracts it and the strip moves left. Vertical motion is dropped first, speeds under 2
	/// count as no fling, and a zero sample time gives 0.
	/// </summary>
	private void CalcVelocity()
	{
		releaseTime = Time.time;
		lastDeltaPos.y = 0;
		
		if (lastDeltaTime != 0)
		{
			velocity = direction * lastDeltaPos.magnitude / lastDeltaTime / 100;
			if (Mathf.Abs(velocity)< 2)
				velocity = 0;
		}
		else
		{
			velocity = 0;
		}
	}
}
