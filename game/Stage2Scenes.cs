/*
 * The stage 2 and stage 3 scenes, built as their scene files would hold them. The player stands at
 * the origin facing +z; the characters run in from behind through the entrance door. In stage 2
 * three gargoyles perch in front among the path nodes they leap between; in stage 3 the giant
 * walks a loop of path nodes in front and drops rocks at some of them.
 */
using UnityEngine;
using static Dalsatix.Start.Build;
using static Dalsatix.Start.StageKit;

namespace Dalsatix.Start
{
	public static class Stage2Scenes
	{
		/// <summary>
		/// The gargoyles perch on the far side of the hall; their path nodes lie 8 to 14 units in
		/// front of the player, all within 16 units of each other.
		/// </summary>
		public static void Stage2Scene()
		{
			Stage(GameManager.Stage.Stage2);
			Stage2Runner runner = Obj("Stage2Runner").AddComponent<Stage2Runner>();
			Entry(runner);
			gargoyle("GargoyleLeft", -5, 4, 13);
			gargoyle("GargoyleCentre", 0, 4, 15);
			gargoyle("GargoyleRight", 5, 4, 13);
			float[] nodes = { -8, 8, -4, 11, 0, 9, 4, 11, 8, 8, -2, 14, 2, 14 };
			for (int i = 0; i < nodes.Length; i += 2) {
				Add<GargoylePathNode>(Collider(Obj("GargoylePathNode", null, nodes[i], 2.5f, nodes[i + 1]), "GargoylePathNode", 0.5f).gameObject);
			}
			Set(runner, "StartTrigger", Trigger("StartTrigger", -2.5f, 0.8f, 3, runner.StartGameplaySegment),
				"OutroCameraAnchor", Anchor("OutroCameraAnchor", 0, 1.7f, 5),
				"OutroCharacterAnchor", Anchor("OutroCharacterAnchor", 0, 0, 8),
				"OutroCharacterPath", Path("OutroCharacterPath", 0, 14, 0, 19),
				"EntranceDoor", OpenDoor("EntranceDoor", 0, -8), "NextStageDoor", Door("NextStageDoor", 0, 16));
		}

		/// <summary>
		/// A gargoyle perched facing the player. Leaping first crouches (LeapLocomoting turns on),
		/// then loops the leap until Leaping is cleared (it turns off); its attack sends Attack
		/// halfway; its die state ends once in the looping Dead state.
		/// </summary>
		private static void gargoyle(string name, float x, float y, float z)
		{
			GameObject go = Obj(name, null, x, y, z);
			go.transform.rotation = Quaternion.Euler(0, 180, 0);
			Renderer(Obj("View", go.transform), "dragon_mat");
			GameObject target = Obj("Target", go.transform, 0, 1, 0);
			Collider(target, "InteractableObject", 0.6f);
			Add<GargoyleEnemyTarget>(target, "LockOnDurationSecs", 0.5f);
			Animator(go, "Idle",
				new AnimatorState { Name = "Activate", Trigger = "ActivateTrigger", Length = 1.5f, Behaviours = new[] { typeof(GargoyleActivateBehaviour) } },
				new AnimatorState { Name = "PreLeap", Bool = "Leaping", Length = 0.2f, Next = "Leap", Behaviours = new[] { typeof(GargoylePreLeapBehaviour) } },
				new AnimatorState { Name = "Leap", Bool = "Leaping", Loop = true, Behaviours = new[] { typeof(GargoyleLeapBehaviour) } },
				new AnimatorState { Name = "Fly", Bool = "Flying", Loop = true },
				new AnimatorState { Name = "Attack", Trigger = "AttackTrigger", Length = 1,
					Events = new[] { (0.5f, "AnimationEvent", "Attack") }, Behaviours = new[] { typeof(GargoyleAttackBehaviour) } },
				new AnimatorState { Name = "Die", Trigger = "DieTrigger", Length = 1, Next = "Dead", Behaviours = new[] { typeof(GargoyleDieBehaviour) } },
				new AnimatorState { Name = "Dead", Loop = true });
			go.AddComponent<EnemyFadeHelper>();
			Add<GargoyleEnemy>(go, "LeapSpeed", 6f, "RiseSpeed", 2f, "CloseInSpeed", 5f, "RetreatSpeed", 5f, "LeapYOffset", 1.5f,
				"MinIdleDurationSecs", 1.5f, "MaxIdleDurationSecs", 3f, "MinConsecutiveLeaps", 1, "MaxConsecutiveLeaps", 2,
				"StackingAttackChance", 35, "audioSourceActivate", Sound(go, "gargoyle_activate"),
				"audioSourceFlapping", Sound(go, "gargoyle_flapping"), "audioSourceLeap", Sound(go, "gargoyle_leap"),
				"audioSourceDeath", Sound(go, "gargoyle_crumble"));
		}

