/*
 * Bridges the game to the SPFacebook plugin. It subscribes handlers to the plugin's named events
 * and then initialises the plugin, keeping login state in static fields that the static entry
 * points read. Callers use Connect, LogOut, SubmitScore and LoadAppScores. Results arrive later
 * through the handlers, which update the shared FBDlg, the status bar text and a pooled high-score
 * list. The object persists across scene loads so its handlers stay registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBManager : MonoBehaviour 
{
	static bool IsUserInfoLoaded = false;
	static bool IsFriendsInfoLoaded = false;
	static bool isAuthenticated = false;

	/// <summary>
	/// The dialog last passed to Connect or LogOut; the auth handlers update it when it is set.
	/// </summary>
	static FBDlg fbDlg;

	void Awake()
	{
		// Persisting across scenes keeps the event handlers alive for the whole session.
		DontDestroyOnLoad(gameObject);

		// Listeners are added before Init, so a facebook_inited event raised during Init still
		// reaches OnInit.
		InitFB();
		SPFacebook.instance.Init();
	}

	void InitFB()
	{
		SPFacebook.instance.addEventListener("facebook_inited", OnInit);
		SPFacebook.instance.addEventListener("authentication_succeeded", OnAuth);
		SPFacebook.instance.addEventListener("authentication_failed", OnAuthFailed);


		SPFacebook.instance.addEventListener("authentication_failed", OnAuthFailed);
		SPFacebook.instance.addEventListener("user_data_loaded", OnUserDataLoaded);
		SPFacebook.instance.addEventListener("user_data_failed_to_load", OnUserDataLoadFailed);

		SPFacebook.instance.addEventListener("friends_data_loaded", OnFriendsDataLoaded);
		SPFacebook.instance.addEventListener("friends_failed_to_load", OnFriendDataLoadFailed);

		SPFacebook.instance.addEventListener("app_scores_request_complete", OnAppScoreRequestComplete);
		SPFacebook.instance.addEventListener("submit_score_request_complete", OnSubmitScoreRequestComplete);
	}

	void Start()
	{
	}
	
	void Update()
	{
	
	}

	public static bool IsAuthenticated()
	{
		return isAuthenticated;
	}

	public  static void Connect(GameObject dlg)
	{
		// The dialog must carry an FBDlg component; it is stored so OnAuth and OnAuthFailed can
		// update it later.
		fbDlg = dlg.GetComponent<FBDlg>();

		dlg.SetActive(true);

		fbDlg.SetState(FBDlg.state.Connecting);

		// A login is only started when not already authenticated; else the dialog shows success.
		if(!isAuthenticated) 
		{
			// Asks for the email and publish_actions permissions; the outcome arrives through
			// OnAuth or OnAuthFailed.
			SPFacebook.instance.Login("email,publish_actions");
			SA_StatusBar.text = "Log in...";
		}
		else
		{
			fbDlg.SetState(FBDlg.state.SuccesConnect);
		}
	}

	public static void LogOut(GameObject dlg)
	{
		fbDlg = dlg.GetComponent<FBDlg>();

		dlg.SetActive(true);

		fbDlg.SetState(FBDlg.state.Disconnected);

		// Local flags are cleared immediately rather than waiting for a plugin event.
		IsUserInfoLoaded = false;
		isAuthenticated = false;

		SPFacebook.instance.Logout();
	}


	public static void SubmitScore(int totalScore)
	{
		// Scores are dropped silently when not authenticated.
		if(isAuthenticated)
		{
			SPFacebook.instance.SubmitScore(totalScore);
		}
	}

	public static void LoadAppScores(GameObject topListPool)
	{
		if(isAuthenticated)
		{
			// The pool is kept in static fields because OnAppScoreRequestComplete fills it when
			// the scores arrive, so this call must come before that event.
			goTopListPool = topListPool;
			opTopListPool = goTopListPool.GetComponent<ObjectPooler>();

			// Hides rows from an earlier load before the new results come in.
			opTopListPool.DisableAll();

			SPFacebook.instance.LoadAppScores();
		}
	}

	/*
	 * Handlers
	 */ 

	void OnUserDataLoadFailed()
	{
		Debug.Log("FBManager OnUserDataLoadFailed()");
		SA_StatusBar.text =  "Opps, user data load failed, something was wrong";

		Debug.Log("Opps, user data load failed, something was wrong");
	}

	void OnUserDataLoaded() 
	{
		Debug.Log("FBManager OnUserDataLoaded()");
		SA_StatusBar.text =  "User data loaded";


		IsUserInfoLoaded = true;

		// Requests the logged-in user's square profile image once the basic data has loaded.
		SPFacebook.instance.userInfo.LoadProfileImage(FacebookProfileImageSize.square);
	}

	void OnFriendDataLoadFailed() 
	{
		Debug.Log("FBManager OnFriendDataLoadFailed()");
		SA_StatusBar.text =  "Opps, friends data load failed, something was wrong";

		Debug.Log("Opps, friends data load failed, something was wrong");
	}

	void OnFriendsDataLoaded() 
	{
		Debug.Log("FBManager OnFriendsDataLoaded()");
		SA_StatusBar.text =  "Friends data loaded";
		

		foreach(FacebookUserInfo friend in SPFacebook.instance.friendsList) 
		{
			friend.LoadProfileImage(FacebookProfileImageSize.square);
		}

		IsFriendsInfoLoaded = true;
	}

	void OnInit() 
	{
		Debug.Log("FBManager OnInit()");

		// A session already open at init is handled as a fresh authentication.
		if(SPFacebook.instance.IsLoggedIn)
		{
			OnAuth();
		}
		else 
		{
			SA_StatusBar.text = "user Login -> fale";
		}

	}

	void OnAuth() 
	{
		if(fbDlg != null)
		{
			fbDlg.SetState(FBDlg.state.SuccesConnect);
		}

		Debug.Log("FBManager OnAuth()");

		isAuthenticated = true;
	}

	void OnAuthFailed() 
	{
		if(fbDlg != null)
		{
			fbDlg.SetState(FBDlg.state.LoginFailed);
		}

		Debug.Log("FBManager OnAuthFailed()");

		isAuthenticated = false;
	}

	/*
	 * Post handlers
	 */ 

	void OnPost() 
	{
		Debug.Log("FBManager OnPost()");

		SA_StatusBar.text =  "Posting complete";
	}

	void OnPostFailed() 
	{
		Debug.Log("FBManager OnPostFailed()");

		SA_StatusBar.text =  "Opps, post failed, something was wrong";

		Debug.Log("Opps, post failed, something was wrong");

	}

	/*
	 * Score&High scores manager
	 */



	static GameObject goTopListPool;
	static ObjectPooler opTopListPool;

	/// <summary>
	/// Fills one pooled row per score, in the plugin's appScores order. Rows stack 0.4 units apart
	/// downward from y = 0.7, so ranks 1, 2 and 3 sit at 0.7, 0.3 and -0.1. Each row needs a
	/// HighScoreItem component.
	/// </summary>
	private void OnAppScoreRequestComplete(CEvent e) 
	{
		FB_APIResult result = e.data as FB_APIResult;
		if(result.IsSucceeded) 
		{
			string topListLog = "Top List:\n";
			int iCounter = 0;

			Vector3 v;
			GameObject go;
			foreach(KeyValuePair<string,FBScore> pair in SPFacebook.instance.appScores) 
			{

				go = opTopListPool.GetPooledObject();
				go.SetActive(true);
				
				v.y = (0.7f) - iCounter * (0.4f);
				v.x = 0;
				v.z = 0;
				go.transform.localPosition = v;

				HighScoreItem item = go.GetComponent<HighScoreItem>();
				
				item.SetName(pair.Value.UserName);
				item.SetScore(pair.Value.value.ToString());
				item.SetRank(iCounter + 1);

				topListLog += "Name: " + pair.Value.UserName 
					+  ", id: " + pair.Value.UserId
						+  ", score: " + pair.Value.value.ToString() + "\n" ;

				iCounter++;
			}

			Debug.Log(topListLog);	
			
			
			string s = "Loaded " + SPFacebook.instance.appScores.Count + " scores results\n";
			// Looks up the logged-in user's own entry by FB.UserId for the status text.
			s += "Current Player Score = " +  SPFacebook.instance.GetScoreByUserId(FB.UserId);
			
			Debug.Log("FBManager OnAppScoreRequestComplete()\n" + s);
			SA_StatusBar.text =  s;
		} 
		else 
		{
			SA_StatusBar.text =  result.responce;
		}
	}
	
	private void OnSubmitScoreRequestComplete(CEvent e) 
	{
		FB_APIResult result = e.data as FB_APIResult;
		if(result.IsSucceeded) 
		{
			string s = "Score successfully submited\n";
			s += "Current Player Score = " +  SPFacebook.instance.GetScoreByUserId(FB.UserId);
			
			SA_StatusBar.text =  s;
		} else {
			SA_StatusBar.text =  result.responce;
		}

		Debug.Log(SA_StatusBar.text);
	}
}
