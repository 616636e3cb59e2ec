/*
 * Checks the fighters on a stage: spawning at the round's places, input mapped to game buttons,
 * walking, sidesteps, jumps, falls, crossfaded animation, prevented moves, the opponent's approach
 * and the input debug bar. Before running the match into the fight, the fight helper clears the
 * axes and the jump button so held input from an earlier test does not carry over. It then waits
 * until the player has control and the fight camera runs, and tests hold simulated input for set
 * frame counts and read transforms, animation states and recorded GUI draws.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The fighters of a stage, reached through the match's phases: spawning, input, movement,
	/// animation, the AI's moves and the input debug bar.
	/// </summary>
	public class FighterTests
	{
		/// <summary>
		/// Looked up by tag on every access, so these return null before the spawn and the current
		/// objects after it.
		/// </summary>
		static GameObject player { get { return GameObject.FindWithTag("Player"); } }
		static GameObject opponent { get { return GameObject.FindWithTag("Opponent"); } }

		static void Fight(int stage)
		{
			Input.SetAxis("Horizontal", 0);
			Input.SetAxis("Vertical", 0);
			Input.SetButton("Jump", false);
			Run.ToFight(stage);
			// Until the fighters have their controls and the fight camera, which waits for the level, runs.
			CameraControl control = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
			// The null check comes first because the player exists only after the spawn; the wait
			// is up to 1200 frames.
			Run.Until(() => player != null && player.GetComponent<Character>().controlAllowed && control.mainScript.enabled, 1200);
		}

		static void Hold(string axis, float value, int frames)
		{
			Input.SetAxis(axis, value);
			Host.Step(frames);
			// Steps no frame after the release, so it takes effect on the caller's next step.
			Input.SetAxis(axis, 0);
		}

		static Animation Clips(GameObject fighter) { return fighter.GetComponentInChildren<Animation>(); }

		[Fact]
		public void Spawn_puts_both_fighters_at_the_rounds_places_facing_each_other_with_shadows()
		{
			// Booted straight into the stage, there are no fighters yet; one step spawns them at
			// round 1's positions.
			Run.Boot(Scenes.stages[1]);
			Assert.Null(player);
			Host.Step();
			RoundSettings rounds = GameObject.FindWithTag("RoundSettings").GetComponent<RoundSettings>();
			Assert.Equal(1, rounds.roundNumber);
			Assert.Equal(rounds.GetPlayerPositionForRound().position, player.transform.position);
			Assert.Equal(rounds.GetEnemyPositionForRound().position, opponent.transform.position);
			Assert.Equal("Sinestro(Clone)", opponent.name);
			// A positive dot product of each forward with the direction to the other fighter means
			// they face each other.
			Assert.True(Vector3.Dot(player.transform.forward, opponent.transform.position - player.transform.position) > 0);
			Assert.True(Vector3.Dot(opponent.transform.forward, player.transform.position - opponent.transform.position) > 0);
			Assert.Same(player, CombatPhase.instance.player);
			Assert.Same(opponent, CombatPhase.instance.enemy);
			CharacterShadowSystem shadows = GameObject.FindWithTag("CharacterShadows").GetComponent<CharacterShadowSystem>();
			Assert.Same(player, shadows.playerShadow.target);
			// The enemy shadow is read after one more step and must match the opponent's x to 3
			// decimals.
			Host.Step();
			Vector3 shadow = shadows.enemyShadow.shadow.transform.position;
			Assert.Equal(opponent.transform.position.x, shadow.x, 3);
		}

		[Fact]
		public void Player_input_maps_axes_and_buttons_to_game_buttons_with_edges_and_blocking()
		{
			Fight(0);
			CharacterGameController input = player.GetComponent<CharacterGameController>();
			Input.SetAxis("Horizontal", 1);
			Input.SetButton("Jump", true);
			// On the first held frame jump reads as down; on the second it is held but no longer
			// down.
			Host.Step();
			Assert.True(input.GetButton(GameButton.right));
			Assert.False(input.GetButton(GameButton.left));
			Assert.True(input.GetButtonDown(GameButton.jump));
			Host.Step();
			Assert.True(input.GetButton(GameButton.jump));
			Assert.False(input.GetButtonDown(GameButton.jump));
			Assert.True(input.GetAnalogInput().x > 0f);
			// Blocking jump while the key is still down makes it read as released next frame, with
			// an up edge.
			input.BlockButton(GameButton.jump);
			Host.Step();
			Assert.False(input.GetButton(GameButton.jump));
			Assert.True(input.GetButtonUp(GameButton.jump));
			input.UnblockButton(GameButton.jump);
			Input.SetButton("Jump", false);
			Input.SetAxis("Horizontal", 0);
			Host.Step();
			Assert.False(input.GetButton(GameButton.right));
		}

		[Fact]
		public void Holding_horizontal_walks_toward_the_opponent_and_back_more_slowly()
		{
			Fight(0);
			// The opponent stands still: its attacks would stop the walk.
			opponent.GetComponent<AIBrain>().enabled = false;
			float x0 = player.transform.position.x;
			Hold("Horizontal", 1, 60);
			float forward = player.transform.position.x - x0;
			// Sixty frames forward must cover more than 1.5 units, facing +x and staying on z = 0;
			// the fighter state is shown on failure.
			Assert.True(forward > 1.5f, Scenes.FighterState("Player"));
			Assert.True(player.transform.forward.x > 0.99f);
			Assert.Equal(0f, player.transform.position.z, 3);
			Host.Step(30);
			float x1 = player.transform.position.x;
			Hold("Horizontal", -1, 60);
			float back = x1 - player.transform.position.x;
			// Walking back is slower: over the same 60 frames it must cover more than 1 unit yet
			// less than the forward distance.
			Assert.True(back > 1f && back < forward, forward + " forward, " + back + " back");
		}

		[Fact]
		public void Movement_crossfades_idle_to_walk_to_run_and_back_to_idle()
		{
			Fight(0);
			Animation clips = Clips(player);
			Assert.True(clips.IsPlaying("idle"));
			Input.SetAxis("Horizontal", 1);
			Run.Until(() => clips.IsPlaying("walk"), 30);
			Assert.Equal(CharacterMovementAnimation.MovementType.walk, player.GetComponent<Character>().movementAnimation.movementType);
			// Mid-crossfade, idle still plays, at a weight below 1, while walk plays.
			Assert.True(clips.IsPlaying("idle") && clips["idle"].weight < 1f);
			// Walk gives way to run at full weight, and releasing the axis returns to idle at full
			// weight with run stopped.
			Run.Until(() => clips.IsPlaying("run") && clips["run"].weight == 1f && !clips.IsPlaying("walk"), 60);
			Input.SetAxis("Horizontal", 0);
			Run.Until(() => clips.IsPlaying("idle") && clips["idle"].weight == 1f && !clips.IsPlaying("run"), 120);
		}

		[Fact]
		public void Jump_plays_prejump_then_rises_and_lands()
		{
			Fight(0);
			Character c = player.GetComponent<Character>();
			Animation clips = Clips(player);
			Input.SetButton("Jump", true);
			Host.Step();
			Input.SetButton("Jump", false);
			// prejump starts on the press frame, and jump stays prevented until the landing.
			Assert.True(clips.IsPlaying("prejump"));
			Assert.False(c.meta.IsAllowed(MoveType.jump));
			float top = 0f;
			// top tracks the highest y across both waits; the jump must peak above 1.5 and land at
			// y 0 to two decimals.
			Run.Until(() => { top = Mathf.Max(top, player.transform.position.y); return !c.groundedChecker.isGrounded; }, 30);
			Run.Until(() => { top = Mathf.Max(top, player.transform.position.y); return clips.IsPlaying("land"); }, 120);
			Assert.True(top > 1.5f, "top " + top);
			Assert.Equal(0f, player.transform.position.y, 2);
			Run.Until(() => c.meta.IsAllowed(MoveType.jump), 30);
		}

		[Fact]
		public void After_standing_a_while_a_fighter_off_the_ground_falls_from_rest()
		{
			Fight(0);
			opponent.GetComponent<AIBrain>().enabled = false;
			// After 300 frames standing, the player is lifted 3 units and must still be above 2.5
			// ten frames later, so the fall starts from rest; it must reach the ground within 120.
			Host.Step(300);
			// As off a ledge.
			player.transform.position += Vector3.up * 3f;
			Host.Step(10);
			Assert.True(player.transform.position.y > 2.5f, Scenes.FighterState("Player"));
			Run.Until(() => player.transform.position.y < 0.01f, 120);
		}

		[Fact]
		public void Vertical_sidesteps_along_the_depth_axis()
		{
			Fight(0);
			Vector3 start = player.transform.position;
			// Vertical 1 plays stepLeft and prevents move during the step; the step must carry the
			// fighter more than 1 along z with under 0.3 drift in x.
			Input.SetAxis("Vertical", 1);
			Host.Step(2);
			Assert.True(Clips(player).IsPlaying("stepLeft"));
			Assert.False(player.GetComponent<Character>().meta.IsAllowed(MoveType.move));
			Input.SetAxis("Vertical", 0);
			Host.Step(30);
			Vector3 moved = player.transform.position - start;
			Assert.True(moved.z > 1f, moved.ToString());
			Assert.True(Mathf.Abs(moved.x) < 0.3f, moved.ToString());
			Assert.True(player.GetComponent<Character>().meta.IsAllowed(MoveType.move));
		}

		[Fact]
		public void A_prevented_move_keeps_the_fighter_put_until_allowed()
		{
			Fight(0);
			CharacterMeta meta = player.GetComponent<Character>().meta;
			// Prevented twice, move needs two Allow calls: after one the fighter stays put, after
			// the second it walks more than 0.5.
			meta.Prevent(MoveType.move);
			meta.Prevent(MoveType.move);
			Vector3 start = player.transform.position;
			Hold("Horizontal", 1, 30);
			Assert.Equal(start, player.transform.position);
			meta.Allow(MoveType.move);
			Hold("Horizontal", 1, 30);
			Assert.Equal(start, player.transform.position);
			meta.Allow(MoveType.move);
			Hold("Horizontal", 1, 30);
			Assert.True(player.transform.position.x > start.x + 0.5f);
		}

		[Fact]
		public void The_opponent_closes_to_its_constructs_preferred_range()
		{
			Fight(0);
			CharacterCombatController combat = opponent.GetComponent<CharacterCombatController>();
			float start = Vector3.Distance(player.transform.position, opponent.transform.position);
			bool ran = false;
			Run.Until(() =>
			{
				ran |= Clips(opponent).IsPlaying("run");
				ConstructSlot slot = combat.activeConstructSlot;
				float d = Vector3.Distance(player.transform.position, opponent.transform.position);
				// Accepts 80% to 120% of the active slot's preferred range, with 0.2 slack each
				// way; for example, a range of 5 gives 3.8 to 6.2.
				return slot != null && d <= 1.2f * slot.preferredRange + 0.2f && d >= 0.8f * slot.preferredRange - 0.2f;
			}, 400);
			// The opponent must have played run at some point and ended more than 1 unit closer
			// than at the start.
			Assert.True(ran);
			Assert.True(Vector3.Distance(player.transform.position, opponent.transform.position) < start - 1f);
		}

		[Fact]
		public void The_input_debug_bar_lights_the_held_buttons()
		{
			// The variable is set only across the fight helper's call and cleared after it, yet
			// the bar still draws, so it is read while the fight starts.
			System.Environment.SetEnvironmentVariable("GAME_INPUT_BAR", "on");
			Fight(0);
			System.Environment.SetEnvironmentVariable("GAME_INPUT_BAR", null);
			Input.SetButton("Jump", true);
			Host.Step(2);
			Input.SetButton("Jump", false);
			GUIDraw jump = GUI.draws.Find(d => d.text == "jump");
			GUIDraw block = GUI.draws.Find(d => d.text == "block");
			Assert.NotNull(jump);
			// There is one label per GameButton value. The null-coalescing guard matters because
			// Enum.IsDefined throws on a null text.
			Assert.Equal(System.Enum.GetValues(typeof(GameButton)).Length, GUI.draws.FindAll(d => d.kind == "Label" && System.Enum.IsDefined(typeof(GameButton), d.text ?? "")).Count);
			// A cell is the textured, non-label draw sharing its label's rect; green above 0.5
			// means held, below 0.1 means not.
			GUIDraw jumpCell = GUI.draws.Find(d => d.texture != null && d.rect.Equals(jump.rect) && d.kind != "Label");
			GUIDraw blockCell = GUI.draws.Find(d => d.texture != null && d.rect.Equals(block.rect) && d.kind != "Label");
			Assert.True(jumpCell.color.g > 0.5f);
			Assert.True(blockCell.color.g < 0.1f);
		}

	}
}
