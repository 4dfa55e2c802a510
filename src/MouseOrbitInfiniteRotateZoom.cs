/*
 * Orbits and zooms a camera around target using touch. Start clamps the starting distance and
 * places the camera behind itself along its forward axis. In LateUpdate, two fingers pinch-zoom by
 * changing distance along that axis within zoomMin and zoomMax. One finger rotates around the
 * target, but only if the touch began away from colliders in ignoreLayers as seen by uiCamera.
 */
using UnityEngine;

[AddComponentMenu("Infinite Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitInfiniteRotateZoom : MonoBehaviour
{
	public Camera uiCamera;
    public Transform target;
    public float distance;
	public float xSpeed = 12f;
	public float ySpeed = 12f;
    public float scrollSpeed = 10f;
    public float zoomMin = 1;
    public float zoomMax = 20;
    public float perspectiveZoomSpeed = 0.5f;
    public float touchXSpeed = 0.5f;
    public float touchYSpeed = 0.5f;
    public Vector3 position = new Vector3();
    public bool isActivated = false;
 
    private float x = 0.0f;
    private float y = 0.0f;
	
	Touch touchZero ;
    Touch touchOne ;
	Vector2 touchZeroPrevPos;
    Vector2 touchOnePrevPos;
    float prevTouchDeltaMag;
    float touchDeltaMag;
    float deltaMagnitudeDiff;
    
    public LayerMask ignoreLayers;
     
 
    // Use this for initialization
    void Start () {
        
		Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
		
		// The camera keeps its orientation and only moves along its own back axis, so the clamp
		// can change its position on the first frame.
		distance = Vector3.Distance(transform.position, target.position);
        distance = ZoomLimit(distance,zoomMin,zoomMax);
		
		position = (-transform.forward * distance) + target.position;
		transform.position = position;
    }
 
    void LateUpdate () {
       
		if(Input.touchCount == 2)
		{
			// A second finger cancels rotation, which resumes only after a new single touch begins
			// off the GUI.
			isActivated=false;
			
			// Store both touches.
            touchZero = Input.GetTouch(0);
            touchOne = Input.GetTouch(1);
			
			// Find the position in the previous frame of each touch.
            	if(touchZero.phase != TouchPhase.Began && touchOne.phase != TouchPhase.Began )
				{
					touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
					touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
					
					// Find the magnitude of the vector (the distance) between the touches in each frame.
					prevTouchDeltaMag =  (touchZeroPrevPos - touchOnePrevPos).magnitude;
					touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
					
					// Find the difference in the distances between each frame.
					deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
					
					distance = Vector3.Distance(transform.position, target.position);
					
					// Spreading the fingers makes the difference negative and brings the camera
					// closer. For example, going from 200 to 220 px apart gives -20, which times
					// 0.5 is -10, so a distance of 15 becomes 5.
					distance = ZoomLimit(distance+ deltaMagnitudeDiff*perspectiveZoomSpeed,zoomMin,zoomMax);
					position = (-transform.forward * distance) + target.position;
					transform.position = position;
					
				}
		}// if for 2 fingers
        else if(Input.touchCount == 1)
		{
		     touchZero = Input.GetTouch(0);
			
			
			if(touchZero.phase == TouchPhase.Began)
			{
				// check if overlap a Gui  object
				
				Vector3 wp = uiCamera.ScreenToWorldPoint(touchZero.position);
        		// A touch that begins on a collider in ignoreLayers does not rotate the camera.
        		Collider2D hit = Physics2D.OverlapPoint(wp, ignoreLayers);
				
				if(hit != null)
				{
					isActivated = false;
				}
				else
				{
					isActivated = true;
				}
					
			}else if(touchZero.phase == TouchPhase.Ended){
				isActivated = false;
			}
			
			if(target && isActivated)
			{
				// x and y are reset after use, so they act as per-frame angles in degrees; a 10 px
				// horizontal move at 0.5 turns 5 degrees around the camera's up axis.
				x += touchZero.deltaPosition.x * touchXSpeed;
                y -= touchZero.deltaPosition.y * touchYSpeed;
            	transform.RotateAround( target.position,transform.up, x);
            	transform.RotateAround( target.position,transform.right, y);
				x = 0.0f;
				y = 0.0f;
			
			}
		
		}
    }
	
    /// <summary>
    /// Clamps dist to the range min to max; for example, 25 with 1 and 20 returns 20.
    /// </summary>
    public static float ZoomLimit(float dist, float min, float max)
    {
        if (dist < min)
            dist = min;
        if (dist > max)
            dist = max;
		
        return dist;
    }
}
