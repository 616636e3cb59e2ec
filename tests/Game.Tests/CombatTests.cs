using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The fight on a stage: constructs, blocking, hits, falls, freezes, rage and the AI.</summary>
	public class CombatTests
	{
		static CharacterCombatController Combat(string tag)
		{
			return GameObject.FindWithTag(tag).GetComponent<CharacterCombatController>();
		}

		static CharacterStats Stats(string tag)
		{
			return GameObject.FindWithTag(tag).GetComponent<CharacterStats>();
		}

		/// <summary>Boots the stage and runs to the fight: both fighters spawned with their default construct.</summary>
		static void Fight(int stage)
		{
			Run.Boot(Example.Scenes.stages[stage]);
			Run.Until(() => CombatPhase.instance != null && CombatPhase.instance.player != null && CombatPhase.instance.enemy != null, 900);
			// The match's phases lead into the combat phase; if they stop short of it, the combat
			// phase is started as they would start it.
			for (int i = 0; i < 400 && !CombatPhase.inProgress; i++)
				Host.Step();
			if (!CombatPhase.inProgress)
				CombatPhase.instance.OnActivate();
			Run.Until(() => Combat("Player").activeConstructSlot != null && Combat("Opponent").activeConstructSlot != null, 120);
			Host.Step(20);
		}

		/// <summary>Stops the opponent's own decisions (attacks, evasions), leaving its input to the test.</summary>
		static AIInput Quiet()
		{
			AIBrain brain = GameObject.FindWithTag("Opponent").GetComponent<AIBrain>();
			brain.enabled = false;
			brain.StopAllCoroutines();
			return GameObject.FindWithTag("Opponent").GetComponent<AIInput>();
		}

		static void Press(string button, int frames)
		{
			Input.SetButton(button, true);
			Host.Step(frames);
			Input.SetButton(button, false);
			Host.Step();
		}

		static ConstructSlot Slot(CharacterCombatController c, string name)
		{
			return c.constructSlots.Find(s => s.name == name);
		}

		[Fact]
		public void Default_construct_spawns_at_the_hand_and_a_button_switches_it_the_old_one_fading_out()
		{
			Fight(0);
			CharacterCombatController player = Combat("Player");
			Assert.Equal("powerblast", player.activeConstructSlot.name);
			PowerBlast blast = (PowerBlast)Object.FindObjectOfType(typeof(PowerBlast));
			Assert.Equal(player.gameObject, blast.owner);
			Assert.Same(player.rightSpawnpoint, blast.spawnBone);

			Press("Construct2", 3);
			Assert.Equal("giantfist", player.activeConstructSlot.name);
			Assert.True(blast.isDeselected);
			Run.Until(() => Object.FindObjectOfType(typeof(GiantFist)) != null, 60);
			Run.Until(() => blast == null, 120);

			Press("Use", 3);
			Run.Until(() => Slot(player, "giantfist").energy < 70f, 60);
			float spent = Slot(player, "giantfist").energy;
			Host.Step(60);
			Assert.True(Slot(player, "giantfist").energy > spent);
		}

		[Fact]
		public void Projectile_and_hit_scan_attacks_spend_energy_and_lower_the_opponents_health()
		{
			Fight(0);
			Quiet();
			CharacterCombatController player = Combat("Player");
			CharacterStats enemy = Stats("Opponent");

			Press("Use", 3);
			Assert.Equal(80f, Slot(player, "powerblast").energy, 0);
			Run.Until(() => Object.FindObjectOfType(typeof(PowerBlastProjectile)) != null, 60);
			Run.Until(() => enemy.health < 100f, 120);
			float afterBlast = enemy.health;

			Press("Construct6", 3);
			Host.Step(30);
			Input.SetButton("Use", true);
			Run.Until(() => Slot(player, "gatling").energy < 95f, 90);
			Run.Until(() => enemy.health < afterBlast, 60);
			Input.SetButton("Use", false);
		}

		[Fact]
		public void A_blocked_attack_leaves_health_as_it_was_and_scores_a_block()
		{
			Fight(0);
			AIInput enemy = Quiet();
			CharacterStats player = Stats("Player");

			Input.SetButton("Block", true);
			Host.Step(10);
			Assert.Equal("sphereshield", Combat("Player").activeConstructSlot.name);
			enemy.PressButton(GameButton.useConstruct);
			Run.Until(() => Object.FindObjectOfType(typeof(PowerBlastProjectile)) != null, 60);
			Run.Until(() => Object.FindObjectOfType(typeof(PowerBlastProjectile)) == null, 120);
			Input.SetButton("Block", false);
			Host.Step(10);

			Assert.Equal(100f, player.health);
			Assert.True(Scoring.instance.score > 0);
			Assert.Equal("powerblast", Combat("Player").activeConstructSlot.name);
		}

		[Fact]
		public void A_toppling_hit_fells_the_opponent_who_gets_up_and_a_lethal_hit_ends_the_round()
		{
			Fight(0);
			Quiet();
			CharacterMeta player = GameObject.FindWithTag("Player").GetComponent<CharacterMeta>();
			Animation enemyAnim = GameObject.FindWithTag("Opponent").GetComponentInChildren<Animation>();

			Press("Construct2", 3);
			Host.Step(30);
			Press("Use", 3);
			Run.Until(() => enemyAnim.IsPlaying("fallover"), 300);
			Assert.True(Stats("Opponent").health < 100f);
			Assert.False(player.IsAllowed(MoveType.useConstruct));
			Run.Until(() => player.IsAllowed(MoveType.useConstruct), 300);

			Stats("Opponent").health = 5f;
			Host.Step(60);
			Press("Use", 3);
			Run.Until(() => CombatPhase.instance.roundFinished, 300);
			Assert.Same(CombatPhase.instance.enemy, CombatPhase.instance.roundLoser);
		}

		[Fact]
		public void A_cage_freezes_the_player_until_use_hacks_it_apart()
		{
			Fight(0);
			AIInput enemy = Quiet();
			CharacterCombatController player = Combat("Player");

			enemy.PressButton(GameButton.construct3);
			Host.Step(30);
			enemy.PressButton(GameButton.useConstruct);
			Run.Until(() => player.isFrozen, 180);
			Host.Step(30);
			Assert.Null(player.activeConstructSlot);
			Assert.True(player.isFrozen);

			Press("Use", 3);
			Run.Until(() => !player.isFrozen, 60);
			Assert.NotNull(Object.FindObjectOfType(typeof(BreakStuff)));
			Run.Until(() => player.activeConstructSlot != null && player.activeConstructSlot.name == "powerblast", 120);
		}

		[Fact]
		public void The_boss_rages_between_half_and_a_third_of_its_health_and_throws_heavy_below_a_fifth()
		{
			Fight(2);
			Quiet();
			GameObject boss = GameObject.FindWithTag("Opponent");
			Rage rage = boss.GetComponent<Rage>();
			AIBrain brain = boss.GetComponent<AIBrain>();
			float interval = brain.attackInterval;
			float range = Combat("Opponent").constructSlots[0].preferredRange;
			CharacterStats stats = Stats("Opponent");

			stats.health = stats.maxHealth * 0.45f;
			Run.Until(() => rage.rage > 1f, 300);
			Assert.True(brain.attackInterval < interval);
			Assert.True(Combat("Opponent").constructSlots[0].preferredRange < range);
			Assert.Equal(ThrownObject.ThrownObjectType.rangeDependent, rage.objectType);

			stats.health = stats.maxHealth * 0.15f;
			Host.Step(2);
			Assert.Equal(ThrownObject.ThrownObjectType.heavy, rage.objectType);
		}

		[Fact]
		public void Left_alone_the_opponent_attacks_the_player()
		{
			Fight(0);
			Run.Until(() => Stats("Player").health < 100f, 900);
			Assert.Contains(Combat("Opponent").constructSlots, s => s.energy < s.maxEnergy);
		}
	}
}
