using UnityEngine;

/// <summary>
/// One gem of the grid. LevelManager finds gems by their colliders at the cell centres and waits
/// for them to be Idle; each move below travels in Update at a fixed speed and ends Idle on the
/// target point. A collected gem flies to the chest and deactivates itself, which returns it to
/// its ObjectPooler.
/// </summary>
public class Jewel : MonoBehaviour 
{
	// Set by JewelObjects from the last three characters of the prefab name
	public int id;
	public GameConsts.JewelStates state = GameConsts.JewelStates.Idle;
	
	// Units per second; cells are 2 units apart
	public float swapSpeed = 8f;
	public float fallSpeed = 12f;
	public float collectSpeed = 20f;
	
	private Vector3 targetPos;
	private Vector3 chestPos;
	private float speed;
	
	// Only a collected gem turns its collider off, and only it turns it back on
	private bool colliderOff;
	
	public void MoveTo(Vector3 pos)
	{
		StartMove(pos, swapSpeed, GameConsts.JewelStates.Swap);
	}
	
	public void MoveDown(Vector3 pos)
	{
		StartMove(pos, fallSpeed, GameConsts.JewelStates.Fall);
	}
	
	/// <summary>
	/// The caller places the gem at its spawn point above the grid first.
	/// </summary>
	public void CreateNew(Vector3 pos)
	{
		StartMove(pos, fallSpeed, GameConsts.JewelStates.Spawn);
	}
	
	/// <summary>
	/// Flies through pos into the chest. The collider goes off at once, so the gem is not found in
	/// its old cell while the grid refills under it.
	/// </summary>
	public void SetCollected(Vector3 pos, Vector3 chest)
	{
		SetCollider(false);
		chestPos = chest;
		StartMove(pos, collectSpeed, GameConsts.JewelStates.Collect);
	}
	
	void StartMove(Vector3 pos, float moveSpeed, GameConsts.JewelStates moveState)
	{
		targetPos = pos;
		speed = moveSpeed;
		state = moveState;
	}
	
	void Update()
	{
		if(state == GameConsts.JewelStates.Idle)
		{
			return;
		}
		
		Vector3 pos = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
		transform.position = pos;
		
		if(pos != targetPos)
		{
			return;
		}
		// Vector3 equality is approximate: land exactly, as the grid maps positions to cells by
		// truncation.
		transform.position = targetPos;
		
		if(state == GameConsts.JewelStates.Collect)
		{
			// Second leg, when the first point was short of the chest
			if(targetPos != chestPos)
			{
				targetPos = chestPos;
				return;
			}
			
			// OnDisable makes it Idle and ready for reuse
			gameObject.SetActive(false);
			return;
		}
		
		state = GameConsts.JewelStates.Idle;
	}
	
	/// <summary>
	/// A gem leaves the grid only through its pool, so whatever it was doing ends here.
	/// </summary>
	void OnDisable()
	{
		state = GameConsts.JewelStates.Idle;
		
		if(colliderOff)
		{
			SetCollider(true);
		}
	}
	
	void SetCollider(bool on)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if(box != null)
		{
			box.enabled = on;
		}
		colliderOff = !on;
	}
}
