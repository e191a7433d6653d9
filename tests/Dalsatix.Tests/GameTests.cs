/*
 * The rules the stages rest on: the shipped dialogue chains, saved progress and its defaults, and
 * how the phone's gyro turns the head.
 */
using Dalsatix.Start;
using UnityEngine;
using Xunit;

namespace Dalsatix.Tests
{
	public class GameTests
	{
		/// <summary>
		/// Fifteen chain keys, which the first test plays back to back in this order.
		/// </summary>
		private static readonly string[] CHAINS = {
			"ENTRANCE_INTRO", "ENTRANCE_TUTORIAL", "ENTRANCE_OUTRO", "STAGE1_INTRO1", "STAGE1_INTRO2",
			"STAGE1_OUTRO1", "STAGE1_OUTRO2", "STAGE2_INTRO", "STAGE2_OUTRO", "STAGE3_INTRO",
			"STAGE3_OUTRO1", "STAGE3_OUTRO2", "ENDING_1", "ENDING_2", "ENDING_3",
		};

		[Fact]
		public void EveryDialogueChainTheGamePlaysIsShipped()
		{
			using (GameRun game = new GameRun().Start("EntranceScene")) {
				game.Run("wait 0.1");
				int finished = 0;
				System.Action next = null;
				// finished starts at 0 and CHAINS[0] is started by hand, so the first callback
				// starts CHAINS[1]; after the fifteenth chain ends, finished is 15, equal to
				// CHAINS.Length, and no further chain is started.
				next = () => {
					if (++finished < CHAINS.Length) {
						DialogueManager.Instance.PlayDialogueChain(CHAINS[finished], next);
					}
				};
				DialogueManager.Instance.PlayDialogueChain(CHAINS[0], next);
				// 120 seconds must cover all fifteen chains, or finished stays short of
				// CHAINS.Length.
				string shown = game.Run("wait 120");
				Assert.Equal(CHAINS.Length, finished);
				Assert.Contains("Text: \"Take the staff.\"", shown);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ClearingAStageKeepsTheFurthestAndANewGameSavesAny()
		{
			// Each case is (saved before the run, stage cleared now, stage stored after). A null
			// save is a new game, which stores whatever is cleared, even Stage2; otherwise the
			// later stage is kept, so Stage2 saved and Stage1 cleared keeps Stage2.
			var cases = new (GameManager.Stage? saved, GameManager.Stage cleared, GameManager.Stage kept)[] {
				(null, GameManager.Stage.Entrance, GameManager.Stage.Entrance),
				(null, GameManager.Stage.Stage2, GameManager.Stage.Stage2),
				(GameManager.Stage.Entrance, GameManager.Stage.Stage1, GameManager.Stage.Stage1),
				(GameManager.Stage.Stage2, GameManager.Stage.Stage1, GameManager.Stage.Stage2),
				(GameManager.Stage.Stage2, GameManager.Stage.Stage2, GameManager.Stage.Stage2),
			};
			foreach (var c in cases) {
				using (GameRun game = new GameRun().Saved(c.saved).Start("EntranceScene")) {
					GameManager gm = GameRun.Find<GameManager>();
					Build.Set(gm, "stage", c.cleared);
					gm.SaveClearedStage();
					Assert.False(Persistence.IsNewGame());
					Assert.Equal(c.kept, Persistence.ClearedStage);
				}
			}
		}

		[Fact]
		public void ANewPlayerIsMonoAtTheEntranceAndChoicesAreKept()
		{
			using (new GameRun()) {
				Assert.Equal(CameraManager.CameraType.Mono, Persistence.CameraType);
				Assert.Equal(GameManager.Stage.Entrance, Persistence.ClearedStage);
				Assert.True(Persistence.IsNewGame());

				Persistence.CameraType = CameraManager.CameraType.Stereo;
				Persistence.ClearedStage = GameManager.Stage.Stage3;
				// The prefs path GameRun put in the environment is still set, so the values below
				// are read back from that file after the reset.
				Engine.Reset();
				Assert.Equal(CameraManager.CameraType.Stereo, Persistence.CameraType);
				Assert.Equal(GameManager.Stage.Stage3, Persistence.ClearedStage);
				Assert.False(Persistence.IsNewGame());
			}
		}

		[Fact]
		public void APhoneHeldUpLooksAheadFromTheHeadingAtCalibration()
		{
			// Device attitudes, right-handed: a quarter turn about x stands a flat phone up before
			// the eyes, and a quarter turn clockwise about up then faces it right.
			float s = (float)System.Math.Sqrt(0.5);
			// A quarter turn about x: (sin 45°, 0, 0, cos 45°), with s = √0.5 ≈ 0.7071.
			Quaternion upright = new Quaternion(s, 0, 0, s);
			using (GameRun game = new GameRun().Start("EntranceScene")) {
				// The first reading is taken as the reference heading, so a phone turned right
				// still looks straight ahead, to within 1 degree.
				Engine.SetGyro(new Quaternion(0, 0, -s, s) * upright);
				game.Run("wait 0.5");
				Transform head = GameRun.Find<CameraManager>().CamTr;
				Assert.InRange(Vector3.Angle(Vector3.forward, head.localRotation * Vector3.forward), 0, 1);

				// Upright is a quarter turn to the left of the calibrated heading, so the head now
				// faces -x.
				Engine.SetGyro(upright);
				game.Run("wait 0.1");
				Assert.InRange(Vector3.Angle(new Vector3(-1, 0, 0), head.localRotation * Vector3.forward), 0, 1);
			}
		}
	}
}
