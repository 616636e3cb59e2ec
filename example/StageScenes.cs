using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>A stage: its level, the fighters' prefabs, the camera system, the match.</summary>
	public static partial class Scenes
	{
		/// <summary>Where the fighters start, on the fighting line along x (the camera looks from the
		/// side), farther apart than any construct's preferred range so the opponent opens by closing in.</summary>
		public static readonly Vector3 playerStart = new Vector3(-6.5f, 0f, 0f);
		public static readonly Vector3 opponentStart = new Vector3(6.5f, 0f, 0f);

		/// <summary>Half the arena's width: walls stand this far from its centre.</summary>
		const float arenaHalfSize = 20f;

		/// <summary>
		/// The level (ground and walls on the environment layer, the arena's centre), the fighting
		/// axis, the rounds with the fighters' prefabs, the combat phase that spawns them, the flight
		/// mode, the blob shadows, the level's information and the check that _Init is loaded; then
		/// the match's phases and the camera system.
		/// </summary>
		static void Stage(int index)
		{
			GameObject stage = new GameObject(index == 2 ? "Hangar" : "PlanetOA");
			// Started on its own (no _Init with its music yet), without the menus' kept objects (option buttons).
			if (GameObject.FindWithTag("Music") == null)
				Application.LoadLevelAdditive("_MenuBackground");
			// The menus' buttons go with their background when the match starts, the match's own with it.
			GameObject buttons = new GameObject("ButtonManager");
			buttons.tag = "ButtonManager";
			buttons.AddComponent<ButtonManager>();

			Child(stage, "Initializers").AddComponent<CheckForInit>();
			Child(stage, "LevelInformation").AddComponent<LevelInformation>();

			int environment = LayerMask.NameToLayer("andEnvironment");
			Block(stage, "Ground", new Vector3(0f, -0.5f, 0f), new Vector3(2 * arenaHalfSize, 1f, 2 * arenaHalfSize), environment);
			Block(stage, "Wall North", new Vector3(0f, 2f, arenaHalfSize + 0.5f), new Vector3(2 * arenaHalfSize, 4f, 1f), environment);
			Block(stage, "Wall South", new Vector3(0f, 2f, -arenaHalfSize - 0.5f), new Vector3(2 * arenaHalfSize, 4f, 1f), environment);
			Block(stage, "Wall East", new Vector3(arenaHalfSize + 0.5f, 2f, 0f), new Vector3(1f, 4f, 2 * arenaHalfSize), environment);
			Block(stage, "Wall West", new Vector3(-arenaHalfSize - 0.5f, 2f, 0f), new Vector3(1f, 4f, 2 * arenaHalfSize), environment);

			GameObject center = Child(stage, "ArenaCenter");
			center.tag = "ArenaCenter";

			Child(stage, "FightingAxis").AddComponent<FightingAxis>().tag = "FightingAxis";

			// Flying fighters hover about the raised centre; grounded ones range about the platform.
			GameObject flight = Child(stage, "FloatMode");
			flight.tag = "FloatMode";
			flight.transform.position = new Vector3(0f, 2f, 0f);
			flight.AddComponent<FloatMode>().platform = center.transform;

			GameObject player = PlayerFighter(index);
			GameObject enemy = EnemyFighter(index);
			ArmFighter(player, index, true);
			ArmFighter(enemy, index, false);
			Parts(stage, index, player, enemy);

			GameObject roundsObject = Child(stage, "RoundSettings");
			roundsObject.tag = "RoundSettings";
			RoundSettings rounds = roundsObject.AddComponent<RoundSettings>();
			rounds.maxRounds = 3;
			rounds.playerPrefab = player;
			rounds.enemyPrefab = enemy;
			for (int round = 1; round <= rounds.maxRounds; round++)
			{
				RoundSettings.Round r = new RoundSettings.Round();
				// Sinestro takes the last round to the air.
				r.floatMode = index == 1 && round == rounds.maxRounds ? FloatMode.Mode.flying : FloatMode.Mode.grounded;
				r.playFlyScenematic = r.floatMode == FloatMode.Mode.flying;
				r.playerPosition = Spot(roundsObject, "Player Start " + round, playerStart, opponentStart);
				r.opponentPosition = Spot(roundsObject, "Opponent Start " + round, opponentStart, playerStart);
				rounds.settingsPerRound.Add(r);
			}

			GameObject combatObject = Child(stage, "CombatPhase");
			combatObject.tag = "CombatPhase";
			// The first opponent is the training match.
			combatObject.AddComponent<CombatPhase>().isTrainingMatch = index == 0;

			GameObject shadows = Child(stage, "CharacterShadows");
			shadows.tag = "CharacterShadows";
			CharacterShadowSystem shadowSystem = shadows.AddComponent<CharacterShadowSystem>();
			shadowSystem.playerShadow.shadow = Shadow(shadows, "Player Shadow");
			shadowSystem.enemyShadow.shadow = Shadow(shadows, "Opponent Shadow");

			Match(stage, index);
			CameraRig(stage, index);
		}

		/// <summary>A solid box of the level.</summary>
		static GameObject Block(GameObject stage, string name, Vector3 position, Vector3 size, int layer)
		{
			GameObject go = Child(stage, name);
			go.layer = layer;
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		/// <summary>A spawn point at position, facing toward lookAt.</summary>
		static Transform Spot(GameObject parent, string name, Vector3 position, Vector3 lookAt)
		{
			Transform t = Child(parent, name).transform;
			t.position = position;
			t.LookAt(lookAt);
			return t;
		}

		/// <summary>A blob shadow just above the ground, facing down.</summary>
		static BlobShadowController Shadow(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.transform.position = new Vector3(0f, 0.05f, 0f);
			BlobShadowController blob = go.AddComponent<BlobShadowController>();
			blob.forceWorldUp = true;
			return blob;
		}
	}
}
