/*
 * Shows the player's total score and switches between two panels depending on Facebook login. When
 * authenticated it shows goActivate and loads app scores into goTopListPool; otherwise it shows
 * goDeactivate. While the logged-out panel is showing, Update watches for login and switches
 * panels once no active object named FBDlg exists.
 */
using UnityEngine;

public class TopList : MonoBehaviour 
{
	public GameObject goDeactivate;
	public GameObject goActivate;
	
	public GameObject goTopListPool;
	public GameObject goTotalScore;
	
	void OnEnable () 
	{
		int totalScore = GameManager.Instance.gamePrefs.Player.GetTotalScore();
		goTotalScore.GetComponent<TextMesh>().text = "Your score: " + totalScore.ToString();
		// Check if FB is authenticated
		if(FBManager.IsAuthenticated())
		{
			UpdateDialog(true);
		}
		else
		{
			UpdateDialog(false);
		}
	}
	
	void Update()
	{
		if(goDeactivate.activeSelf)
		{
			if(FBManager.IsAuthenticated())
			{
				GameObject fbDlg = GameObject.Find("FBDlg");
				if(fbDlg == null)
				{
					UpdateDialog(true);
				}
			}
		}
	}
	
	void UpdateDialog(bool status)
	{
		if(status)
		{
			// Activate Inside part
			goActivate.SetActive(true);
			goDeactivate.SetActive(false);
			// Load in top scores
			FBManager.LoadAppScores(goTopListPool);
		}
		else
		{
			// Dectivate Inside part
			goActivate.SetActive(false);
			goDeactivate.SetActive(true);
		}
	}
}
