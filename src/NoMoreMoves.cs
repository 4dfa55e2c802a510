/*
 * Shows the no-more-moves dialog. Enabling it sets the price text to 5 and, after awakeTime, plays
 * its sound and show-up particles; disabling cancels the pending call. SetUp, Finished and
 * SetUpTarget forward to the child GoalsResultDlg. SetUp resolves the child references itself if
 * Awake has not run yet.
 */
using UnityEngine;

public class NoMoreMoves : MonoBehaviour 
{
	public GameObject[] goShowUpParticles;
	public float awakeTime = 0.2f;
	public AudioClip acNoMoreMoves;
	
	public GameObject goMoreCost;
	private TextMesh tmPrice;
	
	private GoalsResultDlg goalResults;

	// Use this for initialization
	void Awake () 
	{
		SetupVariables();
	}
	
	void SetupVariables()
	{
		goalResults = transform.FindChild("Dlg/GoalsResultDlg").GetComponent<GoalsResultDlg>();
		tmPrice = goMoreCost.GetComponent<TextMesh>();
	}
	
	void OnEnable () 
	{
		Invoke("PlayParticles", awakeTime);
		
		if(tmPrice == null)
		{
			SetupVariables();
		}
		tmPrice.text = 5.ToString();
	}
	
	void OnDisable()
	{
		CancelInvoke();
	}
	
	void PlayParticles()
	{
		AudioManager.Instance.PlayClip(acNoMoreMoves);
		for(int i = 0; i < goShowUpParticles.Length; i++)
		{
			goShowUpParticles[i].SetActive(true);
		}
	}
	
	public void SetUp(int level, int score, int stars)
	{
		if(goalResults == null)
		{
			SetupVariables();
		}
		goalResults.SetUp();
	}
	
	public void Finished()
	{
		goalResults.Finished();
	}
	
	public void SetUpTarget(int index, int key, int collected, int target)
	{
		goalResults.SetUpTarget(index, key, collected, target);
	}
}
