using System;
using System.Collections;
using UnityEngine;

namespace Example
{
	/// <summary>The Facebook parts of the menu scenes: the leaderboard and the logout button.</summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Adds the leaderboard to a loading screen's root object, as a child "LeaderBoard" drawn over
		/// the LEADERBOARD_* layout elements, and links it to the root's LoadingScreen (already on the
		/// root), which fades it in and out.
		/// </summary>
		public static LeaderBoard LeaderBoardOn(GameObject loadingScreen)
		{
			LeaderBoard board = Child(loadingScreen, "LeaderBoard").AddComponent<LeaderBoard>();
			board.guiDepth = 1;
			board.leaderboardLength = 10;
			board.fontSize_title = 14;
			board.fontSize_entry = 10;
			board.textStyle = new GUIStyle();
			board.textStyle.normal.textColor = Color.white;
			board.textStyle.alignment = TextAnchor.MiddleLeft;
			board.leaderBoardBgColor = new Color(0f, 0f, 0f, 0.6f);
			board.leaderBoardEntryBg = new[] { new Color(0.15f, 0.15f, 0.15f, 0.6f), new Color(0.3f, 0.3f, 0.3f, 0.6f) };

			loadingScreen.GetComponent<LoadingScreen>().leaderboard = board;
			return board;
		}

		/// <summary>
		/// Adds the logout button to the menus' option buttons' parent: clicks over LOGOUT_BUTTON,
		/// and its icon on an element holding the layout's LOGOUT_BUTTON entry, which fades in at a
		/// login and out at a logout.
		/// </summary>
		public static LogoutButton LogoutButtonOn(GameObject buttons)
		{
			GameObject go = Child(buttons, "LogoutButton");
			LogoutButton button = go.AddComponent<LogoutButton>();
			button.element2D = "LOGOUT_BUTTON";

			Layer layer = go.AddComponent<Layer>();
			layer.Initialize("Logout", 0);
			Hashtable layout = (Hashtable)JSON.JsonDecode(Game.Text("gui_layout.txt").text);
			GUIVisual icon = HudIcon(go, layer, layout, "LOGOUT_BUTTON", Blank("logout_icon", 32, 32));
			button.hideOnDisable = new MonoBehaviour[] { icon };
			return button;
		}
	}
}
