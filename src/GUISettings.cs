/*
 * Keeps a static table of dialog records, each pairing a DialogId with a scene name, a z value and
 * a canClose flag. GetDialogInfo looks a record up by name with a linear scan in table order, so
 * the first match wins. When nothing matches it returns false and hands back the row at the
 * Loading index.
 */
using UnityEngine;

public class GUISettings
{
	/// <summary>
	/// At 16 this sits between the z of the Lives row (15) and the Menu row (17).
	/// </summary>
	public const float GUIButtonsZ = 16.0f;
	
	public enum DialogId
	{
		Loading,
		Info,
		BuyDiamonds,
		BuyLives,
		Rate,
		Credits,
		Settings,
		Tutorial,
		LevelComplete,
		LevelIntro,
		NoMoreMoves,
		LevelFail,
		Menu,
		Lives,
		Facebook,
		QuitLevel,
		BuyAdFree
	};
	
	public struct Dialog
	{
		public DialogId id;
		public string name;
		public float z;
		public bool canClose;
	}
	
	/// <summary>
	/// Rows are not in DialogId order; Facebook is at index 2, for example. Only Loading's index
	/// equals its enum value, so look rows up by name rather than by casting an id. The first row
	/// leaves id, z and canClose at their defaults: Loading, 0 and false.
	/// </summary>
	public static Dialog[] Dialogs = new Dialog[]{
		new Dialog{name = "LoadingDlg"},
		new Dialog{id = DialogId.Info, name = "InfoDlg", z = 1.0f, canClose = true},
		new Dialog{id = DialogId.Facebook, name = "FBDlg", z = 2.0f, canClose = true},
		new Dialog{id = DialogId.BuyDiamonds, name = "BuyDiamondsDlg", z = 3.0f, canClose = true},
		new Dialog{id = DialogId.BuyAdFree, name = "BuyAdFreeDlg", z = 3.0f, canClose = true},
		new Dialog{id = DialogId.BuyLives, name = "BuyLivesDlg", z = 4.0f, canClose = true},
		new Dialog{id = DialogId.Rate, name = "RateDlg", z = 5.0f, canClose = true},
		new Dialog{id = DialogId.Credits, name = "CreditsDlg", z = 6.0f, canClose = true},
		new Dialog{id = DialogId.Settings, name = "SettingsDlg", z = 7.0f, canClose = true},
		new Dialog{id = DialogId.Tutorial, name = "TutorialDlg", z = 8.0f, canClose = true},
		new Dialog{id = DialogId.LevelComplete, name = "LevelCompleteDlg", z = 9.0f, canClose = true},
		new Dialog{id = DialogId.LevelIntro, name = "LevelIntroDlg", z = 10.0f, canClose = true},
		new Dialog{id = DialogId.QuitLevel, name = "QuitLevelDlg", z = 11.0f, canClose = true},
		new Dialog{id = DialogId.NoMoreMoves, name = "NoMoreMovesDlg", z = 12.0f, canClose = true},
		new Dialog{id = DialogId.LevelFail, name = "LevelFailDlg", z = 13.0f, canClose = true},
		new Dialog{id = DialogId.Lives, name = "LivesDlg", z = 15.0f},
		new Dialog{id = DialogId.Menu, name = "MenuDlg", z = 17.0f}
	};
	
	public static bool GetDialogInfo(string name, out Dialog dlg)
	{
		for(int i = 0; i < Dialogs.Length; i++)
		{
			// String == compares ordinally and is case-sensitive, so the name must match exactly.
			if(Dialogs[i].name == name)
			{
				dlg = Dialogs[i];
				return true;			
			}
		}
		
		// The fallback is row 0 because Loading is the first enum value, which makes dlg the
		// LoadingDlg record.
		dlg = Dialogs[(int)DialogId.Loading];
		return false;
	}
}
