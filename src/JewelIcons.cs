/*
 * Looks up jewel sprites by a numeric id taken from the last three characters of each sprite name,
 * so a name ending in 012 gives id 12.
 */
using UnityEngine;
using System.Collections.Generic;

public class JewelIcons : MonoBehaviour {
	
	public Sprite[] Icons;
	
	private Dictionary<int, int> iconIndexes;
	
	private void Start() {
		
		iconIndexes = new Dictionary<int, int>();
		
		for (int q = 0; q < Icons.Length; q++) {
			
			int key = 0;
			int.TryParse(Icons[q].name.Substring(Icons[q].name.Length - 3), out key);
			
			if (!iconIndexes.ContainsKey(key)) {
				iconIndexes.Add(key, q);
			}
		}
	}
	
	private void OnDestroy() {
		if (iconIndexes != null) {
			iconIndexes.Clear();
		}
	}
	
	/// <summary>
	/// Returns null before Start has built the table.
	/// </summary>
	public Sprite GetJewelIcon(int id) {
		if (iconIndexes != null && iconIndexes.ContainsKey(id)) {
			return Icons[ iconIndexes[id] ];
		}
		
		return null;
	}
}
