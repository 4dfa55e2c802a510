/*
 * Holds a Vector3 offset as a public, Inspector-editable field on its GameObject.
 */
using UnityEngine;

public class ObjOffset : MonoBehaviour{
	
	public Vector3 objOffset;

}
