/*
 * Sets up one level button on the map from its object name and the saved player data. OnEnable
 * parses the level from the name after its first eight characters. Level 0 is the tutorial: it is
 * always clickable and shows the active look once tutorialPlayed is set. A higher level is active
 * and clickable only if GetLevelData returns true for it, and then its stars are set.
 */
using UnityEngine;

public class MapItem : MonoBehaviour 
{
	public GameObject goActive;
	public GameObject goDeactive;
	
	public Color deactiveColor;
	public Color activeColor;
	
	public GameObject goTxt;
	private TextMesh tmTxt;
	
	public GameObject goStar1;
	public GameObject goStar2;
	public GameObject goStar3;
	
	public Material mStarActive;
	public Material mStarDeactive;
	
	private int level = 0;
	
	void Awake()
	{
		tmTxt = goTxt.GetComponent<TextMesh>();
	}
	
	void OnEnable () 
	{
		// The name needs at least eight characters or Substring throws. A suffix that does not
		// parse leaves level at 0, so that item is treated as the tutorial.
		string strLvl = name.Substring(8);
		level = 0;
		int.TryParse(strLvl, out level);
		if(level == 0) // Tutorial
		{
			// Treatment if tutorial is played gray else normal
			if(GameManager.Instance.gamePrefs.Player.tutorialPlayed)
			{
				goActive.SetActive(true);
				goDeactive.SetActive(false);
			}
			else
			{
				goActive.SetActive(false);
				goDeactive.SetActive(true);
			}
			tmTxt.color = activeColor;
			GetComponent<BoxCollider>().enabled = true;
		}
		else if(level > 0)
		{
			int bestScore;
			int starsCount;
			
			// Check if level is played get data
			if(GameManager.Instance.gamePrefs.Player.GetLevelData(level, out bestScore, out starsCount))
			{
				goActive.SetActive(true);
				goDeactive.SetActive(false);
				tmTxt.color = activeColor;
				GetComponent<BoxCollider>().enabled = true;
				SetStars(starsCount);
			}
			else
			{
				goActive.SetActive(false);
				goDeactive.SetActive(true);
				tmTxt.color = deactiveColor;
				GetComponent<BoxCollider>().enabled = false;
			}
		}	
	}
	
	/// <summary>
	/// Uses the level parsed in OnEnable, so OnEnable must have run first. The text colour and
	/// collider are enabled whether or not saved data exists.
	/// </summary>
	public void SetItemActive(bool isPlayed)
	{
		int bestScore;
		int starsCount;
			
		if(GameManager.Instance.gamePrefs.Player.GetLevelData(level, out bestScore, out starsCount))
		{
			SetStars(starsCount);
			goActive.SetActive(true);
			goDeactive.SetActive(false);
		}
		else
		{
			goActive.SetActive(false);
			goDeactive.SetActive(true);
		}
		tmTxt.color = activeColor;
		GetComponent<BoxCollider>().enabled = true;
	}
	
	/// <summary>
	/// Stars are cumulative: a count of 2 gives the first two stars the active material and the
	/// third the inactive one.
	/// </summary>
	void SetStars(int count)
	{
		if(count > 0)
		{
			goStar1.renderer.material = mStarActive;
		}
		else
		{
			goStar1.renderer.material = mStarDeactive;
		}
		
		if(count > 1)
		{
			goStar2.renderer.material = mStarActive;
		}
		else
		{
			goStar2.renderer.material = mStarDeactive;
		}
		
		if(count > 2)
		{
			goStar3.renderer.material = mStarActive;
		}
		else
		{
			goStar3.renderer.material = mStarDeactive;
		}
	}
}
