/*
 * Handles single-finger touch on a 2D GUI camera. On touch begin it tests which collider lies
 * under the finger. A collider tagged "Scroll" starts dragging scrollTarget, a "UISlider" collider
 * is recorded as a slider, and a collider whose tag equals buttonTag is shrunk to pressScale. On
 * release, a button fires only if the finger lifts over the same object, which plays a click and
 * sends OnButtonPressed with the object's name; slider releases send the world coordinate instead.
 * goS, buttonHit, sliderHit and scrollEnabled carry state from touch begin to release, and after a
 * scroll release Update runs a decaying fling and then eases the target back inside
 * scrollMin/scrollMax.
 */
using UnityEngine;

public class ButtonControlScript : MonoBehaviour {
	
	/// <summary>
	/// When true, colliders tagged "UISlider" are captured as sliders on touch begin and skip
	/// button handling.
	/// </summary>
	public bool checkSliders =false;
	public GameObject goSliderSelectY;
	public GameObject goSliderSelectX;
	public GameObject goSliderSelectZ;
	
	public GameObject goLevelManager;
	
	public Camera guiCamera; //GUI Camera
	
	public bool scrollSupport = false;
	public Transform scrollTarget;
	Vector2 scrollStartPos;
	/// <summary>
	/// Vertical drag in world units since scrollStartPos; it is positive when the finger moves
	/// down, which moves scrollTarget down.
	/// </summary>
	public float deltaY;
	public float smoothVelocity = 20;
	/// <summary>
	/// Drag distance in world units a touch must cover before scrolling starts when the touch did
	/// not begin on a scroll area.
	/// </summary>
	public float deltaYToScroll = 0.2f;
	public float scrollDuration = 0.5f;
	/// <summary>
	/// Only the y of scrollMin and scrollMax is used: the fling runs inside that range and the
	/// target eases back once it leaves it.
	/// </summary>
	public Vector2 scrollMin = new Vector2(0,0);
	public Vector2 scrollMax = new Vector2(1,1);
	
	bool scrollAutomatic = false;
	Vector3 scrollTargetPos;
	Vector3 scrollPos;
	float lastDeltaTime;
	Vector2 lastDeltaPos;
	float releaseTime;
	float velocity;
	int direction;
	
	
	
	public string buttonTag;
	public LayerMask lMask;
	public GameObject msgReceiver;
	public Vector3 pressScale = new Vector3(0.98f,0.98f,0.98f);
	
	
	/// <summary>
	/// Object pressed on touch begin, shared by the down, up and reset steps; it is null when
	/// nothing is held.
	/// </summary>
	private GameObject goS;
    private GameObject goE;
    private bool buttonHit = false;
	private bool sliderHit = false;
    private Vector3 wp;
    private Vector3 wpE;
    private Vector2 sp = new Vector2(0, 0);
    private Vector2 ep = new Vector2(0, 0);
    private Collider2D hitS;
    private Collider2D hitE;
    private Touch t;

	public AudioClip clickAudio;
	int audioIndex=0;
	public bool playAudio = true;
	
	// Use this for initialization
	void Start () {
		audioIndex = 0;
		scrollEnabled = false;
		scrollAutomatic = false;
	}
	
	public bool scrollEnabled = false;
	
	/// <summary>
	/// Turns the last move event into a fling speed. Only the vertical pixel delta counts because x
	/// is zeroed; it is divided by the frame time and by 100, and the sign comes from direction.
	/// For example, 30 px in 0.02 s gives 15, and speeds under 2 are dropped so a slow release does
	/// not drift.
	/// </summary>
	void CalcVelocity()
	{
		scrollAutomatic = true;
		releaseTime = Time.time;
		lastDeltaPos.x = 0;
		
		if(lastDeltaTime!=0)
		{
		velocity = (direction * lastDeltaPos.magnitude / lastDeltaTime)/100f;
		
		if(Mathf.Abs(velocity)<2)
		{
			velocity=0;
		}
		}else
		{
			velocity=0;
		}
	}
	
