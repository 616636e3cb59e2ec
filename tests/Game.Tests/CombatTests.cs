/*
 * Drives fights on the stages through the Run and Host helpers, feeding simulated input and
 * stepping frames, then checks combat state: construct slots and their energy, health, blocking,
 * falls, freezes, the boss's rage, the arena bounds and thrown objects. Helpers look fighters up
 * by their Player and Opponent tags, hold a button for a number of frames and find slots by name.
 * Most tests call Run.Quiet, which returns the opponent's AIInput, and trigger the opponent's
 * moves through it so the order of events is set by the test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The fight on a stage, reached through the match's phases: constructs, blocking, hits, falls, freezes, rage,
	/// the AI, the arena's walls and the thrown gas bottle.</summary>
	public class CombatTests
	{
		/// <summary>
		/// Finds the fighter by tag on every call, so it returns the current object; if no object
		/// has the tag, GetComponent is called on null and throws.
		/// </summary>
		static CharacterCombatController Combat(string tag)
		{
			return GameObject.FindWithTag(tag).GetComponent<CharacterCombatController>();
		}

		static CharacterStats Stats(string tag)
		{
			return GameObject.FindWithTag(tag).GetComponent<CharacterStats>();
		}

		/// <summary>Runs the stage's match into the fight: both fighters hold their default construct.</summary>
		static void Fight(int stage)
		{
			Run.ToFight(stage);
			// Waits up to 120 frames for both fighters to hold a construct, then steps 20 more
			// frames before the test acts.
			Run.Until(() => Combat("Player").activeConstructSlot != null && Combat("Opponent").activeConstructSlot != null, 120);
			Host.Step(20);
		}

		/// <summary>
		/// Holds the button for the given frames, then releases it and steps one more frame so the
		/// release is seen before the caller's next check.
		/// </summary>
		static void Press(string button, int frames)
		{
			Input.SetButton(button, true);
			Host.Step(frames);
			Input.SetButton(button, false);
			Host.Step();
		}

		/// <summary>
		/// Returns null when no slot has that name, because List.Find returns the default.
		/// </summary>
		static ConstructSlot Slot(CharacterCombatController c, string name)
		{
			return c.constructSlots.Find(s => s.name == name);
		}

		[Fact]
		public void Default_construct_spawns_at_the_hand_and_a_button_switches_it_the_old_one_fading_out()
		{
			Fight(0);
			CharacterCombatController player = Combat("Player");
			// powerblast is the default slot, and its blast is owned by the player and spawned
			// from the right spawn point.
			Assert.Equal("powerblast", player.activeConstructSlot.name);
			PowerBlast blast = (PowerBlast)Object.FindObjectOfType(typeof(PowerBlast));
			Assert.Equal(player.gameObject, blast.owner);
			Assert.Same(player.rightSpawnpoint, blast.spawnBone);

			// Construct2 switches to giantfist: the old blast is marked deselected at once, and it
			// is destroyed only later, after the fist exists.
			Press("Construct2", 3);
			Assert.Equal("giantfist", player.activeConstructSlot.name);
			Assert.True(blast.isDeselected);
			Run.Until(() => Object.FindObjectOfType(typeof(GiantFist)) != null, 60);
			Run.Until(() => blast == null, 120);

			Press("Use", 3);
			// Using the fist drops its energy below 70, and 60 frames later it must have risen
			// above that spent value again.
			Run.Until(() => Slot(player, "giantfist").energy < 70f, 60);
			float spent = Slot(player, "giantfist").energy;
			Host.Step(60);
			Assert.True(Slot(player, "giantfist").energy > spent);
		}

		[Fact]
		public void Projectile_and_hit_scan_attacks_spend_energy_and_lower_the_opponents_health()
		{
			Fight(0);
			Run.Quiet();
			CharacterCombatController player = Combat("Player");
			CharacterStats enemy = Stats("Opponent");

			Press("Use", 3);
			// One use leaves powerblast at exactly 80 energy, compared to zero decimal places.
			Assert.Equal(80f, Slot(player, "powerblast").energy, 0);
			Run.Until(() => Object.FindObjectOfType(typeof(PowerBlastProjectile)) != null, 60);
			// The opponent starts at 100 health, and the projectile must exist before the hit
			// lands.
			Run.Until(() => enemy.health < 100f, 120);
			float afterBlast = enemy.health;

			// Construct6 selects the gatling, which fires while Use stays held. Use is kept down
			// until its energy falls below 95 and the opponent's health drops below the value
			// after the blast.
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
			AIInput enemy = Run.Quiet();
			CharacterStats player = Stats("Player");

			// Holding Block swaps the active slot to sphereshield; after release the last assert
			// sees powerblast again.
			Input.SetButton("Block", true);
			Host.Step(10);
			Assert.Equal("sphereshield", Combat("Player").activeConstructSlot.name);
			// The opponent fires powerblast, and block is held until its projectile has appeared
			// and then gone.
			enemy.PressButton(GameButton.useConstruct);
			Run.Until(() => Object.FindObjectOfType(typeof(PowerBlastProjectile)) != null, 60);
			Run.Until(() => Object.FindObjectOfType(typeof(PowerBlastProjectile)) == null, 120);
			Input.SetButton("Block", false);
			Host.Step(10);

			// Full health and a positive score show that the shield stopped the projectile and the
			// block was scored.
			Assert.Equal(100f, player.health);
			Assert.True(Scoring.instance.score > 0);
			Assert.Equal("powerblast", Combat("Player").activeConstructSlot.name);
		}

		[Fact]
		public void A_toppling_hit_fells_the_opponent_who_gets_up_and_a_lethal_hit_ends_the_round()
		{
			Fight(0);
			Run.Quiet();
			CharacterMeta player = GameObject.FindWithTag("Player").GetComponent<CharacterMeta>();
			Animation enemyAnim = GameObject.FindWithTag("Opponent").GetComponentInChildren<Animation>();

			Press("Construct2", 3);
			Host.Step(30);
			Press("Use", 3);
			// The fist's hit plays fallover on the opponent, and the player may not use a
			// construct until that fall is over.
			Run.Until(() => enemyAnim.IsPlaying("fallover"), 300);
			Assert.True(Stats("Opponent").health < 100f);
			Assert.False(player.IsAllowed(MoveType.useConstruct));
			Run.Until(() => player.IsAllowed(MoveType.useConstruct), 300);

			// At 5 health the next fist hit ends the round, and the opponent is the round's loser.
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
			AIInput enemy = Run.Quiet();
			CharacterCombatController player = Combat("Player");

			// The opponent selects construct3 and uses it; once the player is frozen, the player
			// also holds no construct.
			enemy.PressButton(GameButton.construct3);
			Host.Step(30);
			enemy.PressButton(GameButton.useConstruct);
			Run.Until(() => player.isFrozen, 180);
			Host.Step(30);
			Assert.Null(player.activeConstructSlot);
			Assert.True(player.isFrozen);

			// A Use press while frozen breaks the cage, leaving BreakStuff pieces, and the player
			// gets powerblast back.
			Press("Use", 3);
			Run.Until(() => !player.isFrozen, 60);
			Assert.NotNull(Object.FindObjectOfType(typeof(BreakStuff)));
			Run.Until(() => player.activeConstructSlot != null && player.activeConstructSlot.name == "powerblast", 120);
		}

		[Fact]
		public void The_boss_rages_between_half_and_a_third_of_its_health_and_throws_heavy_below_a_fifth()
		{
			Fight(2);
			Run.Quiet();
			GameObject boss = GameObject.FindWithTag("Opponent");
			Rage rage = boss.GetComponent<Rage>();
			AIBrain brain = boss.GetComponent<AIBrain>();
			float interval = brain.attackInterval;
			float range = Combat("Opponent").constructSlots[0].preferredRange;
			CharacterStats stats = Stats("Opponent");

			// At 45% of max health, between half and a third, rage rises above 1, the attack
			// interval shortens, the first slot's preferred range shrinks and throws become range
			// dependent.
			stats.health = stats.maxHealth * 0.45f;
			Run.Until(() => rage.rage > 1f, 300);
			Assert.True(brain.attackInterval < interval);
			Assert.True(Combat("Opponent").constructSlots[0].preferredRange < range);
			Assert.Equal(ThrownObject.ThrownObjectType.rangeDependent, rage.objectType);

			// At 25%, below a third, rage must fall back to exactly 1, and both values must return
			// to the ones stored before the rage.
			stats.health = stats.maxHealth * 0.25f;
			Run.Until(() => rage.rage == 1f, 60);
			Assert.Equal(interval, brain.attackInterval);
			Assert.Equal(range, Combat("Opponent").constructSlots[0].preferredRange);

			// At 15%, below a fifth, two frames are enough for the throw type to switch to heavy.
			stats.health = stats.maxHealth * 0.15f;
			Host.Step(2);
			Assert.Equal(ThrownObject.ThrownObjectType.heavy, rage.objectType);
		}

		[Fact]
		public void Three_quick_hits_fell_the_opponent_after_spaced_out_ones()
		{
			Fight(0);
			Run.Quiet();
			CharacterCombatController enemy = Combat("Opponent");
			Animation clips = enemy.GetComponentInChildren<Animation>();
			// Hits land at frames 0, 240, 480, 720, 730 and 740, and fallover is checked false
			// before each one. So neither the spaced hits nor the first two quick ones fell the
			// opponent, and the third quick hit must fell it within 60 frames.
			for (int i = 0; i < 6; i++)
			{
				Assert.False(clips.IsPlaying("fallover"));
				enemy.DoHarm(1f, DamageType.blunt, 1, true, 1f);
				Host.Step(i < 3 ? 240 : 10);
			}
			Run.Until(() => clips.IsPlaying("fallover"), 60);
		}

		[Fact]
		public void A_fighter_without_hit_clips_moves_again_after_a_hit()
		{
			Fight(0);
			Run.Quiet();
			CharacterCombatController enemy = Combat("Opponent");
			// With an empty hitAnimations array the hit has no clip to play, yet after 60 frames
			// both move and useConstruct must be allowed again.
			enemy.hitAnimations = new string[0];
			enemy.DoHarm(5f, DamageType.blunt, 0, true, 1f);
			Host.Step(60);
			CharacterMeta meta = enemy.GetComponent<CharacterMeta>();
			Assert.True(meta.IsAllowed(MoveType.move) && meta.IsAllowed(MoveType.useConstruct));
		}

		[Fact]
		public void A_failed_evade_roll_stands_while_the_threat_stays_near()
		{
			Fight(0);
			AIBrain brain = GameObject.FindWithTag("Opponent").GetComponent<AIBrain>();
			// No attacks or walks of its own; its watch for threats runs on.
			brain.enabled = false;
			// Near-zero evade odds make the opponent's roll almost surely fail. The test then
			// checks that the failed roll stands while the player stays close.
			brain.evadeProbabilities = new[] { 0.02f, 0.02f, 0.02f };
			AIInput ai = brain.GetComponent<AIInput>();
			Transform player = GameObject.FindWithTag("Player").transform, enemy = brain.transform;
			// Two uses far off: from the second on the opponent evades with the odds above.
			Press("Construct7", 3);
			Host.Step(30);
			Press("Use", 3);
			Host.Step(90);
			Press("Use", 3);
			Host.Step(90);
			// Sets the axis on every frame inside the condition and walks right until the opponent
			// is within 2.6 units, for at most 600 frames.
			Run.Until(() => { Input.SetAxis("Horizontal", 1); return enemy.position.x - player.position.x < 2.6f; }, 600);
			Input.SetAxis("Horizontal", 0);
			Input.SetButton("Use", true);
			bool evaded = false;
			// For 300 frames with Use held, any jump, up or down press from the AI counts as an
			// evade.
			for (int i = 0; i < 300; i++)
			{
				Host.Step();
				evaded |= ai.GetButton(GameButton.jump) || ai.GetButton(GameButton.up) || ai.GetButton(GameButton.down);
			}
			Input.SetButton("Use", false);
			Assert.False(evaded);
		}

		/// <summary>Lets the boss, quieted, finish what he does and take up the throw again.</summary>
		static AIInput Reselect()
		{
			// Waits up to 600 frames each time until the boss may select and use constructs, then
			// presses construct2 and construct1 in turn, switching away and back to the throw.
			AIInput boss = Run.Quiet();
			CharacterMeta meta = boss.GetComponent<CharacterMeta>();
			foreach (GameButton b in new[] { GameButton.construct2, GameButton.construct1 })
			{
				Run.Until(() => meta.IsAllowed(MoveType.selectConstruct) && meta.IsAllowed(MoveType.useConstruct), 600);
				boss.PressButton(b);
				Host.Step(30);
			}
			return boss;
		}

		/// <summary>Has the boss throw and returns what he threw (none thrown before).</summary>
		static ThrownObject Throw(AIInput boss)
		{
			// Counts as thrown the objects whose isAvailable is false, so a snapshot taken before
			// the press tells the new one apart by reference.
			System.Func<List<ThrownObject>> thrown = () => new List<Object>(Object.FindObjectsOfType(typeof(ThrownObject))).ConvertAll(o => (ThrownObject)o).FindAll(t => !t.isAvailable);
			List<ThrownObject> before = thrown();
			// Waits for the boss's attacking flag to clear before pressing use.
			Run.Until(() => !Combat("Opponent").attacking, 300);
			boss.PressButton(GameButton.useConstruct);
			Run.Until(() => thrown().Exists(t => !before.Contains(t)), 300);
			// Returns the first object missing from the snapshot; if two were thrown in that span,
			// FindObjectsOfType order decides which one.
			return thrown().Find(t => !before.Contains(t));
		}

		[Fact]
		public void Without_object_spawners_the_boss_throws_what_lies_around()
		{
			Fight(2);
			// With the ObjectSpawner gone, only the objects already lying in the arena are left to
			// throw.
			Object.Destroy(GameObject.FindWithTag("ObjectSpawner"));
			AIInput boss = Reselect();
			// Two throws: his opening throws may have taken the other two of the four things lying about.
			Throw(boss);
			Throw(boss);
		}

		[Fact]
		public void A_thrown_object_of_the_range_dependent_type_fades_out_after_its_hit()
		{
			Fight(2);
			// Only the things lying about, all of that type, are thrown.
			Object.Destroy(GameObject.FindWithTag("ObjectSpawner"));
			// Forces every ThrownObject present to rangeDependent before the boss picks one.
			foreach (Object o in Object.FindObjectsOfType(typeof(ThrownObject)))
				((ThrownObject)o).objectType = ThrownObject.ThrownObjectType.rangeDependent;
			ThrownObject thrown = Throw(Reselect());
			// The reference compares equal to null once Unity has destroyed the object, which has
			// to happen within 600 frames of the throw.
			Run.Until(() => thrown == null, 600);
		}

		[Fact]
		public void Fighters_stop_at_the_walls_and_at_each_other_long_into_the_fight_and_a_jump_of_the_opponent_lands()
		{
			Fight(1);
			AIInput ai = Run.Quiet();
			Transform player = GameObject.FindWithTag("Player").transform, enemy = GameObject.FindWithTag("Opponent").transform;
			// Walks left for 600 frames with the wall assertion passed along, so the player must
			// stay right of x = -19.7.
			Run.Walk(-1f, 600, () => Assert.True(player.position.x > -19.7f, "through the wall at " + player.position));
			Run.Walk(1f, 700, () => Assert.True(player.position.x < enemy.position.x - 0.7f, "through the opponent at " + player.position));
			// Walking right must end between 0.9 and 0.7 units left of the opponent: touching, not
			// passing.
			Assert.True(player.position.x > enemy.position.x - 0.9f);

			CharacterMeta meta = enemy.GetComponent<CharacterMeta>();
			// The jump must rise above 0.5. Once jump and fallover are allowed again, the opponent
			// must be back at y 0 to two decimals.
			ai.PressButton(GameButton.jump);
			Run.Until(() => enemy.position.y > 0.5f, 60);
			Run.Until(() => meta.IsAllowed(MoveType.jump) && meta.IsAllowed(MoveType.fallover), 120);
			Assert.Equal(0f, enemy.position.y, 2);
		}

		[Fact]
		public void Sinestros_crossbow_and_staff_bolts_hurt_the_player()
		{
			Fight(1);
			AIInput enemy = Run.Quiet();
			CharacterStats player = Stats("Player");
			// For construct2 and then construct3, health is read before the shot, and each shot
			// must lower it within 120 frames.
			foreach (GameButton construct in new[] { GameButton.construct2, GameButton.construct3 })
			{
				float health = player.health;
				enemy.PressButton(construct);
				Host.Step(30);
				enemy.PressButton(GameButton.useConstruct);
				Run.Until(() => player.health < health, 120);
			}
		}

		[Fact]
		public void A_gas_bottle_thrown_at_the_player_explodes()
		{
			Fight(2);
			// Hammond picks what he throws by the distance, the gas bottle among the middling things (4 to 7 away):
			// the player keeps within 6 of him.
			Transform player = GameObject.FindWithTag("Player").transform, enemy = GameObject.FindWithTag("Opponent").transform;
			Run.Until(() =>
			{
				// Each frame the player walks toward the boss while farther than 6 units away and
				// stands still otherwise, for up to 3000 frames, until a Gas Explosion clone
				// exists.
				Input.SetAxis("Horizontal", Vector3.Distance(player.position, enemy.position) > 6f ? Mathf.Sign(enemy.position.x - player.position.x) : 0f);
				return GameObject.Find("Gas Explosion(Clone)") != null;
			}, 3000);
			Input.SetAxis("Horizontal", 0);
		}
	}
}
