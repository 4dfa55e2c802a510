/*
 * Writes a fixed version label into a text mesh each time the dialog is enabled.
 */
using UnityEngine;

public class CreditsDlg : MonoBehaviour {

	public GameObject goVersion;

	private void OnEnable() {
		// goVersion must carry a TextMesh, or this line throws.
		goVersion.GetComponent<TextMesh>().text = "Version 1.1";
	}
}
