using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CameraTests
	{
		static void BootStage(int index = 0)
		{
			Run.Boot("_MenuBackground");
			Host.Step();
			LoadingScreen.menuToLoad = Example.Scenes.stages[index];
			Application.LoadLevelAdditive(Example.Scenes.stages[index]);
			Run.Until(() => GameObject.FindWithTag("Player") != null && GameObject.FindWithTag("Opponent") != null, 300);
		}

		[Fact]
		public void Scratch()
		{
			BootStage();
			List<string> lines = new List<string>();
			int seen = 0;
			for (int i = 0; i < 1500; i++)
			{
				Host.Step();
				for (; seen < Host.log.Count; seen++) lines.Add(Time.time.ToString("0.00") + " " + Host.log[seen]);
				if (i % 60 == 0) lines.Add(Time.time.ToString("0.00") + " CAM " + Camera.main.transform.position + " PLAYER " + GameObject.FindWithTag("Player").transform.position);
			}
			System.IO.File.WriteAllLines("/tmp/camt/scratch.log", lines);
		}
	}
}
