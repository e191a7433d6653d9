/*
 * The title, display mode, stage select, licence screen and countdown, played through
 * the start's scenes and typed input.
 */
using System.Linq;
using Dalsatix.Start;
using UnityEngine;
using Xunit;

namespace Dalsatix.Tests
{
	public class TitleTests
	{
		private static string toMainMenu(GameRun game)
		{
			// The tap prompt appears between 2.5 and 3.5 s, so 3.5 s lets the logo be clicked, and
			// the menu is open 1.5 s later.
			return game.Start("TitleScene").Run("wait 3.5", "click Logo", "wait 1.5");
		}

		[Fact]
		public void TitleFadesInPlaysMusicAndTheTapOpensTheMainMenu()
		{
			using (GameRun game = new GameRun()) {
				string title = game.Start("TitleScene").Run("wait 2.5");
				Assert.Contains("sound: hs_bgm_title", title);
				Assert.Contains("hidden: ScreenFader", title);
				// TapToStart is not printed at all in the first 2.5 s.
				Assert.DoesNotContain("TapToStart", title);

				string prompt = game.Run("wait 1");
				Assert.Contains("shown: TapToStart", prompt);

				string menu = game.Run("click Logo", "wait 1.5");
				Assert.Contains("sound: hs_se_titlestart", menu);
				Assert.Contains("shown: License, Mono, MonoMark, StageSelect, Stereo", menu);
				Assert.Contains("hidden: Logo, TapToStart", menu);
				Assert.False(game.Session.Quit);
			}
		}

		[Fact]
		public void EscapeQuitsOnTheLogoAndOnTheModeMenu()
		{
			using (GameRun game = new GameRun()) {
				// Escape on the logo quits at once, before the menu is open.
				Assert.True(game.Start("TitleScene").Run("key escape") != null && game.Session.Quit);
			}
			using (GameRun game = new GameRun()) {
				toMainMenu(game);
				game.Run("key escape");
				Assert.True(game.Session.Quit);
			}
		}

		[Fact]
		public void DisplayModeIsSavedAndFollowedByTitleCameraAndUI()
		{
			using (GameRun game = new GameRun()) {
				toMainMenu(game);
				game.Run("click Stereo");
				Assert.Equal(CameraManager.CameraType.Stereo, Persistence.CameraType);

				// The title started again in the same run reads the saved Stereo mode, so the menu
				// marks Stereo and not Mono.
				string again = game.Start("TitleScene").Run("wait 3.5", "click Logo", "wait 1.5");
				Assert.Contains("StereoMark", again);
				Assert.DoesNotContain("MonoMark", again);

				game.Start("EntranceScene").Run("wait 0.5");
				Transform head = GameRun.Find<CameraManager>().CamTr;
				// Stereo gives the head two child cameras, LeftEye then RightEye, in that order.
				Assert.Equal(new[] { "LeftEye", "RightEye" }, head.GetComponentsInChildren<Camera>().Select(c => c.name));
				// The dialogue stays at y = -120 in stereo; in mono it is scaled by
				// UIMonoModeEnlarger.MOD, as the second run checks.
				Assert.Equal(-120f, GameRun.Find<UIGameHUD>().Dialogue.GetComponent<RectTransform>().anchoredPosition.y, 3);
			}
			using (GameRun game = new GameRun().Saved(null, CameraManager.CameraType.Mono).Start("EntranceScene")) {
				game.Run("wait 0.5");
				Assert.Single(GameRun.Find<CameraManager>().CamTr.GetComponentsInChildren<Camera>());
				Assert.Equal(-120f * UIMonoModeEnlarger.MOD, GameRun.Find<UIGameHUD>().Dialogue.GetComponent<RectTransform>().anchoredPosition.y, 3);
			}
		}

		[Fact]
		public void StageSelectPicksAnUnlockedStageAndReturns()
		{
			using (GameRun game = new GameRun().Saved(GameManager.Stage.Stage1)) {
				toMainMenu(game);
				string select = game.Run("click StageSelect");
				Assert.Contains("shown: Back, Entrance, Stage1, Stage2, Start", select);
				Assert.Contains("sound: hs_se_target\n", select);

				game.Run("toggle Stage2");
				// Toggling Stage2 sets Countdown.NextStage at once, before Start is clicked.
				Assert.Equal(GameManager.Stage.Stage2, Countdown.NextStage);
				Assert.Contains("shown: License, Mono, MonoMark, StageSelect, Stereo", game.Run("click Back"));
				game.Run("click StageSelect");
				// Escape in stage select closes it rather than quitting.
				Assert.Contains("hidden: Back, Entrance, Stage1, Stage2, Start", game.Run("key escape"));
				Assert.False(game.Session.Quit);
			}
		}

		[Fact]
		public void SavedProgressUnlocksTheStages()
		{
			// Clearing a stage unlocks the next one, so a saved Stage1 shows up to Stage2; Stage3
			// is the last and adds none.
			var cases = new (GameManager.Stage? cleared, string shown)[] {
				(null, "Entrance"),
				(GameManager.Stage.Entrance, "Entrance, Stage1"),
				(GameManager.Stage.Stage1, "Entrance, Stage1, Stage2"),
				(GameManager.Stage.Stage2, "Entrance, Stage1, Stage2, Stage3"),
				(GameManager.Stage.Stage3, "Entrance, Stage1, Stage2, Stage3"),
			};
			foreach (var c in cases) {
				using (GameRun game = new GameRun().Saved(c.cleared)) {
					toMainMenu(game);
					Assert.Contains("shown: Back, " + c.shown + ", Start\n", game.Run("click StageSelect"));
					// Opening stage select leaves the next stage at Entrance, whatever is
					// unlocked.
					Assert.Equal(GameManager.Stage.Entrance, Countdown.NextStage);
				}
			}
		}

		[Fact]
		public void LicenseScreenOpensAndReturnsByButtonOrEscape()
		{
			using (GameRun game = new GameRun()) {
				toMainMenu(game);
				// Both ways back are tried in turn in one run, so the menu must be fully restored
				// after the first.
				foreach (string back in new[] { "click Back", "key escape" }) {
					Assert.Contains("LicenseText", game.Run("click License", "wait 1"));
					string returned = game.Run(back, "wait 1");
					Assert.Contains("hidden: Back, LicenseText", returned);
					Assert.Contains("shown: License, Mono", returned);
				}
				Assert.False(game.Session.Quit);
			}
		}

		[Fact]
		public void StartCountsDownAndLoadsThePickedStage()
		{
			using (GameRun game = new GameRun().Saved(GameManager.Stage.Entrance)) {
				toMainMenu(game);
				// Stage1 can be picked because Entrance was saved as cleared.
				string start = game.Run("click StageSelect", "toggle Stage1", "click Start", "wait 1");
				Assert.Contains("scene: CountdownScene", start);

				string countdown = game.Run("wait 6");
				// frame 3 may be printed while the countdown scene loads, so both outputs are
				// searched.
				Assert.Contains("CountdownNumber: frame 3\n", countdown + start);
				int two = countdown.IndexOf("frame 2"), one = countdown.IndexOf("frame 1"), zero = countdown.IndexOf("frame 0");
				// IndexOf gives -1 for a missing frame, so 0 < two also fails if frame 2 never
				// shows; the rest checks that the frames fall in order.
				Assert.True(0 < two && two < one && one < zero);
				Assert.Contains("scene: Stage1Scene", countdown);
				Assert.Equal("Stage1Scene", Engine.SceneName);
			}
		}
	}
}
