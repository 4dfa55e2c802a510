/*
 * Registry of jewel prefabs keyed by the number in the last three characters of each name; that
 * number is also written into the prefab's Jewel id. Later duplicates are skipped with a warning.
 * GetJewel returns a plain copy, and GetJewelTarget returns a copy prepared for goal panels.
 */
using UnityEngine;
using System.Collections.Generic;

public class JewelObjects : MonoBehaviour {
	
	public GameObject[] goItems;
	public Dictionary<int, GameObject> Items;
	
	public Vector3 targetScale = new Vector3(0.3f, 0.3f, 0.3f);
	public Vector3 targetEulerAngles = new Vector3(300, 0, 0);
	
	void Awake () {
		
		Items = new Dictionary<int, GameObject>();
		
		for (int q = 0; q < goItems.Length; q++) {
			
			int key = 0;
			int.TryParse(goItems[q].name.Substring(goItems[q].name.Length - 3), out key);
			
			if (!Items.ContainsKey(key)) {
				
				goItems[q].GetComponent<Jewel>().id = key;
				Items.Add(key, goItems[q]);
			}
			else {
				Debug.LogWarning("JewelObjects Jewel loading error! " + goItems[q].name );
			}
		}
	}
	
	void OnDestroy() {
		
		if (Items != null) {
			Items.Clear();
		}
	}
	
	public GameObject GetJewel(int id) {
		
		if (Items.ContainsKey(id)) {
			return (GameObject)Instantiate(Items[id]);
		}
		
		return null;
	}
	
	public GameObject GetJewelTarget(int id) {
		
		if (Items.ContainsKey(id)) { 
			
			// The copy's collider, Jewel script and animator are turned off, and the copy is moved
			// to the UI layer with every child, including inactive ones. The prefab must carry
			// BoxCollider and Jewel components.
			GameObject go = (GameObject)Instantiate(Items[id]);
			if (go != null) {
				
				// Position properties
				go.transform.localPosition = Vector3.zero;
				go.transform.localEulerAngles = targetEulerAngles;
				
				// No collider
				go.GetComponent<BoxCollider>().enabled = false;
				go.GetComponent<Jewel>().enabled = false;
				
				// Scale
				go.transform.localScale = targetScale;
				
				// GUI layer
				go.layer = LayerMask.NameToLayer("UI");
				
				Transform[] t = go.GetComponentsInChildren<Transform>(true);
				
				foreach (Transform tr in t) {
					tr.gameObject.layer = LayerMask.NameToLayer("UI");
				}
				
				// Disable animator
				Animator anim = go.GetComponent<Animator>();
				if (anim != null) {
					anim.enabled = false;
				}
			}
			return go;
		}
		
		return null;
	}
}
