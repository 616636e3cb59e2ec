using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CombatTests
	{
		[Fact]
		public void Scratch()
		{
			StringBuilder sb = new StringBuilder();
			Run.Boot(Example.Scenes.stages[0]);
			int f = 0;
			while (!CombatPhase.inProgress && f < 1500) { Host.Step(); f++; }
			sb.AppendLine("combat at " + f + " " + CombatPhase.inProgress);
			if (!CombatPhase.inProgress) { CombatPhase.instance.OnActivate(); }
			int logStart = Host.log.Count;
			Action<int> step = n => { for (int i = 0; i < n; i++) { Host.Step(); if (i % 30 == 0) sb.AppendLine((f += 30) + " " + Example.Scenes.CombatState().Replace("\n", " | ")); } };
			step(60);
			sb.AppendLine("== use powerblast");
			Input.SetButton("Use", true); step(10); Input.SetButton("Use", false); step(120);
			sb.AppendLine("== select giantfist, use");
			Input.SetButton("Construct2", true); step(5); Input.SetButton("Construct2", false); step(30);
			Input.SetButton("Use", true); step(10); Input.SetButton("Use", false); step(240);
			for (int i = logStart; i < Host.log.Count; i++) sb.AppendLine("LOG " + Host.log[i].Split('\n')[0] + (Host.log[i].Contains("\n") ? Host.log[i].Split('\n')[1] : ""));
			File.WriteAllText("/tmp/combat/out.txt", sb.ToString());
		}
	}
}
