/*
 * Steps through goSteps, showing only the current one. Enabling restarts at step 0, and NextStep
 * advances up to step 3, where the Next button is hidden. goSteps needs at least four entries for
 * the last step to show.
 */
using UnityEngine;

public class TutorialNew : MonoBehaviour 
{
	public GameObject[] goSteps;
	private int step;
	
	public GameObject goNextBtn;
	
	void OnEnable()
	{
		step = 0;
		goNextBtn.SetActive(true);
		ActivateStep();
	}
	
	void ActivateStep()
	{
		for(int i = 0; i < goSteps.Length; i++)
		{
			goSteps[i].SetActive(false);
		}
		goSteps[step].SetActive(true);
	}
	
	public void NextStep()
	{
		step++;
		if(step > 3)
		{
			step = 3;
		}
		
		if(step == 3)
		{
			goNextBtn.SetActive(false);
		}
		else
		{
			goNextBtn.SetActive(true);
		}
		ActivateStep();
	}
}
