/*
 * Switches a login dialog between five panels. SetState first hides every panel and shows the exit
 * button, then enables only the panel for the given state. Connecting also hides the exit button,
 * so no exit is offered while connecting.
 */
using UnityEngine;

public class FBDlg : MonoBehaviour {

	public GameObject goConnecting;
	public GameObject goDisconnected;
	public GameObject goSuccessConnect;
	public GameObject goExitBtn;
	public GameObject goLoginFailed;
	public GameObject goDisconnecting;

	public enum state {
		Connecting,
		Disconnected,
		SuccesConnect,
		LoginFailed,
		Disconnecting,
	}

	public void SetState (FBDlg.state state) {
			goConnecting.SetActive(false);
			goDisconnected.SetActive(false);
			goSuccessConnect.SetActive(false);
			goExitBtn.SetActive(true);
			goLoginFailed.SetActive(false);
			goDisconnecting.SetActive(false);
		switch (state) {
			case FBDlg.state.Connecting:
				goConnecting.SetActive(true);
				goExitBtn.SetActive(false);
				break;
			case FBDlg.state.Disconnected:
				goDisconnected.SetActive(true);
				break;
			case FBDlg.state.SuccesConnect:
				goSuccessConnect.SetActive(true);
			break;
			case FBDlg.state.LoginFailed:
				goLoginFailed.SetActive(true);
			break;
			case FBDlg.state.Disconnecting:
				goDisconnecting.SetActive(true);
			break;
		}
	}
}
