/*
 * Boots the game from its first scene and straight into a stage scene. It checks that startup
 * reaches the main menu and reads the external settings table, and that a scene started on its own
 * brings in init.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void Boot_goes_from_setup_through_init_to_the_main_menu_and_reads_the_web_table()
		{
			Run.Boot();
			Run.Until(() => Application.loadedLevelName == "_MainMenu");
			Assert.True(Run.Logged("LOAD LEVEL 2"));
			Run.UntilInitialized();
			Assert.True(ExternalSettings.GetSetting("setting_voiceover"));
			// A setting name missing from the table reads as false instead of failing.
			Assert.False(ExternalSettings.GetSetting("setting_unknown"));
			Host.Step(60);
			Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
		}

		[Fact]
		public void A_scene_started_without_init_loads_it()
		{
			Run.Boot("_LevelSelection");
			Run.Until(() => GameObject.FindWithTag("_Init") != null);
			Run.Until(() => ((GUIFileLoader)Object.FindObjectOfType(typeof(GUIFileLoader))).finished);
		}
	}
}
