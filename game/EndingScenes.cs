/*
 * The ending scene, built as its scene file would hold it.
 */
using UnityEngine;
using static Dalsatix.Start.Build;
using static Dalsatix.Start.StageKit;

namespace Dalsatix.Start
{
	public static class EndingScenes
	{
		public static void EndingScene()
		{
		}
	}
}
