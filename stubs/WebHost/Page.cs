// Stand-in for the web page that hosts the player: answers Application.ExternalEval/ExternalCall as the page would, through SendMessage.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace WebHost
{
	/// <summary>
	/// The hosting page. It runs no JavaScript: it performs the calls of its own functions that a
	/// script makes with literal string arguments (SendMessage, GetParameters, FB_GetStatus,
	/// FB_Login, FB_Logout, FB_Post), which is all the game's scripts do at the top level. Answers
	/// go back by GameObject.Find(name).SendMessage(method, text). Page parameters come from the
	/// setting GAME_PAGE_PARAMS ("a=1&amp;b=2", default empty).
	/// </summary>
	public static class Page
	{
		// name('literal', 'literal', ...) with only single-quoted literals as arguments
		static readonly Regex call = new Regex(@"([A-Za-z_]\w*)\s*\(\s*((?:'(?:[^'\\]|\\.)*'\s*(?:,\s*'(?:[^'\\]|\\.)*'\s*)*)?)\)");
		static readonly Regex literal = new Regex(@"'((?:[^'\\]|\\.)*)'");

		/// <summary>Makes this page the receiver of Application.ExternalEval and ExternalCall.</summary>
		public static void Install()
		{
			Application.externalEvalHandler = Eval;
			Application.externalCallHandler = Call;
		}

		/// <summary>Application.ExternalEval: performs the script's calls of page functions.</summary>
		public static void Eval(string script)
		{
			int performed = 0;
			foreach (Match m in call.Matches(script))
			{
				List<string> args = new List<string>();
				foreach (Match a in literal.Matches(m.Groups[2].Value)) args.Add(Unescape(a.Groups[1].Value));
				if (Perform(m.Groups[1].Value, args.ToArray())) performed++;
			}
			if (performed == 0)
			{
				Debug.Log("[Page] - Script without callback, nothing to do:\n" + script);
			}
		}

		/// <summary>Application.ExternalCall: calls the page function by name.</summary>
		public static void Call(string functionName, object[] args)
		{
			string[] s = new string[args == null ? 0 : args.Length];
			for (int i = 0; i < s.Length; i++) s[i] = args[i] == null ? string.Empty : args[i].ToString();
			if (!Perform(functionName, s))
			{
				Debug.Log("[Page] - No page function '" + functionName + "'");
			}
		}

		static bool Perform(string fn, string[] a)
		{
			switch (fn)
			{
			case "SendMessage":
				if (a.Length < 2) return false;
				Answer(a[0], a[1], a.Length > 2 ? a[2] : null);
				return true;
			case "GetParameters":
				if (a.Length < 2) return false;
				Answer(a[0], a[1], Environment.GetEnvironmentVariable("GAME_PAGE_PARAMS") ?? string.Empty);
				return true;
			case "FB_GetStatus":
				if (a.Length < 2) return false;
				Answer(a[0], a[1], UserText(SignIn.Status()));
				return true;
			case "FB_Login":
				if (a.Length < 5) return false;
				Answer(a[0], a[1], UserText(SignIn.Login(a[2], a[3], a[4])));
				return true;
			case "FB_Logout":
				if (a.Length < 2) return false;
				Answer(a[0], a[1], SignIn.Logout() ? "true" : "false");
				return true;
			case "FB_Post":
				if (a.Length < 6) return false;
				int score, level;
				int.TryParse(a[2], out score);
				int.TryParse(a[3], out level);
				Answer(a[0], a[1], SignIn.Publish(a[4], score, level, a[5]));
				return true;
			}
			return false;
		}

		static void Answer(string objectName, string method, string text)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
			{
				Debug.Log("[Page] - SendMessage: no object '" + objectName + "' for " + method);
				return;
			}
			if (text == null) go.SendMessage(method);
			else go.SendMessage(method, text);
		}

		/// <summary>id, name, first name and picture URL separated by tabs; empty for nobody.</summary>
		static string UserText(SignIn.User u)
		{
			if (u == null) return string.Empty;
			string picture = new Uri(new Uri(Application.absoluteURL), u.picture).ToString();
			return u.id + "\t" + u.name + "\t" + u.firstName + "\t" + picture;
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n == 't' ? '\t' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
