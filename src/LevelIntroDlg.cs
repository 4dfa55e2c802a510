/*
 * Fills the level intro dialog for the level field each time it is enabled, so level must be set
 * first. It shows the stored best score and stars, then loads the level's targets through
 * LevelLoader into a reused dictionary. For each target key that JewelObjects returns an object
 * for, it fills the next slot with the count and reparents that object under the slot's Image. The
 * filled slots are then spread horizontally, and unfilled slots stay hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelIntroDlg : MonoBehaviour 
{
	
	public int level = 1;
	public GameObject[] goTargets;
	
	private JewelObjects jewels;
	private LevelLoader levelLoader;
	
	private Dictionary<int, int> targetList;
	
	private TextMesh tmHeader;
	private TextMesh tmHeaderShadow;
	
	public GameObject goStar1;
	public GameObject goStar2;
	public GameObject goStar3;
	private TextMesh tmScore;
	
	void Awake()
	{
		tmScore = transform.FindChild("Dlg/Score/ScoreTxt").GetComponent<TextMesh>();
		
		// GameObject.Find returns only active objects, so Jewels and LevelLoader must be active
		// when this Awake runs.
		jewels = GameObject.Find("Jewels").GetComponent<JewelObjects>();
		levelLoader = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
		targetList = new Dictionary<int, int>();
		
		tmHeader = transform.FindChild("Dlg/Header").GetComponent<TextMesh>();
		tmHeaderShadow = transform.FindChild("Dlg/Header/TxtShadow").GetComponent<TextMesh>();
	}
	
	void OnDestroy()
	{
		Debug.Log("LevelIntroDlg OnDestroy");
		if(targetList != null)
		{
			targetList.Clear();
		}
	}
	
	void OnEnable()
	{
		// Hide targets
		for(int i = 0; i < goTargets.Length; i++)
		{
			goTargets[i].SetActive(false);
		}
		
		SetStarsAndScore();
		
		// Setup targets
		if(levelLoader.LoadLevelTargets(level, ref targetList))
		{
			int index = 0;
			foreach(KeyValuePair<int, int> target in targetList)
			{
				// The returned object is moved into the slot. A null return skips the key without
				// using up a slot.
				GameObject goJew = jewels.GetJewelTarget(target.Key);
				// Targets beyond the number of slots are dropped, and index counts only the slots
				// that were filled.
				if(goJew != null && index < goTargets.Length)
				{
					goTargets[index].SetActive(true);
					Transform trImg = goTargets[index].transform.FindChild("Image");
					Transform trCount = goTargets[index].transform.FindChild("Count");
					if(trCount != null)
					{
						trCount.GetComponent<TextMesh>().text = target.Value.ToString();
					}
					// Check old
					Transform oldJew = trImg.FindChild("jew");
					// Removing the jewel left from an earlier opening keeps one jewel per slot.
					// The old jewel is found by the name "jew", which each new one is given below.
					if(oldJew != null)
					{
						Destroy(oldJew.gameObject);
					}
					goJew.transform.parent = trImg;
					goJew.name = "jew";
					goJew.transform.localPosition = Vector3.zero;
					index++;
				}
			}
			
			// Adjust target positions
			AdjustTargetsPosition(index);
			
			tmHeader.text = "Level " + level.ToString();
			tmHeaderShadow.text = "Level " +level.ToString();
		}
		else
		{
			Debug.Log("LevelIntrodlg: No leveldata");
		}
	}
	
	/// <summary>
	/// Places the filled slots one unit apart around the centre: 2 slots go to -0.5 and 0.5, and 3
	/// go to -1, 0 and 1. Any other count, including 0, uses the four positions -1.5, -0.5, 0.5 and
	/// 1.5.
	/// </summary>
	void AdjustTargetsPosition(int count)
	{
		switch(count)
		{
			case 1:
				SetTargetXPos(0, 0.0f);
				break;
			case 2: 
				SetTargetXPos(0, -0.5f);
				SetTargetXPos(1, 0.5f);
				break;
			case 3: 
				SetTargetXPos(0, -1.0f);
				SetTargetXPos(1, 0.0f);
				SetTargetXPos(2, 1.0f);
				break;
			default:
				SetTargetXPos(0, -1.5f);
				SetTargetXPos(1, -0.5f);
				SetTargetXPos(2, 0.5f);
				SetTargetXPos(3, 1.5f);
				break;
		}
	}
	
	void SetTargetXPos(int index, float x)
	{
		// This skips slot indexes that do not exist when there are fewer than four slots.
		if(index < goTargets.Length)
		{
			Vector3 pos = goTargets[index].transform.localPosition;
			pos.x = x;
			goTargets[index].transform.localPosition = pos;
		}
	}
	
	void SetStarsAndScore()
	{
		int starsCount;
		int bestScore;
		
		GameManager.Instance.gamePrefs.Player.GetLevelData(level, out bestScore, out starsCount);
		// A best score of 0 counts as no score and shows empty text.
		if(bestScore > 0)
		{
			tmScore.text = bestScore.ToString();
		}
		else
		{
			tmScore.text = string.Empty;
		}
		
		// Stars light cumulatively, so 2 stars shows star 1 and star 2 and hides star 3.
		if(starsCount > 0)
		{
			goStar1.SetActive(true);
		}
		else
		{
			goStar1.SetActive(false);
		}
		if(starsCount > 1)
		{
			goStar2.SetActive(true);
		}
		else
		{
			goStar2.SetActive(false);
		}
		if(starsCount > 2)
		{
			goStar3.SetActive(true);
		}
		else
		{
			goStar3.SetActive(false);
		}
	}
	
}
