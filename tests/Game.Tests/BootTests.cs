using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void Boot_goes_from_setup_through_init_and_reads_the_web_table()
		{
			Run.Boot();
			Run.Until(() => Run.Logged("LOAD LEVEL 2"));
			Assert.Equal("_Init", Application.loadedLevelName);
			Coroutine ready = LevelInitialization.WaitUntilReady();
			Run.Until(() => Object.FindObjectOfType(typeof(GUIFileLoader)) != null && ((GUIFileLoader)Object.FindObjectOfType(typeof(GUIFileLoader))).finished);
			Run.Until(() => ExternalSettings.GetSetting("setting_voiceover"));
			Assert.False(ExternalSettings.GetSetting("setting_unknown"));
		}
	}
}
