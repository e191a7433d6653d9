/*
 * Stage 1, death and the game-over scene, and pause, played through the
 * start's scenes and typed input; then the rules they rest on: gaze lock-on, when the player is
 * hit, and when the next wave of statues starts.
 */
using Dalsatix.Start;
using UnityEngine;
using Xunit;

namespace Dalsatix.Tests
{
	public class Stage1Tests
	{
		/// <summary>
		/// The intro ends with the staff grabbed; the start trigger is then on and only waits for
		/// the gaze. Looking at it starts the first wave.
		/// </summary>
		private static GameRun playing(GameRun game)
		{
			// 19 s cover the intro; a lock-on needs between 1.4 and 1.7 s of gaze, so 2 s after
			// looking at StartTrigger the manager is Playing.
			game.Run("wait 19", "look StartTrigger", "wait 2");
			Assert.Equal(GameManager.State.Playing, GameRun.Find<GameManager>().GameState);
			return game;
		}

		/// <summary>
		/// Empty before the first wave starts.
		/// </summary>
		private static StatueEnemy[] statues()
		{
			return Object.FindObjectsOfType<StatueEnemy>();
		}

		[Fact]
		public void TheStaffIsTakenGazeBreaksEveryWaveAndStage2Follows()
		{
			using (GameRun game = new GameRun().Start("Stage1Scene")) {
				string intro = game.Run("wait 19");
				Assert.Contains("The door is closing behind us!", intro);
				Assert.Contains("Take the staff.", intro);
				// A destroyed Unity object converts to false, so the floating staff must be gone,
				// not just hidden.
				Assert.False(GameRun.Find<FloatingStaff>());
				Assert.True(GameRun.Find<Player>().Hands.Showing);
				Assert.Empty(statues());

				game.Run("look StartTrigger", "wait 2");
				Assert.Single(statues());
				string fight = game.Run("look Target", "wait 13");
				// Splitting on a sound name gives one more piece than there are occurrences, so
				// Length - 1 counts them: five attacks and five crumbles for the five statues.
				Assert.Equal(5, fight.Split("hs_se_pattack").Length - 1);
				Assert.Equal(5, fight.Split("statue_crumble").Length - 1);
				Assert.Contains("shown: StageClear", fight);
				// No hit sound: each statue was gazed down before it reached the player.
				Assert.DoesNotContain("hs_se_hit", fight);
				Assert.Equal(GameManager.Stage.Stage1, Persistence.ClearedStage);

				string outro = game.Run("wait 22");
				Assert.Contains("All the statues are broken.", outro);
				Assert.Contains("door_open", outro);
				Assert.Contains("The next door is open. Go on.", outro);
				Assert.Contains("scene: Stage2Scene", outro);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void AttacksToZeroHealthShowDefeatAndTheGameOverDoorsLeadBackOrToTheTitle()
		{
			using (GameRun game = playing(new GameRun().Start("Stage1Scene"))) {
				// With no gaze at a target, the first statue reaches the player within 5 s, and
				// one hit leaves Health at 3.
				string attack = game.Run("wait 5");
				Assert.Contains("sound: hs_se_hit", attack);
				Assert.Contains("shown: DamageDirection, DamageFlash", attack);
				Assert.Equal(3, GameRun.Find<Player>().Health);

				string defeat = game.Run("wait 17");
				Assert.Contains("statue_crumble", defeat);
				Assert.Contains("shown: Defeat", defeat);
				Assert.Equal(0, GameRun.Find<Player>().Health);
				Assert.Equal(GameManager.State.GameOver, GameRun.Find<GameManager>().GameState);
				// A defeat saves nothing, so the save still reads as a new game.
				Assert.True(Persistence.IsNewGame());

				Assert.Contains("scene: GameOverScene", game.Run("wait 12"));
				string retry = game.Run("look RetryTrigger", "wait 7");
				Assert.Contains("door_open", retry);
				Assert.Contains("scene: Stage1Scene", retry);
				Assert.Empty(Engine.Errors);
			}
			// A second run starts in GameOverScene itself to try the other door.
			using (GameRun game = new GameRun().Start("GameOverScene")) {
				string title = game.Run("wait 3", "look TitleTrigger", "wait 7");
				Assert.Contains("door_open", title);
				Assert.Contains("scene: TitleScene", title);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void PauseStopsTheStatuesSwipeOrEscapeResumesAndQuittingGoesToTheTitle()
		{
			using (GameRun game = playing(new GameRun().Start("Stage1Scene"))) {
				Assert.Contains("shown: Pause, PauseOverlay, PauseText", game.Run("pause"));
				Vector3 at = GameRun.Find<StatueEnemy>().transform.position;
				game.Run("wait 2");
				// timeScale 0 holds the statue where it stood when the game paused.
				Assert.Equal(0, Time.timeScale);
				Assert.True(at == GameRun.Find<StatueEnemy>().transform.position);

				// A right swipe resumes, and half a second later the statue has moved.
				Assert.Contains("hidden: Pause, PauseOverlay, PauseText", game.Run("swipe right", "wait 0.5"));
				Assert.False(GameRun.Find<GameManager>().Paused);
				Assert.False(at == GameRun.Find<StatueEnemy>().transform.position);

				// Escape while paused resumes the game rather than leaving.
				Assert.Contains("hidden: Pause", game.Run("pause", "key escape"));
				Assert.False(GameRun.Find<GameManager>().Paused);
				// Escape while playing leaves for the title within 2 s.
				Assert.Contains("scene: TitleScene", game.Run("key escape", "wait 2"));
				Assert.Empty(Engine.Errors);
			}
			using (GameRun game = playing(new GameRun().Start("Stage1Scene"))) {
				// A left swipe on the pause menu quits to the title, and timeScale is back at 1,
				// so the next scene does not start frozen.
				Assert.Contains("scene: TitleScene", game.Run("pause", "wait 1", "swipe left", "wait 2"));
				Assert.Equal(1, Time.timeScale);
			}
			// In stereo mode, pausing leaves for the title at once and shows no pause menu.
			using (GameRun game = playing(new GameRun().Saved(null, CameraManager.CameraType.Stereo).Start("Stage1Scene"))) {
				string stereo = game.Run("pause");
				Assert.Contains("scene: TitleScene", stereo);
				Assert.DoesNotContain("shown: Pause", stereo);
			}
		}

		[Fact]
		public void GazeActivatesOnlyAfterAnUnbrokenUnblockedLockOn()
		{
			using (GameRun game = new GameRun().Start("Stage1Scene")) {
				// Looking away after 1 s breaks the lock-on, and the 1 s after looking back is too
				// short for a fresh one, so the state is still Intro.
				game.Run("wait 19", "look StartTrigger", "wait 1", "look NextStageDoor", "wait 0.5", "look StartTrigger", "wait 1");
				Assert.Equal(GameManager.State.Intro, GameRun.Find<GameManager>().GameState);

				// A wall on the reticle layer between the eye and the trigger clears the lock-on.
				GameObject wall = Build.Obj("Wall", null, 0, 2.35f, 2);
				Build.Collider(wall, "BlockReticle", 0.3f);
				// Within 0.2 s of the wall appearing, the reticle drops its locked-on graphics.
				Assert.Contains("hidden: LockedOnReticle, LockOnFill", game.Run("wait 0.2"));
				Assert.False(GameRun.Find<UIReticle>().IsLockedOn);
				game.Run("wait 2");
				Assert.Equal(GameManager.State.Intro, GameRun.Find<GameManager>().GameState);
				Assert.Empty(statues());

				wall.SetActive(false);
				// With the wall gone, a fresh lock-on needs more than 1.4 s of unbroken gaze and
				// completes within 1.7 s: the target sound and Playing arrive only in the next 0.3
				// s.
				game.Run("wait 1.4");
				Assert.Equal(GameManager.State.Intro, GameRun.Find<GameManager>().GameState);
				Assert.Contains("hs_se_target", game.Run("wait 0.3"));
				Assert.Equal(GameManager.State.Playing, GameRun.Find<GameManager>().GameState);
			}
			using (GameRun game = new GameRun().Start("Stage1Scene")) {
				// Control taken away mid lock-on drops the selection, so it locks on afresh later.
				game.Run("wait 19", "look StartTrigger", "wait 1");
				Player player = GameRun.Find<Player>();
				player.ToThirdPerson();
				player.SetInteractable(true);
				// The gaze still rests on StartTrigger, so the fresh lock-on completes inside
				// these 3 s.
				game.Run("wait 3");
				Assert.Equal(GameManager.State.Playing, GameRun.Find<GameManager>().GameState);
			}
		}

		[Fact]
		public void HitsCountOnlyWhilePlayingAndAlive()
		{
			using (GameRun game = new GameRun().Start("Stage1Scene")) {
				game.Run("wait 19");
				Player player = GameRun.Find<Player>();
				player.Hit(Vector3.forward);
				// During the intro the state is not Playing, so the hit is ignored.
				Assert.Equal(Player.MAX_HEALTH, player.Health);

				game.Run("look StartTrigger", "wait 2", "pause");
				player.Hit(Vector3.forward);
				// While paused, a hit is ignored too.
				Assert.Equal(Player.MAX_HEALTH, player.Health);

				game.Run("resume", "swipe right");
				// Playing again: MAX_HEALTH hits take health to exactly 0 and end the game, and
				// the extra hit after that leaves it at 0.
				for (int i = 0; i < Player.MAX_HEALTH; i++) {
					player.Hit(Vector3.forward);
				}
				Assert.Equal(0, player.Health);
				Assert.Equal(GameManager.State.GameOver, GameRun.Find<GameManager>().GameState);
				player.Hit(Vector3.forward);
				Assert.Equal(0, player.Health);
				Assert.Contains("shown: Defeat", game.Run("wait 3"));
			}
		}

		[Fact]
		public void TheNextWaveStartsOnlyWhenEveryStatueOfTheWaveIsDead()
		{
			using (GameRun game = playing(new GameRun().Start("Stage1Scene"))) {
				// The first statue, then the first of wave two, which sends its second 2 s later.
				game.Run("look Target", "wait 3.5", "look NextStageDoor", "wait 2");
				// Only wave two's second statue is left, and no statue has reached the player yet.
				StatueEnemy second = Assert.Single(statues());
				Assert.Equal(Player.MAX_HEALTH, GameRun.Find<Player>().Health);

				// It reaches the player, attacks and crumbles: only then does wave three come.
				game.Run("wait 2.5");
				// 2.5 s later it is still the only statue, so wave three is waiting for it.
				Assert.Same(second, Assert.Single(statues()));
				game.Run("wait 4");
				// Destroyed after its attack, which cost one health; only now do wave three's
				// statues exist.
				Assert.False(second);
				Assert.Equal(Player.MAX_HEALTH - 1, GameRun.Find<Player>().Health);
				Assert.NotEmpty(statues());
			}
		}
	}
}
