// Stand-in for the Facebook plug-in's small types: the SDK's user id, user info, a score, a
// request result, the event passed to handlers and the plug-in's status line.
public static class FB
{
	public static string UserId = "";
}

public enum FacebookProfileImageSize
{
	square,
}

public class FacebookUserInfo
{
	public readonly string id;
	public readonly string name;

	public FacebookUserInfo(string id, string name)
	{
		this.id = id;
		this.name = name;
	}

	/// <summary>
	/// There are no pictures here.
	/// </summary>
	public void LoadProfileImage(FacebookProfileImageSize size)
	{
	}
}

public class FBScore
{
	public readonly string UserId;
	public readonly string UserName;
	public readonly int value;

	public FBScore(string userId, string userName, int value)
	{
		UserId = userId;
		UserName = userName;
		this.value = value;
	}
}

public class FB_APIResult
{
	public readonly bool IsSucceeded;
	public readonly string responce;

	public FB_APIResult(bool isSucceeded, string responce)
	{
		IsSucceeded = isSucceeded;
		this.responce = responce;
	}
}

public class CEvent
{
	public readonly object data;

	public CEvent(object data)
	{
		this.data = data;
	}
}

public static class SA_StatusBar
{
	public static string text = "";
}
