using System.Text;
using UnityEngine;
using Xunit;
namespace Game.Tests
{
	public class CombatScratchTmp
	{
		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		public void Errors(int stage)
		{
			StringBuilder sb = new StringBuilder();
			Run.Boot(Example.Scenes.stages[stage]);
			Run.Until(() => CombatPhase.instance != null && CombatPhase.instance.player != null, 900);
			for (int i = 0; i < 400 && !CombatPhase.inProgress; i++) Host.Step();
			if (!CombatPhase.inProgress) CombatPhase.instance.OnActivate();
			int start = Host.log.Count;
			for (int i = 0; i < 1800; i++) { Host.Step(); if (i % 300 == 0) sb.AppendLine(Example.Scenes.CombatState().Replace("\n", " | ")); if (i % 200 == 100) { Input.SetButton("Construct" + (1 + (i / 200) % 7), true); } if (i % 200 == 110) { Input.SetButton("Construct" + (1 + (i / 200) % 7), false); Input.SetButton("Use", true); } if (i % 200 == 150) Input.SetButton("Use", false); }
			for (int i = start; i < Host.log.Count; i++) if (Host.log[i].Contains("rror") || Host.log[i].Contains("xception")) sb.AppendLine(Host.log[i].Split('\n')[0] + " " + (Host.log[i].Contains("\n") ? Host.log[i].Split('\n')[1] : ""));
			System.IO.File.WriteAllText("/tmp/combat/err" + stage + ".txt", sb.ToString());
		}
	}
}
