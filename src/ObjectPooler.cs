using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps copies of one prefab under this object and hands out an inactive one on request; an
/// object goes back to the pool by being deactivated. The list is made on first need, so other
/// scripts may call in from their own Awake before this one has woken.
/// </summary>
public class ObjectPooler : MonoBehaviour 
{
	public GameObject pooledObject;
	public int pooledAmount = 10;
	public bool willGrow = true;
	
	// The gem id this pool serves, set by LevelManager; other pools leave it 0.
	public int id;
	
	List<GameObject> pooledObjects;

	void Awake () 
	{
		CreatePool();
	}
	
	void CreatePool()
	{
		if(pooledObjects != null)
		{
			return;
		}
		
		pooledObjects = new List<GameObject>();
		FillPool();
	}
	
	void FillPool()
	{
		// Pools filled later by InitPool have no prefab yet and start empty.
		if(pooledObject == null)
		{
			return;
		}
		
		for(int i = 0; i < pooledAmount; i++) 
		{
			AddObject();
		}
	}
	
	GameObject AddObject()
	{
		GameObject go = (GameObject)Instantiate(pooledObject);
		go.transform.parent = transform;
		go.SetActive(false);
		
		pooledObjects.Add(go);
		
		return go;
	}
	
	/// <summary>
	/// Replaces whatever the pool held with count copies of prefab.
	/// </summary>
	public void InitPool(GameObject prefab, int count)
	{
		ClearPool();
		
		pooledObject = prefab;
		pooledAmount = count;
		
		FillPool();
	}

	int i1;
	public GameObject GetPooledObject()
	{
		CreatePool();
		
		for(i1 = 0; i1 < pooledObjects.Count; i1++)
		{
			if(!pooledObjects[i1].activeSelf)
			{
				return pooledObjects[i1];
			}
		}
		
		if(willGrow && pooledObject != null) 
		{
			return AddObject();
		}
		
		// Null when every object is in use and willGrow is off.
		return null;
	}
	
	/// <summary>
	/// Objects are hidden before being destroyed, since Destroy only takes effect at the end of the
	/// frame and a new level may be laid out in the same frame.
	/// </summary>
	public void ClearPool()
	{
		if(pooledObjects == null)
		{
			pooledObjects = new List<GameObject>();
			return;
		}
		
		for(i1 = 0; i1 < pooledObjects.Count; i1++)
		{
			if(pooledObjects[i1] != null)
			{
				pooledObjects[i1].SetActive(false);
				Destroy(pooledObjects[i1]);
			}
		}
		pooledObjects.Clear();
	}
	
	public void DisableAll()
	{
		CreatePool();
		
		for(i1 = 0; i1 < pooledObjects.Count; i1++)
		{
			if(pooledObjects[i1] != null && pooledObjects[i1].activeSelf)
			{
				pooledObjects[i1].SetActive(false);
			}
		}
	}
}
