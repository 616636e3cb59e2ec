using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Parts the stages hold beside the fight: the fighters' voices, the falling rock, the flown round's chain wrap.</summary>
	public class PartsTests
	{
		/// <summary>Runs the stage's match into the fight of the round given.</summary>
		static void Fight(int stage, int round)
		{
			Run.ToFight(stage);
			Run.ToRound(round);
			Run.Until(() => CombatPhase.inProgress, 3000);
		}

		static void Press(string button)
		{
			Input.SetButton(button, true);
			Host.Step(3);
			Input.SetButton(button, false);
			Host.Step();
		}

		[Fact]
		public void A_dropped_rock_fells_the_player_with_a_voice_a_blast_hurts_and_a_flown_chain_holds_until_hacked_apart()
		{
			Fight(2, 1);
			GameObject player = GameObject.FindWithTag("Player"), hammond = GameObject.FindWithTag("Opponent");
			Run.Quiet();
			// The camera's swing into the fight hands the controls back at its end.
			Host.Step(90);
			hammond.GetComponent<AIInput>().PressButton(GameButton.construct1);
			Host.Step(30);
			hammond.GetComponent<AIInput>().PressButton(GameButton.construct2);
			Host.Step(30);
			hammond.GetComponent<AIInput>().PressButton(GameButton.useConstruct);
			Run.Until(() => Object.FindObjectOfType(typeof(RockProjectile)) != null, 120);
			Transform rock = ((RockProjectile)Object.FindObjectOfType(typeof(RockProjectile))).transform;
			float height = rock.position.y;
			Host.Step(10);
			Assert.True(rock.position.y < height);
			Assert.False(player.GetComponent<CharacterMeta>().IsAllowed(MoveType.move));
			Run.Until(() => GameObject.Find("Broken Rock(Clone)") != null, 120);
			Assert.True(player.GetComponent<CharacterStats>().health < 100f);
			Run.Until(() => Run.Logged("[Audio] play sfx_hammondobjectimpact"), 10);
			Run.Until(() => Run.Logged("[Audio] play sfx_player_fallover"), 60);

			Run.Until(() => player.GetComponent<CharacterMeta>().IsAllowed(MoveType.useConstruct), 300);
			Press("Use");
			Run.Until(() => Run.Logged("[Audio] play sfx_hammond_hurt_"), 180);

			// Stage 2's third round is flown: the chain wraps the opponent's neck instead of dragging a ball.
			Fight(1, 3);
			GameObject sinestro = GameObject.FindWithTag("Opponent");
			// He is quiet, so that no shot of his interrupts the throw (his freeze still ends in his own break-free),
			// and the player flies up to him: from the landing spot, 13 away, the chain's arc passes over his head.
			Run.Quiet();
			Transform flier = GameObject.FindWithTag("Player").transform;
			Input.SetAxis("Horizontal", 1f);
			Run.Until(() => sinestro.transform.position.x - flier.position.x < 6f, 300);
			Input.SetAxis("Horizontal", 0f);
			CharacterCombatController combat = sinestro.GetComponent<CharacterCombatController>();
			Press("Construct5");
			Press("Use");
			Run.Until(() => combat.isFrozen, 240);
			ChainWrapAttachment wrap = (ChainWrapAttachment)Object.FindObjectOfType(typeof(ChainWrapAttachment));
			Assert.True(Vector3.Distance(sinestro.GetComponent<TargetLocator>().neck.position, wrap.transform.position) < 0.01f);
			// Its own break-free hacks the chain apart: the joints go, and the hold with them.
			Run.Until(() => !combat.isFrozen, 300);
			Assert.Empty(wrap.GetComponentsInChildren<HingeJoint>());
		}
	}
}
