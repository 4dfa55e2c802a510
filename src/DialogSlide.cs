/*
 * Slides a UI object between two local positions with a springy overshoot, and can fade a
 * background sprite in or out alongside it. SlideIn and SlideOut only set up state (axis,
 * overshoot size, speed, first target). Update then does the motion each frame, so both calls are
 * ignored while either slide is still running. Each leg heads for a target pushed past endPos; on
 * arrival the push shrinks, the speed drops and the side flips. When a slide-out completes, a
 * receiver can be sent OnSlidingOutEnd and the object deactivated.
 */
using UnityEngine;
using MelbeVik;

public class DialogSlide : MonoBehaviour 
{
	/// <summary>
	/// Update acts on at most one of these per frame, and checks slidingIn first.
	/// </summary>
	bool slidingIn;
	bool slidingOut;

	public bool skeneEnd = false;
	
	public bool slideInOnEnable = true;
	public bool showInterstitialAfterSlideOut = false;

	public GameObject goObjToMove;
	public Vector3 startPos;
	public Vector3 endPos;

	public float slidingSpeed = 30;
	/// <summary>
	/// Multiplies currentSpeed after each overshoot leg of a slide-in, and is applied once up front
	/// for the first leg of a slide-out; 0.5 halves the speed each time.
	/// </summary>
	public float speedSlowing = 0.5f;
	/// <summary>
	/// Size of the first overshoot past endPos. Each finished leg subtracts stepDecrease, so 0.4
	/// and 0.1 give offsets of about 0.4, 0.3, 0.2 and 0.1 on alternating sides before the slide-in
	/// stops.
	/// </summary>
	public float overAmount = 0.4f;
	public float stepDecrease = 0.1f;

	int direction;		// 0 = no direction, 1 = move Up/Down, 2 = move Left/Right

	public bool disableObjAfterSlideOut = true;
	public bool sendSlideOutMsg = true;

	public GameObject goMsgReceiver;

	public GameObject goBackground;
	public float backgroundAlpha = 1;
	public float backgroundFadingSpeed = 2;
	bool bgFadingIn = false;
	bool bgFadingOut = false;

	SpriteRenderer srBackground;
	Color bgColor;

	Vector3 curPos;
	Vector3 moveDirection;
	Vector3 target;

	/// <summary>
	/// Current overshoot distance; NewTargetPos refuses a new leg once this is zero or below.
	/// </summary>
	float iterate;
	Vector3 targetPos;

	public string slideName = "DialogSlide";

	/// <summary>
	/// Which side of endPos the current leg overshoots to; it flips after every leg.
	/// </summary>
	bool bDown;
	float currentSpeed;

	public AudioClip slideAudio;

	/// <summary>
	/// Runs the slide-in on every activation, which also snaps the object back to startPos.
	/// </summary>
	void OnEnable()
	{
		if(slideInOnEnable)
		{
			SlideIn();
		}
	}

	/// <summary>
	/// Cancels a pending ForceDisableObject call so it doesn't carry over into a later activation.
	/// </summary>
	void OnDisable()
	{
		CancelInvoke();
	}
		
	public void SlideIn()
	{
		if(!IsCurrentlySliding())
		{
			CheckDirection();

			bgFadingOut = false;
			// Snaps to startPos before computing the first leg, so moveDirection points away from
			// the start.
			goObjToMove.transform.localPosition = startPos;
				
			iterate = overAmount;
			bDown = true;
			slidingIn = true;
			// The first leg aims at endPos pushed past by the full overAmount.
			NewTargetPos(endPos);
				
			currentSpeed = this.slidingSpeed;

			// background stuffs
			if(goBackground != null)
			{
				// The background needs a SpriteRenderer; its alpha starts at 0 and Update fades it
				// up.
				srBackground = goBackground.GetComponent<SpriteRenderer>();
				bgColor = srBackground.color;
				bgColor.a = 0;
				srBackground.color = bgColor;

				bgFadingIn = true;
			}
			else 
			{
				bgFadingIn = false;
			}
		}
			

		// The clip plays on every call, including calls skipped above because a slide is already
		// running.
		if(slideAudio != null && AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayClip(slideAudio);
		}
	}
		
