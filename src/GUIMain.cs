/*
 * Main-menu GUI: the back key closes the topmost closable dialog or quits when none was closed,
 * PlayBtn loads the Map scene, and other buttons go to GUIBase.
 */
using UnityEngine;

public class GUIMain : GUIBase {
	
	public GameObject goFBConnectBtn;
	
	protected override void Start() {
		base.Start();
	}
	
	protected override void Update() {
		
		// Android back key
		if (Input.GetKeyUp(KeyCode.Escape)) {
			
			string dlgName;
			if (!CheckDialogClose(out dlgName)) {
				Application.Quit();
				return;
			}
		}
		
		base.Update();
	}
	
	protected override void OnButtonPressed(string name) {
		
		bool handled = false;
		
		switch (name) {
		case "PlayBtn":
			ChangeSkene("Map");
			handled = true;
			break;
		}
		
		if (!handled) {
			base.OnButtonPressed(name);
		}
	}
}
