using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The match: phase chain, intro, countdown, rounds, scoring, result screen, HUD, pause, faders.</summary>
	public class MatchTests
	{
		class Step : LevelPhase
		{
			public int initialized, activated, deactivated;
			public override void Initialize() { initialized++; }
			public override void OnActivate() { activated++; }
			public override void OnDeactivate() { deactivated++; }
		}

		static Step NewStep(string name)
		{
			return new GameObject(name).AddComponent<Step>();
		}

		/// <summary>
		/// Starts the stage as the stage select leaves it: the menu background (button manager, music,
		/// option buttons) kept, then the stage, which loads _Init itself.
		/// </summary>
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
			Host.Step(900);
			System.IO.File.WriteAllLines("/tmp/scratch.log", Host.log);
		}

		[Fact]
		public void A_phase_that_completes_starts_its_unlocks_stops_its_deactivates_and_one_that_fails_starts_its_failure_path()
		{
			Host.Reset();
			Step a = NewStep("A"), b = NewStep("B"), side = NewStep("Side"), onFail = NewStep("OnFail");
			a.unlocks.Add(b);
			a.deactivates.Add(side);
			b.unlockOnFailure.Add(onFail);
			a._running = true;
			side._running = true;
			Host.Step(2);
			Assert.Equal(1, a.activated);
			Assert.Equal(1, side.activated);
			Assert.True(Run.Logged("PHASE A START"));

			a.completed = true;
			Assert.False(a.running);
			Assert.True(b.running);
			Assert.False(side.running);
			Assert.Equal(1, side.deactivated);
			Assert.True(Run.Logged("PHASE A END") && Run.Logged("PHASE B START"));

			b.failed = true;
			Assert.False(b.running);
			Assert.True(onFail.running);
			Assert.Equal(0, a.activated - 1);

			// Reset reruns Initialize and leaves the phase stopped until something starts it again.
			b.Reset();
			Assert.Equal(2, b.initialized);
			Assert.False(b.completed || b.failed || b.running);
			b.running = true;
			Assert.Equal(2, b.activated);
		}
	}
}
