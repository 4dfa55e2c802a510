/*
 * Shows the level-fail dialog. Enabling it writes the header from the public level field, which
 * must be set before enabling. After awakeTime it plays the fail sound and show-up particles, and
 * disabling cancels that pending call. SetUp, Finished and SetUpTarget forward to the child
 * GoalsResultDlg.
 */
using UnityEngine;

public class LevelFailDlg : MonoBehaviour 
{
	public AudioClip acFail;
	public GameObject[] goShowUpParticles;
	public float awakeTime = 0.2f;
	public GameObject[] goTargets;
	private TextMesh tmHeader;
	private TextMesh tmHeaderShadow;
	public int level = 0;
	
	private GoalsResultDlg goalResults;

	// Use this for initialization
	void Awake () 
	{
		SetupVariables();
	}
	
	void OnEnable()
	{
		if(tmHeader == null)
		{
			SetupVariables();
		}
		
		// The delayed call is cancelled in OnDisable, so closing the dialog within awakeTime skips
		// the sound and particles.
		Invoke("PlayParticles", awakeTime);
		
		tmHeader.text = "LEVEL " + level.ToString() + " FAIL";
		tmHeaderShadow.text = "LEVEL " + level.ToString() + " FAIL";
	}
	
	void SetupVariables()
	{
		tmHeader = transform.FindChild("Dlg/HeaderTxt").GetComponent<TextMesh>();
		tmHeaderShadow = transform.FindChild("Dlg/HeaderTxt/TxtShadow").GetComponent<TextMesh>();
		goalResults = transform.FindChild("Dlg/GoalsResultDlg").GetComponent<GoalsResultDlg>();
	}
	
	void OnDisable()
	{
		CancelInvoke();
	}
	
	void PlayParticles()
	{
		AudioManager.Instance.PlayClip(acFail);
		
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
