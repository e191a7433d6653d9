/*
 * The entrance, stage 1 and game-over scenes, built as their scene files would hold them. The
 * player stands at the origin facing +z; the characters run in from behind, and the statues of
 * stage 1 come from ahead and the sides.
 */
using UnityEngine;
using UnityEngine.UI;
using static Dalsatix.Start.Build;
using static Dalsatix.Start.StageKit;

namespace Dalsatix.Start
{
	public static class Stage1Scenes
	{
		public static void EntranceScene()
		{
			Stage(GameManager.Stage.Entrance);
			GameObject introTrigger = Obj("IntroTrigger", null, 4, 1.7f, -4);
			Collider(introTrigger, "IntroTrigger", 0.5f);
			EntranceRunner runner = Obj("EntranceRunner").AddComponent<EntranceRunner>();
			Set(runner, "NextStageTrigger", Trigger("NextStageTrigger", 0, 1.5f, 6, runner.NextStage),
				"IntroCameraAnchor", Anchor("IntroCameraAnchor", 0, 1.7f, -6),
				"GameplayCameraAnchor", Obj("GameplayCameraAnchor").AddComponent<GameplayCameraAnchorLock>().transform,
				"OutroCameraAnchor", Anchor("OutroCameraAnchor", 0, 1.7f, 2),
				"IntroCharacterAnchor", Anchor("IntroCharacterAnchor", 0, 0, -4),
				"IntroCharacterPath", Path("IntroCharacterPath", 0, 0, 0.5f, 2),
				"OutroCharacterAnchor", Anchor("OutroCharacterAnchor", 0, 0, 5),
				"OutroCharacterPath", Path("OutroCharacterPath", 0, 9, 0, 13),
				"FPTarsierAnchor", Anchor("FPTarsierAnchor", 1, 0, 1.5f, 200));
		}

		/// <summary>
		/// The staff floats where the characters stop; after the grab the start trigger sends three
		/// waves of statues that walk their spawn point's path nodes and close in on the player.
		/// </summary>
		public static void Stage1Scene()
		{
			Stage(GameManager.Stage.Stage1);
			Stage1Runner runner = Obj("Stage1Runner").AddComponent<Stage1Runner>();
			Entry(runner);
			GameObject staff = Obj("FloatingStaff", null, 0, 1.2f, 2.5f);
			Renderer(Obj("StaffPivot", staff.transform), "staff_mat");

			GameObject prefab = Engine.Asset(statue);
			StatueSpawnPoint front = spawnPoint("StatueSpawnFront", prefab, 5, 11, 3, 7);
			StatueSpawnPoint left = spawnPoint("StatueSpawnLeft", prefab, -7, 7, -4, 5);
			StatueSpawnPoint right = spawnPoint("StatueSpawnRight", prefab, 7, 7, 4, 5);
			Set(runner, "StartTrigger", Trigger("StartTrigger", 0, 3, 4, runner.StartGameplaySegment),
				"waves", new[] { wave(spawn(front, 0)), wave(spawn(left, 0), spawn(right, 2)), wave(spawn(right, 0), spawn(left, 1)) },
				"OutroCameraAnchor", Anchor("OutroCameraAnchor", 0, 1.7f, 5),
				"OutroCharacterAnchor", Anchor("OutroCharacterAnchor", 0, 0, 8),
				"OutroCharacterPath", Path("OutroCharacterPath", 0, 12, 0, 17),
				"EntranceDoor", OpenDoor("EntranceDoor", 0, -8), "NextStageDoor", Door("NextStageDoor", 0, 14),
				"FloatingStaff", staff.AddComponent<FloatingStaff>());
		}

		/// <summary>
		/// A spawn point on the ground whose children, the path nodes, are given as (x, z) pairs.
		/// </summary>
		private static StatueSpawnPoint spawnPoint(string name, GameObject prefab, float x, float z, params float[] nodes)
		{
			GameObject point = Obj(name, null, x, 0, z);
			for (int i = 0; i < nodes.Length; i += 2) {
				Obj("PathNode", point.transform).transform.position = new Vector3(nodes[i], 0, nodes[i + 1]);
			}
			return Add<StatueSpawnPoint>(point, "EnemyPrefab", prefab);
		}

		private static Stage1Runner.EnemySpawn spawn(StatueSpawnPoint point, float delaySecs)
		{
			Stage1Runner.EnemySpawn spawn = new Stage1Runner.EnemySpawn();
			Set(spawn, "SpawnPoint", point, "DelaySecs", delaySecs);
			return spawn;
		}

		/// <summary>
		/// A wave with no dialogue.
		/// </summary>
		private static Stage1Runner.EnemyWave wave(params Stage1Runner.EnemySpawn[] spawns)
		{
			Stage1Runner.EnemyWave wave = new Stage1Runner.EnemyWave();
			Set(wave, "spawns", spawns, "DialogueChainKey", "");
			return wave;
		}

		/// <summary>
		/// The statue prefab: it runs while Running holds; its attack sends Attack halfway and
		/// crumbles into the die state, which ends once in the looping Dead state.
		/// </summary>
		private static GameObject statue()
		{
			GameObject go = Obj("Statue");
			Renderer(Obj("View", go.transform), "statue_mat");
			GameObject target = Obj("Target", go.transform, 0, 1.2f, 0);
			Collider(target, "InteractableObject", 0.5f);
			Add<StatueEnemyTarget>(target, "LockOnDurationSecs", 0.5f);
			Animator(go, "Idle",
				new AnimatorState { Name = "Run", Bool = "Running", Loop = true, Behaviours = new[] { typeof(StatueRunBehaviour) } },
				new AnimatorState { Name = "Attack", Trigger = "AttackTrigger", Length = 1, Next = "Die",
					Events = new[] { (0.5f, "AnimationEvent", "Attack") }, Behaviours = new[] { typeof(StatueAttackBehaviour) } },
				new AnimatorState { Name = "Die", Trigger = "DieTrigger", Length = 1, Next = "Dead", Behaviours = new[] { typeof(StatueDieBehaviour) } },
				new AnimatorState { Name = "Dead", Loop = true },
				new AnimatorState { Name = "Damage", Trigger = "DamageTrigger", Length = 0.5f });
			go.AddComponent<EnemyFadeHelper>();
			Add<StatueEnemy>(go, "MovementSpeed", 2f, "audioSourceFootsteps", Sound(go, "statue_footsteps"),
				"audioSourceDeath", Sound(go, "statue_crumble"));
			return go;
		}

		/// <summary>
		/// Two doors behind gaze triggers: the left one retries the lost stage, the right one goes
		/// to the title.
		/// </summary>
		public static void GameOverScene()
		{
			Obj("CameraRig", null, 0, 1.7f, 0).AddComponent<CameraManager>();
			GameObject canvas = Canvas("UIGameOver");
			UIScreenFader fader = Scenes.fader(canvas.transform);
			fader.GetComponent<Image>().enabled = false;
			Add<UIGameOver>(canvas, "ScreenFader", fader, "Blinker", Blinker(canvas.transform), "Reticle", Reticle(canvas.transform));
			GameOver gameOver = Obj("GameOver").AddComponent<GameOver>();
			Set(gameOver, "RetryTrigger", Trigger("RetryTrigger", -2, 1.7f, 5, gameOver.Retry),
				"TitleTrigger", Trigger("TitleTrigger", 2, 1.7f, 5, gameOver.ToTitleScene),
				"RetryDoor", Door("RetryDoor", -2, 6), "TitleDoor", Door("TitleDoor", 2, 6));
		}
	}
}