	public void SlideOut()
	{
		if(!IsCurrentlySliding())
		{
			CheckDirection();

			bgFadingIn = false;

			// The first leg of a slide-out runs at reduced speed, a short wind-up past endPos
			// before heading back to startPos.
			currentSpeed = this.slidingSpeed * this.speedSlowing;
			iterate = overAmount;
			slidingOut = true;
			bDown = true;
			NewTargetPos(endPos);

			if(goBackground != null)
			{
				srBackground = goBackground.GetComponent<SpriteRenderer>();
				bgFadingOut = true;
			}
			else 
			{
				bgFadingOut = false;
			}
		}

		if(slideAudio != null && AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayClip(slideAudio);
		}

		// Deactivates the object after forceDisableTime seconds whether or not the slide or fade
		// has finished.
		if(forceDisable)
		{
			Invoke("ForceDisableObject", forceDisableTime);
		}
	}

	/// <summary>
	/// Sets targetPos to tPos shifted by iterate on the axis chosen by CheckDirection, then points
	/// moveDirection at it. Up/Down overshoots below when bDown and above otherwise; Left/Right
	/// overshoots right when bDown and left otherwise. For example, endPos.y 0, iterate 0.4 and
	/// bDown give a target y of -0.4. Once iterate is not positive it returns false and changes
	/// nothing, which is how a slide-in ends.
	/// </summary>
	bool NewTargetPos(Vector3 tPos)
	{
		if(iterate <= 0)
		{
			return false;
		}

		targetPos = tPos;
		if(direction == 1)		// UP DOWN
		{
			if(bDown)
			{
				targetPos.y += -iterate;
			}
			else
			{
				targetPos.y += iterate;
			}
		}
		else if(direction == 2)	// LEFT RIGHT
		{
			if(bDown)
			{
				targetPos.x += iterate;
			}
			else
			{
				targetPos.x += -iterate;
			}
		}

		moveDirection = targetPos - goObjToMove.transform.localPosition;
		// Z is zeroed before normalizing so a depth difference doesn't shorten the in-plane step.
		moveDirection.z = 0;
		moveDirection.Normalize();

		return true;
	}

	public float forceDisableTime = 1;
	public bool forceDisable = false;

