/*
 * What the stage scenes share, built as their scene files and prefabs would hold it: the game
 * manager and camera rig, the HUD with every part the scripts look up, the player with its hands,
 * character and tarsier prefabs, doors, stage event triggers, anchors and paths, the blinker,
 * reticle and dialogue window that the game-over and ending screens reuse, and the blank effects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Dalsatix.Start.Build;

namespace Dalsatix.Start
{
	public static class StageKit
	{
		private static readonly string[] EFFECTS = { "EF_Staff_Hit", "EF_Staff_Light", "Enemy_Destroy", "EF_BlockBreak" };

		public static void RegisterEffects()
		{
			foreach (string name in EFFECTS) {
				Engine.RegisterResource("Prefabs/Effects/" + name, () => Engine.Asset(() => {
					GameObject effect = Obj(name);
					effect.AddComponent<ParticleSystem>();
					return effect;
				}));
			}
		}

		/// <summary>
		/// The parts of every stage scene: game manager, camera rig, swipe input, HUD and player,
		/// with the player standing at the origin facing +z.
		/// </summary>
		public static Player Stage(GameManager.Stage stage)
		{
			Add<GameManager>(Obj("GameManager"), "stage", stage);
			Obj("CameraRig").AddComponent<CameraManager>();
			Obj("SwipeManager").AddComponent<SwipeManager>();
			Hud();
			return Add<Player>(Obj("Player"), "HandsPrefab", Engine.Asset(hands),
				"CharacterPrefab", Engine.Asset(() => character("MainCharacter")),
				"TarsierPrefab", Engine.Asset(() => character("Tarsier")));
		}

		public static void Hud()
		{
			GameObject canvas = Canvas("UIGameHUD");
			Transform tr = canvas.transform;
			GameObject fps = UI("FPSDisplay", tr, false);
			Add<Text>(fps);

			GameObject indicator = UI("EnemyPositionIndicator", tr);
			for (int i = 0; i < 3; i++) {
				GameObject arrow = UI("EnemyPosition", UI("EnemyPositionPivot", indicator.transform).transform);
				Add<UIEnemyPosition>(arrow, "outer", Image("EnemyPositionOuter", arrow.transform), "alertIcon", Image("EnemyAlert", arrow.transform));
			}
			GameObject damage = UI("DamageDirectionIndicator", tr);
			for (int i = 0; i < 3; i++) {
				GameObject point = UI("DamagePoint", UI("DamagePointPivot", damage.transform).transform);
				Add<UIDamagePoint>(point, "directionImage", Image("DamageDirection", point.transform), "flashImage", Image("DamageFlash", point.transform));
			}

			GameObject health = UI("Health", tr);
			health.AddComponent<CanvasGroup>();
			for (int i = 0; i < Player.MAX_HEALTH; i++) {
				Image("HealthBlock", health.transform).gameObject.AddComponent<UIHealthBlock>();
			}

			Image pauseOverlay = Image("PauseOverlay", tr, false);
			GameObject pause = Image("Pause", tr, false).gameObject;
			Text("PauseText", pause.transform, "Paused. Swipe right to resume, swipe left to quit.");
			Image deadOverlay = Image("DefeatOverlay", tr, false);
			GameObject dead = Image("Defeat", tr, false).gameObject;
			GameObject clear = Image("StageClear", tr, false).gameObject;

			Add<UIGameHUD>(canvas, "Blinker", Blinker(tr), "FPSDisplay", fps.AddComponent<UIFPSDisplay>(),
				"Reticle", Reticle(tr), "EnemyPositionIndicator", indicator.AddComponent<UIEnemyPositionIndicator>(),
				"DamageDirectionIndicator", damage.AddComponent<UIDamageDirectionIndicator>(), "Dialogue", Dialogue(tr),
				"Pause", Add<UIPause>(pause, "Overlay", pauseOverlay), "PlayerDead", Add<UIPlayerDead>(dead, "Overlay", deadOverlay),
				"StageClear", clear.AddComponent<UIStageClear>(), "Health", health.AddComponent<UIHealth>());
		}

		/// <summary>
		/// A world-space canvas that attaches to the head camera, enlarged in mono mode.
		/// </summary>
		public static GameObject Canvas(string name)
		{
			GameObject canvas = UI(name, null);
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<UIMonoModeEnlarger>();
			return canvas;
		}

		public static UIBlinker Blinker(Transform parent)
		{
			GameObject blinker = UI("Blinker", parent);
			foreach (string eyelid in new[] { "UpperEyelid", "LowerEyelid" }) {
				Image("Fill", Image(eyelid, blinker.transform).transform).color = Color.black;
			}
			return blinker.AddComponent<UIBlinker>();
		}

		public static UIReticle Reticle(Transform parent)
		{
			GameObject reticle = UI("Reticle", parent);
			return Add<UIReticle>(reticle, "unlockedReticle", Image("Reticle", reticle.transform, false),
				"lockedOnReticle", Image("LockedOnReticle", reticle.transform, false), "lockOnFill", Image("LockOnFill", reticle.transform, false));
		}

		public static UIDialogue Dialogue(Transform parent)
		{
			GameObject window = Image("Dialogue", parent).gameObject;
			((RectTransform)window.transform).anchoredPosition = new Vector2(0, -120);
			Text("Text", window.transform, "");
			Image("Avatar", window.transform);
			return Add<UIDialogue>(window, "spriteS1", sprite("S1"), "spriteS2", sprite("S2"), "spriteS3", sprite("S3"), "spriteL", sprite("L"));
		}

		private static Sprite sprite(string name)
		{
			return new Sprite { name = name };
		}

		private static GameObject hands()
		{
			GameObject hands = Obj("Hands");
			GameObject staff = Obj("Staff", hands.transform, 0.2f, -0.3f, 0.5f);
			Obj("GemHead", staff.transform, 0, 0.6f, 0);
			GameObject gem = Obj("Gem", staff.transform, 0, 0.6f, 0);
			Renderer(gem, "gem_mat");
			Animator(staff, "Idle", new AnimatorState { Name = "Damage", Trigger = "DamageTrigger", Length = 0.5f });
			Animator(hands, "Idle", new AnimatorState { Name = "Aim", Bool = "Aiming", Loop = true },
				new AnimatorState { Name = "Attack", Trigger = "AttackTrigger", Length = 0.3f });
			Add<Hands>(hands, "Staff", Add<Staff>(staff, "gemObj", gem));
			return hands;
		}

		public static GameObject character(string name)
		{
			GameObject go = Obj(name);
			Renderer(Obj("View", go.transform), name + "_mat");
			Animator animator = Animator(go, "Idle", new AnimatorState { Name = "Run", Bool = "Running", Loop = true },
				new AnimatorState { Name = "Hyperactive", Bool = "Hyperactive", Loop = true },
				new AnimatorState { Name = "Grab", Bool = "Grabbing", Length = 1.5f, Next = "Holding",
					Events = new[] { (1f, "AnimationEvent", "GrabStaff") } },
				new AnimatorState { Name = "Holding", Bool = "Grabbing", Loop = true });
			if (name == "Tarsier") {
				animator.runtimeAnimatorController.IKPass = true;
				Add<Tarsier>(go, "RunSpeed", 4f);
			} else {
				Add<MainCharacter>(go, "RunSpeed", 4f, "audioSourceFootsteps", Sound(go, "footsteps"));
			}
			return go;
		}

		public static Transform Anchor(string name, float x, float y, float z, float yaw = 0)
		{
			GameObject anchor = Obj(name, null, x, y, z);
			anchor.transform.rotation = Quaternion.Euler(0, yaw, 0);
			return anchor.transform;
		}

		/// <summary>
		/// A path root whose children, in order, are the waypoints as (x, z) pairs on the ground.
		/// </summary>
		public static Transform Path(string name, params float[] xz)
		{
			GameObject path = Obj(name);
			for (int i = 0; i < xz.Length; i += 2) {
				Obj("Waypoint", path.transform, xz[i], 0, xz[i + 1]);
			}
			return path.transform;
		}

		public static Door Door(string name, float x, float z)
		{
			GameObject door = Obj(name, null, x, 0, z);
			return Add<Door>(door, "Left", Obj("Left", door.transform, -1, 0, 0).transform, "Right", Obj("Right", door.transform, 1, 0, 0).transform,
				"audioSourceDoorOpen", Sound(door, "door_open"), "audioSourceDoorClose", Sound(door, "door_close"));
		}

		/// <summary>
		/// The anchors where each numbered stage starts, set on its runner: the camera watches from
		/// behind while the characters run in to the player's place, and the tarsier then waits at
		/// the player's side.
		/// </summary>
		public static void Entry(MonoBehaviour runner)
		{
			Set(runner, "IntroCameraAnchor", Anchor("IntroCameraAnchor", -3, 1.7f, -5),
				"GameplayCameraAnchor", Obj("GameplayCameraAnchor").AddComponent<GameplayCameraAnchorLock>().transform,
				"IntroCharacterAnchor", Anchor("IntroCharacterAnchor", 0, 0, -7),
				"IntroCharacterPath", Path("IntroCharacterPath", 0, -3, 0, 1.5f),
				"FPTarsierAnchor", Anchor("FPTarsierAnchor", 1, 0, 1.5f, 200));
		}

		/// <summary>
		/// A door standing open, for the characters to come in through before it closes.
		/// </summary>
		public static Door OpenDoor(string name, float x, float z)
		{
			Door door = Door(name, x, z);
			door.Left.localRotation = Quaternion.Euler(0, -80, 0);
			door.Right.localRotation = Quaternion.Euler(0, 80, 0);
			return door;
		}

		/// <summary>
		/// A stage event trigger that the gaze activates after its lock-on time, calling back.
		/// </summary>
		public static StageEventTrigger Trigger(string name, float x, float y, float z, Action callback)
		{
			GameObject go = Obj(name, null, x, y, z);
			Collider(go, "InteractableObject", 0.5f);
			StageEventTrigger trigger = Add<StageEventTrigger>(go, "LockOnDurationSecs", 1.5f, "Callback", new UnityEvent());
			trigger.Callback.AddListener(() => callback());
			return trigger;
		}
	}
}
