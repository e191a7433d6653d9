/*
 * The entrance, played through the start's scene and typed input.
 */
using Xunit;

namespace Dalsatix.Tests
{
	public class EntranceTests
	{
		[Fact]
		public void GazingAtTheTriggersPlaysTheIntroAndGoesOnToStage1()
		{
			using (GameRun game = new GameRun().Start("EntranceScene")) {
				string waiting = game.Run("wait 3");
				// Three seconds with no gaze bring no footsteps, so the intro waits for
				// IntroTrigger.
				Assert.DoesNotContain("footsteps", waiting);

				string intro = game.Run("look IntroTrigger", "wait 20");
				Assert.Contains("Here is the entrance", intro);
				Assert.Contains("Hold the reticle on the glowing marker", intro);
				Assert.Contains("shown: Reticle", intro);
				// The intro and tutorial save nothing; only the gaze at NextStageTrigger records
				// Entrance as cleared.
				Assert.True(Persistence.IsNewGame());

				string outro = game.Run("look NextStageTrigger", "wait 14");
				Assert.Equal(GameManager.Stage.Entrance, Persistence.ClearedStage);
				Assert.Contains("The way is open.", outro);
				Assert.Contains("scene: Stage1Scene", outro);
				Assert.Empty(UnityEngine.Engine.Errors);
			}
		}
	}
}
