/*
 * Plays the game through the start's own scenes and typed commands, on a fresh engine with its
 * own player prefs file. The engine is one per process, so tests run one at a time.
 */
using System;
using System.IO;
using Dalsatix.Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalsatix.Tests
{
	public class GameRun : IDisposable
	{
		private readonly string prefsPath = Path.GetTempFileName();
		private readonly StringWriter output = new StringWriter();
		public readonly Session Session;

		public GameRun()
		{
			File.Delete(prefsPath);
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
			Engine.Reset();
			Session = new Session(output);
		}

		/// <summary>
		/// Saved progress (null for a new game) and display mode, as an earlier run left them.
		/// </summary>
		public GameRun Saved(GameManager.Stage? cleared, CameraManager.CameraType mode = CameraManager.CameraType.Mono)
		{
			if (cleared.HasValue) {
				Persistence.ClearedStage = cleared.Value;
			}
			Persistence.CameraType = mode;
			return this;
		}

		public GameRun Start(string scene)
		{
			Session.Start(scene);
			return this;
		}

		/// <summary>
		/// Runs the typed commands and returns what they printed.
		/// </summary>
		public string Run(params string[] commands)
		{
			output.GetStringBuilder().Clear();
			foreach (string command in commands) {
				Session.Run(command);
			}
			return output.ToString();
		}

		public static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		public void Dispose()
		{
			File.Delete(prefsPath);
		}
	}
}
