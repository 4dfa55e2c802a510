// Stand-in for the Facebook plug-in (sign-in and app scores): signs in a local player and keeps
// the scores submitted in this run. Events are raised at once, by name.
using System.Collections.Generic;

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);

public class SPFacebook
{
	const string LocalUserId = "local-player";
	const string LocalUserName = "Local Player";

	public static readonly SPFacebook instance = new SPFacebook();

	public bool IsLoggedIn { get; private set; }
	public FacebookUserInfo userInfo;
	public List<FacebookUserInfo> friendsList = new List<FacebookUserInfo>();
	public Dictionary<string, FBScore> appScores = new Dictionary<string, FBScore>();

	Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

	public void addEventListener(string eventName, EventHandlerFunction handler)
	{
		addEventListener(eventName, e => handler());
	}

	public void addEventListener(string eventName, DataEventHandlerFunction handler)
	{
		if(!listeners.ContainsKey(eventName))
			listeners[eventName] = new List<DataEventHandlerFunction>();
		listeners[eventName].Add(handler);
	}

	void Dispatch(string eventName, object data)
	{
		if(listeners.ContainsKey(eventName))
			foreach(DataEventHandlerFunction handler in listeners[eventName].ToArray())
				handler(new CEvent(data));
	}

	public void Init()
	{
		Dispatch("facebook_inited", null);
	}

	/// <summary>
	/// The scopes argument is ignored and sign-in always succeeds, whereas the plug-in opens
	/// Facebook's login, which can fail.
	/// </summary>
	public void Login(string scopes)
	{
		IsLoggedIn = true;
		FB.UserId = LocalUserId;
		userInfo = new FacebookUserInfo(LocalUserId, LocalUserName);
		Dispatch("authentication_succeeded", null);
	}

	public void Logout()
	{
		IsLoggedIn = false;
		FB.UserId = "";
		userInfo = null;
	}

	/// <summary>
	/// The player's score is replaced by the one submitted.
	/// </summary>
	public void SubmitScore(int score)
	{
		if(!IsLoggedIn)
		{
			Dispatch("submit_score_request_complete", new FB_APIResult(false, "not logged in"));
			return;
		}
		appScores[userInfo.id] = new FBScore(userInfo.id, userInfo.name, score);
		Dispatch("submit_score_request_complete", new FB_APIResult(true, "score submitted"));
	}

	public void LoadAppScores()
	{
		// Nothing is requested and success is always reported, whereas the plug-in asks Facebook
		// for the scores.
		Dispatch("app_scores_request_complete", new FB_APIResult(true, "scores loaded"));
	}

	public int GetScoreByUserId(string userId)
	{
		if(appScores.ContainsKey(userId))
			return appScores[userId].value;
		return 0;
	}
}