		/// <summary>
		/// The giant starts 14 units ahead and walks a loop: it idles at the left and right nodes,
		/// where it may drop rocks, passes the far node and idles at the near one without dropping.
		/// </summary>
		public static void Stage3Scene()
		{
			Stage(GameManager.Stage.Stage3);
			Stage3Runner runner = Obj("Stage3Runner").AddComponent<Stage3Runner>();
			Entry(runner);
			GameObject path = Obj("BossPath");
			pathNode(path, -5, 12, true, 2.5f);
			pathNode(path, 0, 16, false, 0);
			pathNode(path, 5, 12, true, 2.5f);
			pathNode(path, 0, 10, false, 2.5f);
			Set(runner, "boss", boss(path.transform), "StartTrigger", Trigger("StartTrigger", -2.5f, 0.8f, 3, runner.StartGameplaySegment),
				"Outro1CameraAnchor", Anchor("Outro1CameraAnchor", 0, 1.7f, 0),
				"Outro1CharacterAnchor", Anchor("Outro1CharacterAnchor", 0, 0, 2),
				"EntranceDoor", OpenDoor("EntranceDoor", 0, -8));
		}

		private static void pathNode(GameObject path, float x, float z, bool drop, float idleSecs)
		{
			Add<BossPathNode>(Obj("BossPathNode", path.transform, x, 0, z), "CanDropRocksHere", drop,
				"MinIdleSecs", idleSecs, "MaxIdleSecs", idleSecs + (idleSecs > 0 ? 0.5f : 0));
		}

		/// <summary>
		/// The giant: a blinking eye, three targets that attach to its arm, leg and back, a foot sound
		/// on each side. Its walk loop moves it only between StepStart and StepEnd.
		/// </summary>
		private static BossEnemy boss(Transform path)
		{
			GameObject go = Obj("Boss", null, 0, 0, 14);
			go.transform.rotation = Quaternion.Euler(0, 180, 0);
			Renderer(Obj("View", go.transform, 0, 3, 0), "giant_mat");
			GameObject eye = Obj("Eye", go.transform, 0, 5.5f, 0.6f);
			Renderer(eye, "giant_eye_mat");
			target(go, "ArmTarget", BossEnemyTarget.Location.Arm, Obj("RightArm", go.transform, 1.6f, 3.5f, 0.4f));
			target(go, "LegTarget", BossEnemyTarget.Location.Leg, Obj("LeftLeg", go.transform, -0.7f, 1.2f, 0.4f));
			target(go, "BackTarget", BossEnemyTarget.Location.Back, Obj("Back", go.transform, 0, 4.5f, -0.8f));
			Animator(go, "Idle",
				new AnimatorState { Name = "Activate", Trigger = "ActivateTrigger", Length = 2, Behaviours = new[] { typeof(BossActivateBehaviour) } },
				new AnimatorState { Name = "Walk", Bool = "Walking", Loop = true, Length = 1.2f,
					Events = new[] { (0.1f, "AnimationEvent", "StepStart"), (0.9f, "AnimationEvent", "StepEnd") } },
				new AnimatorState { Name = "Damage", Trigger = "DamageTrigger", Length = 1.5f, Behaviours = new[] { typeof(BossDamageBehaviour) } },
				new AnimatorState { Name = "Die", Trigger = "DieTrigger", Length = 2.5f, Next = "Dead", Behaviours = new[] { typeof(BossDieBehaviour) } },
				new AnimatorState { Name = "Dead", Loop = true });
			return Add<BossEnemy>(go, "Eye", Add<BossEye>(eye, "eyeColorRed", new Color(1, 0.2f, 0.2f), "eyeColorGreen", new Color(0.3f, 0.75f, 0.5f)),
				"RockEnemyPrefab", Engine.Asset(rock), "MovementSpeed", 3f, "StackingRockDropChance", 50, "PathRoot", path,
				"audioSourceActivate", Sound(go, "giant_roar"), "audioSourceKneel", Sound(go, "giant_kneel"),
				"audioSourceFootstepLeft", Sound(Obj("FootLeft", go.transform, -0.8f, 0, 0), "giant_footstep"),
				"audioSourceFootstepRight", Sound(Obj("FootRight", go.transform, 0.8f, 0, 0), "giant_footstep"));
		}

		/// <summary>
		/// A target that moves onto its bone at wake; the bone holds the renderer it tints.
		/// </summary>
		private static void target(GameObject boss, string name, BossEnemyTarget.Location location, GameObject bone)
		{
			Renderer(Obj("TargetView", bone.transform), "target_mat");
			GameObject go = Obj(name, boss.transform);
			Collider(go, "InteractableObject", 0.6f);
			Sound(go, "target_break");
			Add<BossEnemyTarget>(go, "TargetLocation", location, "TargetTransform", bone.transform, "LockOnDurationSecs", 0.5f);
		}

		/// <summary>
		/// The rock prefab: it falls, hovers and charges the player; its target is shot by gaze.
		/// </summary>
		private static GameObject rock()
		{
			GameObject go = Obj("Rock");
			Renderer(Obj("View", go.transform), "rock_mat");
			GameObject target = Obj("Target", go.transform);
			Collider(target, "InteractableObject", 0.7f);
			Add<RockEnemyTarget>(target, "LockOnDurationSecs", 0.5f);
			Animator(go, "Idle");
			return Add<RockEnemy>(go, "DropSpeed", 15f, "ChargeSpeed", 8f, "audioSourceCharge", Sound(go, "rock_charge"),
				"audioSourceDeath", Sound(go, "rock_break")).gameObject;
		}
	}
}
