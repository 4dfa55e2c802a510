/*
 * Shows the player's lives count, a lives status text and the diamond count, and polls them once a
 * second while active. UpdateDialog reads everything from the player data, hides the plus button
 * once lives reach PlayerData.MaxLives, and remembers the counts it showed. Update refreshes the
 * status text each second. It redraws everything when lives or diamonds differ from the remembered
 * values, and turns on the add particle when lives went up.
 */
using UnityEngine;

public class LivesDlg : MonoBehaviour
{
	private TextMesh tmLivesStatus;
	private TextMesh tmLivesCount;
	private TextMesh tmDiamondCount;
	
	private GameObject goLivesPlusBtn;
	
	private int liveCount = 0;
	private int prevLiveCount = 0;
	
	private double livesTimer;
	private float liveSeconds;
	
	private GameObject goLiveAdd;
	
	private int prevDiamonds;
	
	void Awake()
	{
		GetVariables();
	}
	
	void OnEnable()
	{
		liveSeconds = 0.0f;
		UpdateDialog();
	}
	
	void UpdateDialog()
	{
		if(tmLivesStatus == null)
		{
			GetVariables();
		}
		
		tmLivesStatus.text = GameManager.Instance.gamePrefs.Player.GetLivesStatus(out liveCount);
		
		tmLivesCount.text = liveCount.ToString();
		
		// This remembered count is what Update compares against to spot a change in lives.
		prevLiveCount = liveCount;
		
		if(liveCount >= PlayerData.MaxLives)
		{
			goLivesPlusBtn.SetActive(false);
		}
		else
		{
			goLivesPlusBtn.SetActive(true);
		}
		
		prevDiamonds = GameManager.Instance.gamePrefs.Player.Diamonds;
		tmDiamondCount.text = prevDiamonds.ToString(); // Set the diamond amount
		
	}
	
	void Update()
	{
		liveSeconds += Time.deltaTime;
		if(liveSeconds >= 1.0f)
		{
			tmLivesStatus.text = GameManager.Instance.gamePrefs.Player.GetLivesStatus(out liveCount);
			if(prevLiveCount != liveCount)
			{
				if(prevLiveCount < liveCount)
				{
					goLiveAdd.SetActive(true);
				}
				UpdateDialog();
			}
			// Subtracting one second instead of zeroing carries leftover time forward: at 1.3 the
			// timer resumes at 0.3.
			liveSeconds -= 1.0f;
			
			if(prevDiamonds != GameManager.Instance.gamePrefs.Player.Diamonds)
			{
				UpdateDialog();
			}
		}
	}
	
	void GetVariables()
	{
		tmLivesStatus = transform.FindChild("Dlg/Lives/Status").GetComponent<TextMesh>();
		tmLivesCount = transform.FindChild("Dlg/Lives/Count").GetComponent<TextMesh>();
		
		tmDiamondCount = transform.FindChild("Dlg/Diamond/Count").GetComponent<TextMesh>();
		
		goLivesPlusBtn = transform.FindChild("Dlg/LivePlusBtn").gameObject;
		
		goLiveAdd = transform.FindChild("Dlg/Lives/LiveAddParticle").gameObject;
	}
	
}
