/*
 * Shows one tutorial step at a time. SetStep hides the current step, shows the Next and Exit
 * buttons, then activates the child named after the step number. Step 0 also hides the MenuButton
 * object and the ad banner, and step 6 hides both buttons. A step outside 0 to 6 leaves no step
 * shown. OnDisable hides the children Step0 through Step3.
 */
using UnityEngine;

using MelbeVik;

public class Tutorial : MonoBehaviour 
{
	private GameObject goCurrentStep;
	public GameObject goNextBtn;
	public GameObject goExitBtn;

	// Use this for initialization
	void Awake () 
	{
	}
	
	void OnDisable()
	{
		transform.FindChild("Step0").gameObject.SetActive(false);
		transform.FindChild("Step1").gameObject.SetActive(false);
		transform.FindChild("Step2").gameObject.SetActive(false);
		transform.FindChild("Step3").gameObject.SetActive(false);
	}
	
	public void SetStep(int step)
	{
		if(goCurrentStep != null)
		{
			goCurrentStep.SetActive(false);
		}
		// Clearing the reference means an unknown step number leaves no step recorded to hide on
		// the next call.
		goCurrentStep = null;
		
		goNextBtn.SetActive(true);
		goExitBtn.SetActive(true);
		
		switch(step)
		{
			case 0:
				// Find returns only active objects, so MenuButton is not found once it is hidden,
				// as it is when going back to step 0.
				GameObject menuButton = GameObject.Find("MenuButton");
				if(menuButton != null)
					menuButton.SetActive(false);
				MelbeVik.AdManager.HideBanner();
				goCurrentStep = transform.FindChild("Step0").gameObject;
				break;
			case 1:
				goCurrentStep = transform.FindChild("Step1").gameObject;
				break;
			case 2:
				goCurrentStep = transform.FindChild("Step2").gameObject;
				break;
			case 3:
				goCurrentStep = transform.FindChild("Step3").gameObject;
				break;
			case 4:
				goCurrentStep = transform.FindChild("Step4").gameObject;
				break;
			case 5:
				goCurrentStep = transform.FindChild("Step5").gameObject;
				break;
			case 6:
				goExitBtn.SetActive(false);
				goCurrentStep = transform.FindChild("Step6").gameObject;
				goNextBtn.SetActive(false);
				break;
		}
		
		if(goCurrentStep != null)
		{
			goCurrentStep.SetActive(true);
		}
	}
}
