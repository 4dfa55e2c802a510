/*
 * Drives the level-complete dialog. SetUp fills the score and header text and stores how many
 * stars to show. Enabling the object starts a timed chain: after awakeTime the sound and show-up
 * particles play, then each star appears starsAwakeTime after the one before, stopping at
 * starsCount. OnDisable cancels whatever step of the chain is still pending. Finished and
 * SetUpTarget forward to the child GoalsResultDlg, and Finished also writes the player's total
 * score.
 */
using UnityEngine;

public class LevelCompleteDlg : MonoBehaviour
{
	public AudioClip acStarsAudio;
	
	public GameObject[] goShowUpParticles;
	public float awakeTime = 0.2f;
	public float starsAwakeTime = 0.8f;
	public AudioClip acLevelComplete;
	
	public int starsCount = 0;
	public GameObject goStar1;
	public GameObject goStar2;
	public GameObject goStar3;
	
	private TextMesh tmHeader;
	private TextMesh tmHeaderShadow;
	private TextMesh tmScoreTxt;
	private GoalsResultDlg goalResults;
	public GameObject goTotalScore;
	

	// Use this for initialization
	void Awake () 
	{
		SetupVariables();
	}
	
	void SetupVariables()
	{
		goalResults = transform.FindChild("Dlg/GoalsResultDlg").GetComponent<GoalsResultDlg>();
		
		tmHeader = transform.FindChild("Dlg/HeaderTxt").GetComponent<TextMesh>();
		tmHeaderShadow = transform.FindChild("Dlg/HeaderTxt/TxtShadow").GetComponent<TextMesh>();
		tmScoreTxt = transform.FindChild("Dlg/ScoreTxt").GetComponent<TextMesh>();
	}
	
	void OnEnable () 
	{
		Invoke("PlayParticles", awakeTime);
		
		// Stars are hidden on every enable, so a reopened dialog starts again from zero stars.
		goStar1.SetActive(false);
		goStar2.SetActive(false);
		goStar3.SetActive(false);
	}
	
	void OnDisable()
	{
		CancelInvoke();
	}
	
	void PlayParticles()
	{
		AudioManager.Instance.PlayClip(acLevelComplete);
		
		for(int i = 0; i < goShowUpParticles.Length; i++)
		{
			goShowUpParticles[i].SetActive(true);
		}
		
		// starsCount is read here, awakeTime after enabling, so SetUp must have run by then. With
		// 0 no star shows; with 2 the chain stops after ActivateStar2.
		if(starsCount >= 1)
		{
			Invoke("ActivateStar1", starsAwakeTime);
		}
	}
	
	void ActivateStar1()
	{
		AudioManager.Instance.PlayClip(acStarsAudio);
		goStar1.SetActive(true);
		if(starsCount >= 2)
		{
			Invoke("ActivateStar2", starsAwakeTime);
		}
	}
	
	void ActivateStar2()
	{
		AudioManager.Instance.PlayClip(acStarsAudio);
		goStar2.SetActive(true);
		if(starsCount >= 3)
		{
			Invoke("ActivateStar3", starsAwakeTime);
		}
	}
	
	void ActivateStar3()
	{
		AudioManager.Instance.PlayClip(acStarsAudio);
		goStar3.SetActive(true);
	}
	
	public void SetUp(int level, int score, int stars)
	{
		// SetUp can be called before Awake has run, so it resolves the child references itself
		// while they are still null.
		if(tmScoreTxt == null)
		{
			SetupVariables();
		}
		starsCount = stars;
		tmScoreTxt.text = score.ToString();
		tmHeader.text = "LEVEL " + level.ToString() + " COMPLETE";
		tmHeaderShadow.text = "LEVEL " + level.ToString() + " COMPLETE";
		
		goalResults.SetUp();
	}
	
	public void Finished()
	{
		goalResults.Finished();
		
		int totalScore = GameManager.Instance.gamePrefs.Player.GetTotalScore();
		goTotalScore.GetComponent<TextMesh>().text = "Your total game score: " + totalScore.ToString();
	}
	
	public void SetUpTarget(int index, int key, int collected, int target)
	{
		goalResults.SetUpTarget(index, key, collected, target);
	}
}
