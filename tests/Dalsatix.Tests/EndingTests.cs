/*
 * The ending, played through the start's scene and typed input.
 */
using UnityEngine;
using Xunit;

namespace Dalsatix.Tests
{
	public class EndingTests
	{
		[Fact]
		public void TheGiantCarriesTheRidersThroughThreeDialoguesToTheFinAndTheTitle()
		{
			using (GameRun game = new GameRun().Start("EndingScene")) {
				// Run clears the captured output first, so intro holds only what these 9 seconds
				// printed, and the giant's walk and ENDING_1 both finish inside them.
				string intro = game.Run("wait 9");
				EndingBoss boss = GameRun.Find<EndingBoss>();
				MainCharacter character = GameRun.Find<MainCharacter>();
				Assert.Contains("The giant is carrying us.", intro);
				Assert.Contains("hidden: Avatar, Dialogue, Text", intro);
				// ENDING_1 is over before the walk ends and the blink into first person begins.
				Assert.DoesNotContain("shown: Fill", intro.Substring(intro.IndexOf("The giant is carrying us.")));
				// Past x = -6 the walk is under way, and both riders sit within 0.05 of their hand
				// anchors, so they move with the giant.
				Assert.True(boss.RootTr.position.x > -6);
				Assert.True((character.RootTr.position - boss.CharacterHandAnchor.position).magnitude < 0.05f);
				Assert.True((GameRun.Find<Tarsier>().RootTr.position - boss.TarsierHandAnchor.position).magnitude < 0.05f);

				string firstPerson = game.Run("wait 13");
				Assert.Contains("shown: Fill", firstPerson);
				Assert.Contains("We can see the whole land from up here.", firstPerson);
				// The main character's object is off while the view is first person.
				Assert.False(character.gameObject.activeSelf);

				string outro = game.Run("wait 20");
				Assert.Contains("Thank you, giant.", outro);
				Assert.Contains("Let us go home.", outro);
				Assert.Contains("shown: Fin", outro);
				Assert.Contains("scene: TitleScene", outro);
				// The scene name is checked as well as the printed line, so the load really
				// happened.
				Assert.Equal("TitleScene", Engine.SceneName);
				Assert.Empty(Engine.Errors);
			}
		}
	}
}
