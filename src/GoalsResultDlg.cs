/*
 * Goal summary panel: SetUp hides every target slot, SetUpTarget fills one slot per goal with a
 * display copy of that goal's jewel and a collected/target count, and Finished spreads the filled
 * slots horizontally. The calls must come in that order, since SetUp resets the filled-slot count
 * that Finished reads.
 */
using UnityEngine;

public class GoalsResultDlg : MonoBehaviour {
	
	public GameObject[] goTargets;
	
	public Transform[] trImages;
	public Transform[] trCounts;
	
	public Color cTargetReached;
	
	public Color cTargetNotReached;
	
	private JewelObjects jewels;
	
	private int targetsCount;
	
	void Awake () {
		UpdateVariables();
	}
	
	private void UpdateVariables() {
		jewels = GameObject.Find("Jewels").GetComponent<JewelObjects>();
	}
	
	public void SetUp() {
		
		if (jewels == null) {
			UpdateVariables();
		}
		
		DisableTargets();
	}
	
	public void Finished() {
		AdjustTargetsPosition(targetsCount);
	}
	
	private void DisableTargets() {
		for (int q = 0; q < goTargets.Length; q++) {
			if (goTargets[q].activeSelf) {
				goTargets[q].SetActive(false);	
			}
		}
		targetsCount = 0;
	}
	
	public void SetUpTarget(int index, int key, int collected, int target) {
		
		if (jewels == null) {
			UpdateVariables();
		}
		
		// Indexes past the last slot are skipped without creating a jewel copy. The count turns
		// cTargetReached once collected reaches target, e.g. 12/10.
		GameObject go = index < goTargets.Length ? jewels.GetJewelTarget(key) : null;
		
		if (index < goTargets.Length && go != null) {
			
			targetsCount++;
			
			goTargets[index].SetActive(true);
			
			Transform trJew = trImages[index].FindChild("jew");
			if (trJew != null) {
				Object.Destroy(trJew.gameObject);
			}
			
			go.transform.parent = trImages[index];
			go.transform.localPosition = Vector3.zero;
			go.name = "jew";
			
			// Update target count
			TextMesh tmTarget = trCounts[index].GetComponent<TextMesh>();
			tmTarget.text = collected.ToString() + "/" + target.ToString();
			
			if (collected >= target) {
				tmTarget.color = cTargetReached;
			}
			else {
				tmTarget.color = cTargetNotReached;
			}
		}
	}
	
	private void AdjustTargetsPosition(int count) {
		// Slots sit one unit apart, centred on zero. A count of 0 or more than 4 falls to the
		// four-slot layout.
		switch (count) {
		case 1:
			SetTargetXPos(0, 0f);
			break;
		case 2:
			SetTargetXPos(0, -0.5f);
			SetTargetXPos(1, 0.5f);
			break;
		case 3:
			SetTargetXPos(0, -1f);
			SetTargetXPos(1, 0f);
			SetTargetXPos(2, 1f);
			break;
		default:
			SetTargetXPos(0, -1.5f);
			SetTargetXPos(1, -0.5f);
			SetTargetXPos(2, 0.5f);
			SetTargetXPos(3, 1.5f);
			break;
		}
	}
	
	private void SetTargetXPos(int index, float x) {
		if (index < goTargets.Length) {
			Vector3 pos = goTargets[index].transform.localPosition;
			pos.x = x;
			goTargets[index].transform.localPosition = pos;
		}
	}
}
