/*
 * Leaderboard row that writes a name, score and rank into three child TextMesh objects found in
 * Awake.
 */
using UnityEngine;

public class HighScoreItem : MonoBehaviour {
	
	private TextMesh tmName, tmScore, tmRank;
	
	public float curWidth;
	public bool updateTxt;
	
	public float nameWidth = 2f;
	
	void Awake() {
		
		tmName = transform.FindChild("Name").GetComponent<TextMesh>();
		tmScore = transform.FindChild("Score").GetComponent<TextMesh>();
		tmRank = transform.FindChild("Rank").GetComponent<TextMesh>();
	}
	
	void Update() {
		
		if (updateTxt) {
			updateTxt = false;
			SetName(tmName.text);
			
			curWidth = tmName.renderer.bounds.size.x;
		}
	}
	
	public void CutName(string name) {
		
		string s = name;
		tmName.text = string.Empty;
		
		for (int q = 0; q < name.Length; q++) {
			
			tmName.text += s[q];
			
			if (tmName.renderer.bounds.size.x > nameWidth) {
				break;
			}
		}
	}
	
	/// <summary>
	/// Adds one character at a time and stops after the first one that pushes the rendered width
	/// past nameWidth. That character is kept, so the text can end slightly wider than the limit.
	/// </summary>
	public void SetName(string name) {
		
		tmName.text = string.Empty;
		
		for (int q = 0; q < name.Length; q++) {
			
			tmName.text += name[q];
			
			if (tmName.renderer.bounds.size.x > nameWidth) {
				break;
			}
		}
	}
	
	public void SetScore(string score) {
		tmScore.text = score;
	}
	
	public void SetRank(int rank) {
		tmRank.text = rank.ToString();
	}
}
