// Stand-in for the native share plug-in: prints what would be shared.
using UnityEngine;

public static class SPShareUtility
{
	public static void ShareMedia(string caption, string message, Texture2D texture)
	{
		Debug.Log("Share: " + caption + "\n" + message + "\nImage: " + texture.width + "x" + texture.height);
	}
}
