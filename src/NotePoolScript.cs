/*
 * Keeps a reusable set of note objects parented under this one and shows one note at a time. Start
 * creates and initialises pooledAmount inactive copies. ShowNote dismisses any active notes, takes
 * an inactive one or grows the pool, sets its text and activates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotePoolScript : MonoBehaviour 
{
	public GameObject pooledObject;
	public int pooledAmount = 10;
	public bool willGrow = true;
	
	List<GameObject> pooledObjects;

	// Use this for initialization
	void Start () 
	{
		pooledObjects = new List<GameObject>();
		for(int i = 0; i < pooledAmount; i++) 
		{
			GameObject go = (GameObject)Instantiate(pooledObject);
			go.transform.parent = transform;
			go.SetActive(false);
			
			go.GetComponent<NoteScript>().Init();
			
			pooledObjects.Add(go);
		}
	}

	/// <summary>
	/// Calls Dismiss on each note that is currently active.
	/// </summary>
	void DismissActive()
	{
		for(i1 = 0; i1 < pooledObjects.Count; i1++)
		{
			if(pooledObjects[i1].activeSelf)
			{
				pooledObjects[i1].GetComponent<NoteScript>().Dismiss();
			}
		}
	}

	/// <summary>
	/// Loop counter shared by DismissActive and GetPooledObject.
	/// </summary>
	int i1;
	/// <summary>
	/// Returns the first inactive note, or a new one when willGrow is set, otherwise null. A new
	/// note joins the pool without being deactivated here.
	/// </summary>
	public GameObject GetPooledObject()
	{
		for(i1 = 0; i1 < pooledObjects.Count; i1++)
		{
			if(!pooledObjects[i1].activeSelf)
			{
				return pooledObjects[i1];
			}
		}
		
		if(willGrow) 
		{
			GameObject go = (GameObject)Instantiate(pooledObject);
			go.transform.parent = transform;
			
			go.GetComponent<NoteScript>().Init();
			
			pooledObjects.Add(go);
			
			return go;
		}
		
		return null;
	}	

	NoteScript nScript;
	GameObject goNote;

	public void ShowNote(string text)
	{
		DismissActive();

		goNote = GetPooledObject();
		
		// Nothing is shown when the pool is exhausted and cannot grow.
		if(goNote != null)
		{
			nScript = goNote.GetComponent<NoteScript>();
			if(nScript != null)
			{
				nScript.SetText(text);
			}
			
			goNote.SetActive(true);	
		}
	}
}
