/*
 * Plays the game on the engine stand-in from typed commands, one a line, that stand for the
 * player's hands and head, and reports what the player would see and hear. Frames run at 60 per
 * second. After each frame it prints, with the time, what changed: the scene loaded, UI graphics
 * shown or hidden, new texts, sprite-sheet frames, sounds started and errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix.Start
{
	public class Session
	{
		public const float FRAME_SECS = 1f / 60;

		private readonly TextWriter output;
		private string sceneName;
		private string lookName;
		private HashSet<string> shown = new HashSet<string>();
		private readonly Dictionary<Component, string> texts = new Dictionary<Component, string>();
		private int errors;

		public Session(TextWriter output)
		{
			this.output = output;
			Scenes.Register();
			UnityEngine.Random.InitState(1);
		}

		public bool Quit { get { return Engine.QuitRequested; } }

		public void Start(string scene)
		{
			Engine.LoadScene(scene);
			report();
		}

		/// <summary>
		/// Runs one command; false once the game has quit or the command was quit.
		/// </summary>
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return true;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0]) {
			case "wait":
				if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float secs)) {
					Frames((int)Math.Round(secs / FRAME_SECS));
				} else {
					print("wait takes only seconds, as in wait 1.5");
				}
				break;
			case "look":
				lookName = arg;
				Frames(1);
				break;
			case "click":
				Clickable button = active<Clickable>(arg);
				if (button) {
					button.OnClick.Invoke();
				}
				Frames(1);
				break;
			case "toggle":
				Toggle toggle = active<Toggle>(arg);
				if (toggle) {
					toggle.isOn = true;
					foreach (Toggle other in toggle.transform.parent.GetComponentsInChildren<Toggle>(true)) {
						other.isOn = other == toggle;
					}
				}
				Frames(1);
				break;
			case "key":
				if (arg == "escape") {
					Engine.PressKey(KeyCode.Escape);
				} else {
					print("no key " + arg + " here: only escape");
				}
				Frames(1);
				break;
			case "swipe":
				if (arg == "left" || arg == "right") {
					swipe(arg == "left" ? -200 : 200);
				} else {
					print("swipe takes only left or right");
				}
				break;
			case "pause":
			case "resume":
				Engine.SendApplicationPause(words[0] == "pause");
				Frames(1);
				break;
			case "show":
				show();
				break;
			case "quit":
				return false;
			default:
				print("unknown command: " + words[0]);
				break;
			}
			return !Quit;
		}

		public void Frames(int n)
		{
			for (int i = 0; i < n && !Quit; i++) {
				aim();
				Engine.Step(FRAME_SECS);
				report();
			}
		}

		private T active<T>(string name) where T : Component
		{
			T found = Engine.SceneObjects.Where(g => g.name == name && g.activeInHierarchy)
				.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c);
			if (!found) {
				print("nothing to " + (typeof(T) == typeof(Toggle) ? "toggle" : "click") + " named " + name);
			}
			return found;
		}

		private void swipe(float dx)
		{
			Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
			Engine.SetMouse(true, from);
			Frames(1);
			Engine.SetMouse(true, from + new Vector2(dx, 0));
			Frames(2);
			Engine.SetMouse(false, from + new Vector2(dx, 0));
			Frames(1);
		}

		/// <summary>
		/// Keeps the head turned to the nearest active object named lookName: the gyro attitude is
		/// set so that the head camera faces it, through CameraManager's turn from device axes, and
		/// whatever rig turn and calibration lie above it.
		/// </summary>
		private void aim()
		{
			CameraManager cm = UnityEngine.Object.FindObjectOfType<CameraManager>();
			if (lookName == null || !cm || cm.CamTr == null) {
				return;
			}
			Vector3 eye = cm.CamTr.position;
			GameObject target = Engine.SceneObjects.Where(g => g.name == lookName && g.activeInHierarchy)
				.OrderBy(g => (g.transform.position - eye).magnitude).FirstOrDefault();
			if (target == null) {
				return;
			}
			SphereCollider c = target.GetComponent<SphereCollider>();
			Vector3 point = c ? target.transform.TransformPoint(c.center) : target.transform.position;
			Quaternion attitude = Input.gyro.attitude;
			Engine.SetGyro(attitude * mirror(Quaternion.Inverse(cm.CamTr.rotation) * Quaternion.LookRotation(point - eye)));
		}

		/// <summary>
		/// Mirrors a turn in z, as CameraManager does to the attitude between the device's axes and the engine's.
		/// </summary>
		private static Quaternion mirror(Quaternion q)
		{
			return new Quaternion(q.x, q.y, -q.z, -q.w);
		}

		private static bool visible(Graphic g)
		{
			if (!g.gameObject.activeInHierarchy || !g.enabled || g.color.a <= 0.001f) {
				return false;
			}
			for (Transform t = g.transform; t != null; t = t.parent) {
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group && group.alpha <= 0.001f) {
					return false;
				}
			}
			return true;
		}

		private List<Graphic> screen()
		{
			return Engine.SceneObjects.SelectMany(g => g.GetComponents<Graphic>()).Where(visible).ToList();
		}

		private void report()
		{
			bool loaded = Engine.SceneName != sceneName;
			if (loaded) {
				sceneName = Engine.SceneName;
				print("scene: " + sceneName);
			}
			for (; errors < Engine.Errors.Count; errors++) {
				print("error: " + Engine.Errors[errors].Split('\n')[0]);
			}
			if (Engine.SoundsStarted.Count > 0) {
				print("sound: " + string.Join(", ", Engine.SoundsStarted));
				Engine.SoundsStarted.Clear();
			}
			if (loaded) {
				// The new scene is first drawn after its objects have started, on the next frame.
				return;
			}
			List<Graphic> graphics = screen();
			HashSet<string> now = new HashSet<string>(graphics.Select(g => g.name));
			List<string> hidden = shown.Where(n => !now.Contains(n)).OrderBy(n => n).ToList();
			List<string> appeared = now.Where(n => !shown.Contains(n)).OrderBy(n => n).ToList();
			if (appeared.Count > 0) {
				print("shown: " + string.Join(", ", appeared));
			}
			if (hidden.Count > 0) {
				print("hidden: " + string.Join(", ", hidden));
			}
			shown = now;
			foreach (Graphic g in graphics) {
				string content = describe(g);
				string before;
				if (content != null && (!texts.TryGetValue(g, out before) || before != content)) {
					texts[g] = content;
					print(g.name + ": " + content);
				}
			}
		}

		/// <summary>
		/// A text's words, or the frame a raw image shows of its sprite sheet.
		/// </summary>
		private static string describe(Graphic g)
		{
			Text text = g as Text;
			if (text) {
				return text.text.Length > 0 ? "\"" + text.text.Replace("\n", " / ") + "\"" : null;
			}
			RawImage raw = g as RawImage;
			if (raw && raw.uvRect.width > 0) {
				return "frame " + Mathf.RoundToInt(raw.uvRect.x / raw.uvRect.width);
			}
			return null;
		}

		private void show()
		{
			print("scene: " + Engine.SceneName);
			print("screen: " + string.Join(", ", screen().Select(g => g.name).Distinct().OrderBy(n => n)));
			GameManager gm = UnityEngine.Object.FindObjectOfType<GameManager>();
			Player player = UnityEngine.Object.FindObjectOfType<Player>();
			if (gm && player) {
				print("state: " + gm.GameState + (gm.Paused ? ", paused" : "") + ", health " + player.Health
					+ ", cleared " + (Persistence.IsNewGame() ? "none" : Persistence.ClearedStage.ToString()));
			}
			print("looking at: " + (lookName ?? "nothing"));
		}

		private void print(string line)
		{
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:F2}] {1}", Time.unscaledTime, line));
		}
	}
}