	void CheckButtonDown(Vector3 pos)
	{
		
		           // Every touch begin clears the previous press state before testing what is
		           // under the finger.
		           buttonHit = false;
		           sliderHit=false;
		           goS=null;
		            // Touch positions are screen pixels, so the overlap test uses the GUI camera's
		            // world point.
		            wp = guiCamera.ScreenToWorldPoint(pos);
		            sp.x = wp.x;
		            sp.y = wp.y;
		            hitS = Physics2D.OverlapPoint(sp,lMask);
		            if (hitS)
		            {
						// Scrolling is armed immediately for scroll areas, without the
						// deltaYToScroll threshold that applies to drags starting elsewhere.
						if(scrollSupport && hitS.tag=="Scroll")
						{
							scrollStartPos = sp;
							scrollTargetPos = scrollTarget.position;
							deltaY = 0;
							scrollEnabled = true;
							scrollAutomatic = false;
						}
						
						if(checkSliders && hitS.tag == "UISlider")
						{
							goS = hitS.transform.gameObject;
							
							Debug.Log("UISlider Hit");
							
							sliderHit=true;
							// Slider hits return before the button tag check, so they are never
							// scaled or treated as button presses.
							return;
						}
						
						
		                if (buttonTag != hitS.tag) return;
		                goS = hitS.transform.gameObject;
						
		                if (goS != null)
		                {
		                    // Resets the scroll origin to the press point, so a drag that starts
		                    // on a button measures deltaY from here.
		                    scrollStartPos = sp;
		                    buttonHit = true;
		                    ButtonDown();
		                }
		            }
	}
	
	void CheckButtonUp(Vector3 pos)
	{
		
		 // Update calls this method only for slider releases; the button branch below repeats the
		 // inline release code in Update.
		 if(sliderHit)
		{
			sliderHit = false;
			if(msgReceiver!=null)
			{
				wpE = guiCamera.ScreenToWorldPoint(pos);
				// SliderX reports the release x in world units, while SliderY and SliderZ both
				// report y.
				if(goS.name=="SliderX")
				msgReceiver.SendMessage("OnSliderXPressed",wpE.x,SendMessageOptions.DontRequireReceiver);
				else if(goS.name=="SliderY")
					msgReceiver.SendMessage("OnSliderYPressed",wpE.y,SendMessageOptions.DontRequireReceiver);
				else if(goS.name=="SliderZ")
					msgReceiver.SendMessage("OnSliderZPressed",wpE.y,SendMessageOptions.DontRequireReceiver);
						
			}
			
		}
		else
			
		if (buttonHit)
        {
            buttonHit = false;
			wpE = guiCamera.ScreenToWorldPoint(pos);
            ep.x = wpE.x;
            ep.y = wpE.y;
            
            hitE = Physics2D.OverlapPoint(ep,lMask);
            if (hitE)
            {
                goE = hitE.transform.gameObject;
                // A press counts only when the release lands on the object it began on; releasing
                // elsewhere just restores its scale.
                if (goS==goE && goS != null)
                {
                    ButtonUp();
                }
            }
           
            ResetButtonDown();
        }
		
				
	}
	
