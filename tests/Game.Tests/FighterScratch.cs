using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
namespace Game.Tests
{
	public class FighterScratch
	{
		[Fact]
		public void Explore()
		{
			StringBuilder sb = new StringBuilder();
			Run.Boot(Example.Scenes.stages[0]);
			GameObject m = new GameObject("Music"); m.tag = "Music"; m.AddComponent<Music>();
			int f = 0;
			var sw = System.Diagnostics.Stopwatch.StartNew();
			while (!CombatPhase.inProgress && f < 3000) { Host.Step(); f++; if (f % 60 == 0) sb.AppendLine(f + " " + Example.Scenes.FighterState("Player")); }
			sb.AppendLine("combat at frame " + f + " in ms " + sw.ElapsedMilliseconds);
			sb.AppendLine(Example.Scenes.FighterState("Opponent"));
			Host.Step(300);
			sb.AppendLine(Example.Scenes.FighterState("Player"));
			sb.AppendLine(Example.Scenes.FighterState("Opponent"));
			foreach (string l in Host.log) if (!l.Contains("AIBrain")) sb.AppendLine("LOG " + l.Split('\n')[0] + (l.Contains("\n") ? l.Split('\n')[1] : ""));
			File.WriteAllText("/tmp/scratch/out.txt", sb.ToString());
		}
	}
}
