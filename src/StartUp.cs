using UnityEngine;

/// <summary>
/// Routes any scene through the Loader scene first, then returns to the scene that started it.
/// </summary>
public class StartUp : MonoBehaviour 
{
	void Awake()
	{
		// Check first if in bootstrap and load to main scene last scene name
		if(!GameManager.Instance.loaderLoaded)
		{
			// Are we in loader?
			if(Application.loadedLevelName != "Loader")
			{
				// Remembers the scene so the Loader can come back to it.
				GameManager.Instance.skeneName = Application.loadedLevelName;
				Application.LoadLevel("Loader");
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Are we in loader and not loaded, then load start scene!
		if(Application.loadedLevelName == "Loader")
		{
			GameManager.Instance.loaderLoaded = true;
			// Check that scene have been changed and is not bootstrap
			if(GameManager.Instance.skeneName == string.Empty)
			{
				GameManager.Instance.skeneName = "Home";
			}
			Application.LoadLevel(GameManager.Instance.skeneName);
		}
	}
}
