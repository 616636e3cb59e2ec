using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Starts the game at scene 0 and takes typed commands on standard input, one a line:
	/// run N | button NAME down|up | axis NAME VALUE | key KEYCODE down|up | mouse X Y |
	/// click X Y [BUTTON] | press X Y [BUTTON] | release [BUTTON] | type TEXT | draws | visuals | where NAME | fighter NAME | combat | quit. X and Y are screen pixels from the top left, as
	/// the GUI draws print them.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Game.Boot(args.Length > 0 ? args[0] : null);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#")) continue;
				if (w[0] == "quit") break;
				try { Execute(w); }
				catch (Exception e) { Console.WriteLine("? " + e.Message); }
			}
			Game.Stop();
			return 0;
		}

		static void Execute(string[] w)
		{
			switch (w[0])
			{
				case "run": Host.Step(w.Length > 1 ? int.Parse(w[1]) : 1); break;
				case "button": Input.SetButton(w[1], w[2] == "down"); break;
				case "axis": Input.SetAxis(w[1], F(w[2])); break;
				case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), w[2] == "down"); break;
				case "mouse": Game.Mouse(F(w[1]), F(w[2])); break;
				case "click": Game.Click(F(w[1]), F(w[2]), w.Length > 3 ? int.Parse(w[3]) : 0); break;
				case "press": Scenes.Press(F(w[1]), F(w[2]), w.Length > 3 ? int.Parse(w[3]) : 0); break;
				case "release": Scenes.Release(w.Length > 1 ? int.Parse(w[1]) : 0); break;
				case "type": Input.Type(string.Join(" ", w, 1, w.Length - 1).Replace("\\b", "\b")); Host.Step(); break;
				case "visuals": Console.WriteLine(Game.Visuals()); break;
				case "draws": foreach (GUIDraw d in GUI.draws) Console.WriteLine(d); break;
				case "fighter": Console.WriteLine(Scenes.FighterState(string.Join(" ", w, 1, w.Length - 1))); break;
				case "combat": Console.WriteLine(Scenes.CombatState()); break;
				case "where": Console.WriteLine(Game.Where(string.Join(" ", w, 1, w.Length - 1))); break;
				default: Console.WriteLine("? unknown command " + w[0]); break;
			}
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	}
}
