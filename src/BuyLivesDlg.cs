/*
 * Fills the buy-lives dialog from child objects found by path: the lives status text from
 * GameManager, a header chosen by whether any lives remain, and a fixed cost of 11. The play
 * button starts hidden.
 */
using UnityEngine;

public class BuyLivesDlg : MonoBehaviour {
	private GameObject goPlayBtn;
	private TextMesh tmStatusTxt;
	private TextMesh tmInfo1Txt;
	private float timeCounter;
	private int livesCount;
	
	void Awake () {
		timeCounter = 0;
		tmStatusTxt = transform.FindChild("Dlg/Info2/StatusTxt").GetComponent <TextMesh>();		 
		goPlayBtn = transform.FindChild("Dlg/PlayGameBtn").gameObject;
		tmInfo1Txt = transform.FindChild("Dlg/Info1/HeaderTxt").GetComponent <TextMesh>();
		tmStatusTxt.text = GameManager.Instance.gamePrefs.Player.GetLivesStatus(out livesCount);
		goPlayBtn.SetActive(false);
		if(livesCount==0){
			tmInfo1Txt.text = "You have no lives left\nBuy lives to continue playing\nthe game.";
		}else{
			tmInfo1Txt.text = "Buy lives to continue playing\nthe game.";
		}
		transform.FindChild("Dlg/BuyLivesBtn/Cost").GetComponent <TextMesh>().text = 11.ToString();
	}

	
	void Update () {
		timeCounter += Time.deltaTime;
		// Refreshes the status text once at least a second has accumulated in timeCounter.
		if(timeCounter>=1.0f){
			tmStatusTxt.text = GameManager.Instance.gamePrefs.Player.GetLivesStatus(out livesCount);
		}
	}
}
