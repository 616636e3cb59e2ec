// Stand-in for the Facebook sign-in service: the one user named in the setting GAME_FB_USER ("id:name"), or nobody.
using System;

namespace WebHost
{
	/// <summary>
	/// The sign-in service. The user named in GAME_FB_USER starts signed in; without one, every
	/// login is cancelled and the player stays logged out.
	/// </summary>
	public static class SignIn
	{
		public class User
		{
			public string id;
			public string name;
			public string firstName;
			/// <summary>Picture path relative to the web root.</summary>
			public string picture;
		}

		static readonly object gate = new object();
		static bool? sessionOpen;

		/// <summary>The user the setting names, or null when it is unset.</summary>
		public static User configuredUser
		{
			get
			{
				string s = Environment.GetEnvironmentVariable("GAME_FB_USER");
				if (string.IsNullOrEmpty(s)) return null;
				int colon = s.IndexOf(':');
				string id = colon >= 0 ? s.Substring(0, colon) : s;
				string name = colon >= 0 ? s.Substring(colon + 1) : s;
				int space = name.IndexOf(' ');
				return new User { id = id, name = name, firstName = space >= 0 ? name.Substring(0, space) : name, picture = "images/user.png" };
			}
		}

		static bool open
		{
			get
			{
				if (sessionOpen == null) sessionOpen = configuredUser != null;
				return sessionOpen.Value;
			}
		}

		/// <summary>The signed-in user, or null.</summary>
		public static User Status()
		{
			lock (gate) return open ? configuredUser : null;
		}

		/// <summary>The login dialog: the configured user connects; without one it is cancelled.</summary>
		public static User Login(string title, string connect, string cancel)
		{
			lock (gate)
			{
				User u = configuredUser;
				sessionOpen = u != null;
				UnityEngine.Debug.Log("[SignIn] - Login dialog '" + title + "' [" + connect + "] [" + cancel + "]: " + (u != null ? connect + " as " + u.id : cancel));
				return u;
			}
		}

		/// <summary>Ends the session; true once nobody is signed in.</summary>
		public static bool Logout()
		{
			lock (gate)
			{
				sessionOpen = false;
				UnityEngine.Debug.Log("[SignIn] - Logged out");
				return !open;
			}
		}

		/// <summary>A post to the user's feed: SUCCESS, or NO_SESSION when that user is not signed in.</summary>
		public static string Publish(string userId, int score, int levelId, string language)
		{
			lock (gate)
			{
				User u = Status();
				if (u == null || u.id != userId) return "NO_SESSION";
				UnityEngine.Debug.Log("[SignIn] - " + userId + " posted score " + score + " on stage " + levelId + " (" + language + ")");
				return "SUCCESS";
			}
		}

		/// <summary>The profile of a user id, or null for an unknown one.</summary>
		public static User Find(string id)
		{
			User u = configuredUser;
			return u != null && u.id == id ? u : null;
		}

		/// <summary>Back to the start: the session follows the setting again.</summary>
		public static void Reset()
		{
			lock (gate) sessionOpen = null;
		}
	}
}
