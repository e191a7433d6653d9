/*
 * The entrance, stage 1 and game-over scenes, built as their scene files would hold them. The
 * player stands at the origin facing +z; the characters run in from behind.
 */
using UnityEngine;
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

		public static void Stage1Scene()
		{
		}

		public static void GameOverScene()
		{
		}
	}
}
