/*
 * The ending scene, built as its scene file would hold it. The giant walks across the view from
 * the left with the character and tarsier on its hands, stops in front of the camera for the
 * first-person view, then walks away down +z. Its walk loop moves it only between the StepStart
 * and StepEnd events; the intro walk outlasts the eye-opening and ENDING_1 before the blink.
 */
using UnityEngine;
using UnityEngine.UI;
using static Dalsatix.Start.Build;
using static Dalsatix.Start.StageKit;

namespace Dalsatix.Start
{
	public static class EndingScenes
	{
		public static void EndingScene()
		{
			Obj("CameraRig").AddComponent<CameraManager>();
			Add<Ending>(Obj("Ending"), "character", character("MainCharacter").GetComponent<MainCharacter>(),
				"tarsier", character("Tarsier").GetComponent<Tarsier>(), "boss", giant(),
				"introWalkCameraAnchor", Anchor("IntroWalkCameraAnchor", 0, 3, 0),
				"introWalkAnchor", Anchor("IntroWalkAnchor", -6, 0, 14, 90),
				"introWalkPath", Path("IntroWalkPath", -2, 14, 1, 12),
				"outroWalkCameraAnchor", Anchor("OutroWalkCameraAnchor", 0, 3, 2),
				"outroWalkAnchor", Anchor("OutroWalkAnchor", 0, 0, 10),
				"outroWalkPath", Path("OutroWalkPath", 0, 40));

			GameObject canvas = Canvas("UIEnding");
			Transform tr = canvas.transform;
			GameObject fps = UI("FPSDisplay", tr, false);
			Add<Text>(fps);
			UIDialogue dialogue = Dialogue(tr);
			Image overlay = Image("FinOverlay", tr, false);
			overlay.color = new Color(0, 0, 0, 0);
			UIFin fin = Add<UIFin>(Image("Fin", tr, false).gameObject, "Overlay", overlay);
			UIBlinker blinker = Blinker(tr);
			UIScreenFader fader = Scenes.fader(tr);
			fader.GetComponent<Image>().enabled = false;
			Add<UIEnding>(canvas, "Blinker", blinker, "ScreenFader", fader, "FPSDisplay", fps.AddComponent<UIFPSDisplay>(),
				"Dialogue", dialogue, "Fin", fin);
		}

		/// <summary>
		/// The giant: hands at 3.5 units for the riders, an eye, two bones that the green targets
		/// attach to, and a foot sound on each side.
		/// </summary>
		private static EndingBoss giant()
		{
			GameObject boss = Obj("EndingBoss");
			Renderer(Obj("Body", boss.transform, 0, 3, 0), "giant_mat");
			GameObject eye = Obj("Eye", boss.transform, 0, 6, 0.6f);
			Renderer(eye, "giant_eye_mat");
			Add<BossEye>(eye, "eyeColorRed", new Color(1, 0.2f, 0.2f), "eyeColorGreen", new Color(0.3f, 0.75f, 0.5f));
			foreach (string bone in new[] { "Chest", "Back" }) {
				Transform target = Obj("BossTarget", null, 0, 4, 0).transform;
				Renderer(Obj("TargetView", target), "target_mat");
				Add<EndingBossTarget>(target.gameObject, "TargetTransform", Obj(bone, boss.transform, 0, 4.5f, bone == "Chest" ? 0.8f : -0.8f).transform);
			}
			Animator(boss, "Idle", new AnimatorState { Name = "Walk", Bool = "Running", Loop = true, Length = 1.2f,
				Events = new[] { (0.1f, "AnimationEvent", "StepStart"), (0.7f, "AnimationEvent", "StepEnd") } });
			return Add<EndingBoss>(boss, "RunSpeed", 1.5f, "Eye", eye.GetComponent<BossEye>(),
				"CharacterHandAnchor", Obj("CharacterHandAnchor", boss.transform, -1.5f, 3.5f, 1).transform,
				"TarsierHandAnchor", Obj("TarsierHandAnchor", boss.transform, 1.5f, 3.5f, 1).transform,
				"audioSourceFootstepLeft", Sound(Obj("FootLeft", boss.transform, -0.8f, 0, 0), "giant_footstep"),
				"audioSourceFootstepRight", Sound(Obj("FootRight", boss.transform, 0.8f, 0, 0), "giant_footstep"));
		}
	}
}
