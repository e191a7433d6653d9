/*
 * Stage 2 (gargoyles) and stage 3 (the giant), played through the start's scenes
 * and typed input, then the rules they rest on: one gargoyle attacks at a time, one with no other
 * free node keeps its own, the giant drops one rock per destroyed target plus one and only where
 * its path allows, and it walks on after damage only while the game is playing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalsatix.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dalsatix.Tests
{
	public class Stage2Tests
	{
		/// <summary>
		/// Plays the intro and gazes at the start trigger, which starts the gameplay.
		/// </summary>
		private static string toGameplay(GameRun game, string scene)
		{
			string intro = game.Start(scene).Run("wait 13", "look StartTrigger", "wait 2");
			Assert.Equal(GameManager.State.Playing, GameRun.Find<GameManager>().GameState);
			return intro;
		}

		private static int count(string text, string word)
		{
			return (text.Length - text.Replace(word, "").Length) / word.Length;
		}

		[Fact]
		public void GazingAtTheGargoylesKillsThemAndGoesOnToStage3()
		{
			using (GameRun game = new GameRun()) {
				string intro = toGameplay(game, "Stage2Scene");
				Assert.Contains("Gargoyles sleep in this hall.", intro);
				Assert.Equal(3, count(intro, "gargoyle_activate"));

				string play = game.Run("look Target", "wait 28");
				Assert.Contains("gargoyle_leap", play);
				Assert.Equal(3, count(play, "gargoyle_crumble"));
				Assert.Contains("shown: StageClear", play);
				Assert.Equal(GameManager.Stage.Stage2, Persistence.ClearedStage);
				Assert.Contains("The gargoyles are gone.", play);
				Assert.Contains("scene: Stage3Scene", play);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void BreakingEveryTargetKillsTheGiantAndGoesToTheEnding()
		{
			using (GameRun game = new GameRun()) {
				string intro = toGameplay(game, "Stage3Scene");
				Assert.Contains("A giant guards this hall.", intro);
				Assert.Contains("giant_roar", intro);

				string play = game.Run("look ArmTarget", "wait 12", "look LegTarget", "wait 12", "look BackTarget", "wait 8");
				Assert.Equal(3, count(play, "target_break"));
				Assert.Contains("Every target is broken. The giant stops.", play);
				Assert.Contains("giant_kneel", play);
				Assert.Equal(GameManager.Stage.Stage3, Persistence.ClearedStage);

				string outro = game.Run("wait 8");
				Assert.Contains("The giant kneels and lets us climb on.", outro);
				Assert.Contains("scene: EndingScene", outro);
				Assert.Equal("EndingScene", Engine.SceneName);
				Assert.Empty(Engine.Errors);
			}
		}

		/// <summary>
		/// With every gargoyle sure to attack once it may, they still attack one at a time; while
		/// the player looks away, up and behind, the attacker is shown by the position indicator
		/// turned to its heading, each attack costs health, and the attacker retreats so that
		/// another can attack.
		/// </summary>
		[Fact]
		public void OnlyOneGargoyleAttacksAtATime()
		{
			using (GameRun game = new GameRun()) {
				toGameplay(game, "Stage2Scene");
				GargoyleEnemy[] gargoyles = Object.FindObjectsOfType<GargoyleEnemy>();
				foreach (GargoyleEnemy g in gargoyles) {
					Build.Set(g, "StackingAttackChance", 100);
				}
				Transform cam = CameraManager.Instance.CamTr;
				Build.Obj("Sky", null, cam.position.x - 5, cam.position.y + 12, cam.position.z - 5);
				StringBuilder shown = new StringBuilder(game.Run("look Sky"));
				int attacks = 0, before = 0;
				for (int frame = 0; frame < 60 * 25; frame++) {
					shown.Append(game.Run("wait 0.0167"));
					int attacking = gargoyles.Count(g => g.IsInAttackState);
					Assert.True(attacking <= 1, "attackers: " + attacking);
					Image outer = Object.FindObjectsOfType<Image>().FirstOrDefault(i => i.name == "EnemyPositionOuter" && i.enabled);
					if (outer) {
						Vector3 heading = cam.forward, toAttacker = gargoyles.Single(g => g.IsInAttackState).transform.position - cam.position;
						heading.y = toAttacker.y = 0;
						float angle = Vector3.Angle(heading, toAttacker);
						angle = Vector3.Cross(heading, toAttacker).y > 0 ? 360 - angle : angle;
						Assert.Equal(angle, outer.transform.parent.parent.localRotation.eulerAngles.z, 0.5f);
					}
					if (attacking > before) {
						attacks++;
					}
					before = attacking;
				}
				Assert.True(attacks >= 2, "attacks: " + attacks);
				Assert.True(GameRun.Find<Player>().Health < Player.MAX_HEALTH);
				Assert.Contains("shown: EnemyAlert, EnemyPositionOuter", shown.ToString());
				Assert.Empty(Engine.Errors);
			}
		}

		/// <summary>
		/// Once every other node in reach is taken, a gargoyle keeps its own node and goes on
		/// leaping and attacking from there.
		/// </summary>
		[Fact]
		public void AGargoyleWithNoOtherFreeNodeInReachKeepsItsOwn()
		{
			using (GameRun game = new GameRun()) {
				toGameplay(game, "Stage2Scene");
				GargoylePathNode[] nodes = Object.FindObjectsOfType<GargoylePathNode>();
				game.Run("wait 4");
				Assert.Equal(3, nodes.Count(n => n.Occupied));
				foreach (GargoylePathNode n in nodes) {
					n.Occupied = true;
				}
				string play = game.Run("wait 15");
				Assert.Contains("gargoyle_leap", play);
				Assert.Contains("gargoyle_flapping", play);
				Assert.Empty(Engine.Errors);
			}
		}

		/// <summary>
		/// With a drop sure wherever one is allowed, the giant drops one rock at the first node
		/// (no target broken), then is hit, walks on, drops two at the second drop node and none at
		/// the near node, which allows none; a rock charges into the player. Hit there as the game
		/// ends, it stays in its damage.
		/// </summary>
		[Fact]
		public void TheGiantDropsRocksPerBrokenTargetWhereAllowedAndWalksOnOnlyWhilePlaying()
		{
			using (GameRun game = new GameRun()) {
				toGameplay(game, "Stage3Scene");
				BossEnemy boss = GameRun.Find<BossEnemy>();
				BossPathNode[] nodes = Object.FindObjectsOfType<BossPathNode>();
				Build.Set(boss, "rockDropChance", 100, "StackingRockDropChance", 100);
				game.Run("look ArmTarget");

				HashSet<RockEnemy> rocks = new HashSet<RockEnemy>();
				List<string> idles = new List<string>();
				BossEnemy.State last = boss.EnemyState;
				int rocksBefore = 0, damages = 0;
				BossPathNode node = null;
				for (int frame = 0; frame < 60 * 40 && damages < 2; frame++) {
					int had = rocks.Count;
					game.Run("wait 0.0167");
					rocks.UnionWith(Object.FindObjectsOfType<RockEnemy>());
					BossEnemy.State state = boss.EnemyState;
					if (state == last) {
						continue;
					}
					if (last == BossEnemy.State.Idle) {
						idles.Add((node.CanDropRocksHere ? "drop" : "none") + " " + (rocks.Count - rocksBefore));
					}
					if (last == BossEnemy.State.Damage) {
						Assert.Equal(BossEnemy.State.Walking, state);
					}
					if (state == BossEnemy.State.Idle) {
						node = nodes.OrderBy(n => (n.transform.position - boss.transform.position).magnitude).First();
						rocksBefore = had;
						if (!node.CanDropRocksHere) {
							game.Run("look LegTarget");
						}
					}
					if (state == BossEnemy.State.Damage && ++damages == 2) {
						GameManager.Instance.GameOver();
					}
					last = state;
				}
				Assert.Equal(new[] { "drop 1", "drop 2", "none 0" }, idles);
				Assert.True(GameRun.Find<Player>().Health < Player.MAX_HEALTH);
				game.Run("wait 3");
				Assert.Equal(BossEnemy.State.Damage, boss.EnemyState);
				Assert.Empty(Engine.Errors);
			}
		}
	}
}
