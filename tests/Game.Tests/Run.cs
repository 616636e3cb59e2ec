using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the example does, on a fresh world and a fresh prefs file.</summary>
	static class Run
	{
		public static void Boot(string scene = null)
		{
			Example.Game.Stop();
			System.Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(Path.GetTempPath(), "game_tests_" + Guid.NewGuid().ToString("N") + ".prefs"));
			Host.Reset();
			Host.Seed(1);
			WebHost.SignIn.Reset();
			EncryptedPrefs.SetData("");
			GUI.draws.Clear();
			Screen.width = 800;
			Screen.height = 600;
			Example.Game.Boot(scene);
			// A new game starts logged out, whatever session an earlier test left.
			if (Facebook.loggedIn) Facebook.OnExternalLogout();
		}

		/// <summary>Runs frames until the condition holds; fails after max frames.</summary>
		public static void Until(Func<bool> condition, int max = 600)
		{
			for (int i = 0; i < max; i++)
			{
				if (condition()) return;
				Host.Step();
			}
			Assert.True(condition(), "condition not met after " + max + " frames:\n" + string.Join("\n", Host.log));
		}

		/// <summary>Boots the stage and runs the match's phases (a key now and then skips the intro's pans
		/// and the monologue) until the fight phase runs.</summary>
		public static void ToFight(int stage)
		{
			Boot(Example.Scenes.stages[stage]);
			int frame = 0;
			Until(() =>
			{
				Input.SetKey(KeyCode.Return, frame++ % 20 == 0);
				return CombatPhase.instance.running;
			}, 1500);
			Input.SetKey(KeyCode.Return, false);
		}

		/// <summary>From the fight, runs the match's rounds until the one given: the opponent loses the
		/// first, the player each later one.</summary>
		public static void ToRound(int round)
		{
			RoundSettings rounds = GameObject.FindWithTag("RoundSettings").GetComponent<RoundSettings>();
			for (int next = 2; next <= round; next++)
			{
				Until(() => CombatPhase.inProgress, 3000);
				GameObject.FindWithTag(next == 2 ? "Opponent" : "Player").GetComponent<CharacterCombatController>().DoHarm(100f, DamageType.blunt, 0, true, 1f);
				Until(() => rounds.roundNumber == next, 3000);
			}
		}

		/// <summary>Stops the opponent's own decisions (attacks, evasions), leaving its input to the test.</summary>
		public static AIInput Quiet()
		{
			AIBrain brain = GameObject.FindWithTag("Opponent").GetComponent<AIBrain>();
			brain.enabled = false;
			brain.StopAllCoroutines();
			return GameObject.FindWithTag("Opponent").GetComponent<AIInput>();
		}

		/// <summary>Holds the axis for the frames, checking each frame.</summary>
		public static void Walk(float axis, int frames, System.Action check)
		{
			Input.SetAxis("Horizontal", axis);
			for (int i = 0; i < frames; i++)
			{
				Host.Step();
				check();
			}
			Input.SetAxis("Horizontal", 0);
		}

		/// <summary>Runs until every initializer in the scene has finished.</summary>
		public static void UntilInitialized()
		{
			Until(() => Array.TrueForAll(UnityEngine.Object.FindObjectsOfType(typeof(Initializer)), i => ((Initializer)i).finished));
		}

		public static bool Logged(string text)
		{
			return Host.log.Exists(l => l.Contains(text));
		}
	}
}