	// Update is called once per frame
	void Update () 
	{
		// background stuffs
		if(bgFadingIn)
		{
			// Reads the live alpha back so the fade carries on from wherever it currently is.
			bgColor = srBackground.color;
			if(bgColor.a < this.backgroundAlpha)
			{
				// Eases toward 1 rather than backgroundAlpha, then snaps to backgroundAlpha once
				// it gets there. At speed 2 and 60 fps, each frame closes about 3% of the
				// remaining gap.
				bgColor.a = Mathf.Lerp(bgColor.a, 1, Time.deltaTime *  backgroundFadingSpeed);
				srBackground.color = bgColor;
			}
			else 
			{
				bgColor.a = this.backgroundAlpha;
				srBackground.color = bgColor;

				bgFadingIn = false;
			}
		}
		if(bgFadingOut)
		{
			bgColor = srBackground.color;
			// The exponential ease never reaches 0, so the fade counts as done at 0.05 alpha.
			if(bgColor.a > 0.05f)
			{
				bgColor.a = Mathf.Lerp(bgColor.a, 0, Time.deltaTime *  backgroundFadingSpeed);
				srBackground.color = bgColor;
			}
			else 
			{
				bgFadingOut = false;

				// This message goes out at fade end whether or not sendSlideOutMsg is set.
				if(this.goMsgReceiver != null)
				{
					goMsgReceiver.SendMessage("OnSlidingOutEnd", this.gameObject, SendMessageOptions.DontRequireReceiver);
				}

				// Deactivates here only if the slide has already finished; otherwise the slide-out
				// branch below does it.
				if(!slidingOut)
				{
					if (disableObjAfterSlideOut)
					{
						this.gameObject.SetActive(false);

						if(showInterstitialAfterSlideOut)
						{
							AdManager.ShowInterstitial();
						}
					}
				}
			}
		}

		if(slidingIn)
		{
			curPos = goObjToMove.transform.localPosition;

			// Lerp with t = deltaTime moves the object moveDirection * currentSpeed * deltaTime
			// per frame, so currentSpeed is in units per second.
			target = moveDirection * currentSpeed + curPos;
			goObjToMove.transform.localPosition = Vector3.Lerp(curPos, target, Time.deltaTime);

			if(bDown)
			{
				// A bDown leg arrives when y is at or below the target (Up/Down) or x is at or
				// beyond it (Left/Right). For Up/Down this matches an object approaching endPos
				// from above.
				if((direction == 1 && goObjToMove.transform.localPosition.y <= targetPos.y)
					|| (direction == 2 && goObjToMove.transform.localPosition.x >= targetPos.x) )
				{
					// Shrinks the overshoot, slows down and aims for the opposite side. When no
					// overshoot remains, the object stays where this leg stopped, near endPos.
					iterate -= stepDecrease;
					currentSpeed = currentSpeed * this.speedSlowing;
					bDown = false;
					if(!NewTargetPos(endPos))
					{
						slidingIn = false;
					}
				}
			}
			else 
			{
				if((direction == 1 && goObjToMove.transform.localPosition.y >= targetPos.y)
					|| (direction == 2 && goObjToMove.transform.localPosition.x <= targetPos.x) )
				{
					iterate -= stepDecrease;
					currentSpeed = currentSpeed * this.speedSlowing;
					bDown = true;
					if(!NewTargetPos(endPos))
					{
						slidingIn = false;
					}
				}
			}
		} 
		else 
		{
			if(slidingOut)
			{
				curPos = goObjToMove.transform.localPosition;

				target = moveDirection * currentSpeed + curPos;
				goObjToMove.transform.localPosition = Vector3.Lerp(curPos, target, Time.deltaTime);

				if(bDown)
				{
					if((direction == 1 && goObjToMove.transform.localPosition.y <= targetPos.y)
						|| (direction == 2 && goObjToMove.transform.localPosition.x >= targetPos.x) )
					{
						// After the wind-up leg, the return leg runs at full slidingSpeed toward a
						// point 0.1 past startPos, on the side away from endPos for an object that
						// started above or left of it.
						iterate = 0.1f;
						bDown = false;
						currentSpeed = this.slidingSpeed ;
						NewTargetPos(this.startPos);
					}
				}
				else 
				{
					if((direction == 1 && goObjToMove.transform.localPosition.y >= targetPos.y)
						|| (direction == 2 && goObjToMove.transform.localPosition.x <= targetPos.x) )
					{
						// A slide-out ends only here, once the return leg reaches its target.
						slidingOut = false;

						if(this.sendSlideOutMsg)
						{
							if(this.goMsgReceiver != null)
							{
								goMsgReceiver.SendMessage("OnSlidingOutEnd", this.gameObject, SendMessageOptions.DontRequireReceiver);
							}
						}
						if (disableObjAfterSlideOut)
						{
							this.gameObject.SetActive(false);

							if(showInterstitialAfterSlideOut)
							{
								AdManager.ShowInterstitial();
							}
						}
					}
				}
			}
		}
	}

	bool IsCurrentlySliding()
	{
		if(slidingIn || slidingOut)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the axis from which coordinates differ between startPos and endPos; the vertical axis
	/// wins when both differ.
	/// </summary>
	void CheckDirection()
	{
		if(startPos.y != endPos.y)
		{
			direction = 1;		// UP DOWN
		}
		else if(startPos.x != endPos.x)
		{
			direction = 2;		// LEFT RIGHT
		}
		else 
		{
			direction = 0;
		}
	}

	/// <summary>
	/// Target of the Invoke in SlideOut.
	/// </summary>
	void ForceDisableObject()
	{
		this.gameObject.SetActive(false);
	}
}
