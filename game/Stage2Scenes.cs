/*
 * The stage 2 and stage 3 scenes, built as their scene files would hold them.
 */
using UnityEngine;
using static Dalsatix.Start.Build;
using static Dalsatix.Start.StageKit;

namespace Dalsatix.Start
{
	public static class Stage2Scenes
	{
		public static void Stage2Scene()
		{
		}

		public static void Stage3Scene()
		{
		}
	}
}