	void UpdateSliderPos(Vector3 pos)
	{
		wpE = guiCamera.ScreenToWorldPoint(Input.mousePosition);
		if(goS.name=="SliderX")
		{
			
		}else if(goS.name=="SliderY")
		{
			
		}else if(goS.name=="SliderZ")
		{
			
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Only exactly one touch is handled here; with other counts nothing reacts, though a
		// running fling still continues below.
		if(Input.touchCount == 1)
        {
			
			 t = Input.GetTouch(0);
			
			if(t.phase==TouchPhase.Began)
            {
				CheckButtonDown(t.position);
				
				
			}else if(t.phase ==TouchPhase.Ended)
			{
				// An active scroll takes priority over a pending press: once a drag passes the
				// threshold, releasing restores the button's scale without firing it and then
				// starts the fling.
				if(scrollEnabled)
				{
					scrollEnabled = false;
					ResetButtonDown();
					CalcVelocity();
					
					
				}else
				if(sliderHit)
				{
					CheckButtonUp(t.position);
				}else
				if (buttonHit)
		        {
		            buttonHit = false;
					wpE = guiCamera.ScreenToWorldPoint(t.position);
		            ep.x = wpE.x;
		            ep.y = wpE.y;
		            
		            hitE = Physics2D.OverlapPoint(ep,lMask);
		            if (hitE)
		            {
		                goE = hitE.transform.gameObject;
		                if (goS==goE && goS != null)
		                {
		                    ButtonUp();
		                }
		            }
		           
		            ResetButtonDown();
		        }
			}else if(t.phase == TouchPhase.Moved)
			{
				if(sliderHit)
				{
					UpdateSliderPos(t.position);
				}else if(scrollSupport)
				{
					wpE = guiCamera.ScreenToWorldPoint(t.position);
					
					// Measured against scrollStartPos, which is set by the last touch begin on a
					// scroll area or button.
					deltaY = scrollStartPos.y - wpE.y;
					
					if(!scrollEnabled && Mathf.Abs(deltaY) >= deltaYToScroll)
					{
						scrollTargetPos = scrollTarget.position;
						scrollEnabled = true;
						scrollAutomatic = false;
					}
					// Stored for CalcVelocity on release, so the fling uses the speed of the final
					// move event.
					lastDeltaTime = t.deltaTime;
					lastDeltaPos = t.deltaPosition;
					
					// Screen y grows upward, so a finger moving down gives direction 1, a positive
					// fling, and a falling target, matching the drag.
					if(t.deltaPosition.y<0)
					{
						direction = 1;
						
					}else
					{
						direction = -1;
					}
					
				}
				
				
			}
			}
		
		// While dragging, the target follows the finger one to one from where it was when
		// scrolling began, with no clamping.
		if(!scrollAutomatic && scrollSupport && scrollEnabled && scrollTarget!=null)
		{
			scrollPos = scrollTargetPos;
			scrollPos.y -= deltaY;
			scrollTarget.position = scrollPos;
			
		}else
		if(scrollAutomatic)
		{
			scrollTargetPos = scrollTarget.position;
			
			// The fling moves the target only while it is inside the y range; once past an edge,
			// the branches below pull it back instead.
			if(scrollTargetPos.y>=scrollMin.y && scrollTargetPos.y <=scrollMax.y)
			{
			if(Mathf.Abs(velocity)>0)
			{
				
				// Fraction of scrollDuration elapsed since release; Lerp clamps it, so speed falls
				// linearly to zero, for example to half speed 0.25 s after release when
				// scrollDuration is 0.5.
				float t = (Time.time - releaseTime)/scrollDuration;
				float vel = Mathf.Lerp(velocity,0,t);
				
				
				
				scrollTargetPos.y -= vel*Time.deltaTime;
				
				
				
				scrollTarget.position = scrollTargetPos;
				
				
				if(t>1)
				{
					velocity = 0;
				}
				
				
			}
			}else if(scrollTargetPos.y<scrollMin.y)
			{
				scrollPos = scrollTarget.position;
				scrollPos.y = scrollMin.y;
				
				// Each frame closes a fraction Time.deltaTime*smoothVelocity of the gap, about a
				// third at 20 and 60 fps.
				scrollTarget.position = Vector3.Lerp(scrollTarget.position,scrollPos,Time.deltaTime*smoothVelocity);
			}else if(scrollTargetPos.y>scrollMax.y)
			{
				scrollPos = scrollTarget.position;
				scrollPos.y = scrollMax.y;
				
				scrollTarget.position = Vector3.Lerp(scrollTarget.position,scrollPos,Time.deltaTime*smoothVelocity);
			}
		}
		
	}
	
	/// <summary>
	/// Restores Vector3.one rather than any earlier scale and clears goS, so a second call does
	/// nothing.
	/// </summary>
	void ResetButtonDown()
	 {
	     if (goS != null)
	     {
	         goS.transform.localScale = Vector3.one;
	         goS = null;
	     }
	 }
	 void ButtonDown()
	 {
	     if (goS != null)
	     {
	         goS.transform.localScale = pressScale;
	     }
	 }
	 /// <summary>
	 /// Plays the assigned click clip, or the manager's clip at audioIndex if none is set. It then
	 /// sends OnButtonPressed with the pressed object's name to the first available target: that
	 /// object's ButtonReceiver receiver, then msgReceiver, then this object's parent.
	 /// </summary>
	 void ButtonUp()
	 {
		
		if(playAudio)
		{
			if(clickAudio==null)
			{
			
			AudioManager.Instance.PlayClip(audioIndex);
			}
			else
			{
			AudioManager.Instance.PlayClip(clickAudio);
			}
		}
		
		ButtonReceiver br = goS.GetComponent<ButtonReceiver>();
		
		if(br!=null && br.msgReceiver!=null)
		{
			br.msgReceiver.SendMessage("OnButtonPressed", goS.name, SendMessageOptions.DontRequireReceiver);
		}else
	     if (msgReceiver != null)
	     {
	         msgReceiver.SendMessage("OnButtonPressed", goS.name, SendMessageOptions.DontRequireReceiver);
	         
	     }else if(transform.parent!=null)
	     {
	         transform.parent.SendMessage("OnButtonPressed", goS.name, SendMessageOptions.DontRequireReceiver);
	     }
	     ResetButtonDown();
	 }
	
}
