/*
 * The title and countdown scenes, built as their scene files would hold them, and the list of
 * every scene the scripts load by name with the layers they ray-cast.
 */
using UnityEngine;
using UnityEngine.UI;
using static Dalsatix.Start.Build;

namespace Dalsatix.Start
{
	public static class Scenes
	{
		/// <summary>
		/// Must run before any scene is loaded, because LoadScene logs an error and builds nothing
		/// for a name that was never registered. Registering a name a second time replaces its
		/// builder.
		/// </summary>
		public static void Register()
		{
			// Layers 0 to 7 are Unity's built-in ones, so the named layers start at 8. Ray casts
			// that look a layer up by name depend on these exact strings.
			Engine.SetLayerName(8, "IntroTrigger");
			Engine.SetLayerName(9, "InteractableObject");
			Engine.SetLayerName(10, "BlockReticle");
			Engine.SetLayerName(11, "GargoylePathNode");
			Engine.RegisterScene("TitleScene", TitleScene);
			Engine.RegisterScene("CountdownScene", CountdownScene);
			Engine.RegisterScene("EntranceScene", Stage1Scenes.EntranceScene);
			Engine.RegisterScene("Stage1Scene", Stage1Scenes.Stage1Scene);
			Engine.RegisterScene("GameOverScene", Stage1Scenes.GameOverScene);
			Engine.RegisterScene("Stage2Scene", Stage2Scenes.Stage2Scene);
			Engine.RegisterScene("Stage3Scene", Stage2Scenes.Stage3Scene);
			Engine.RegisterScene("EndingScene", EndingScenes.EndingScene);
			StageKit.RegisterEffects();
		}

		public static void TitleScene()
		{
			Add<Title>(Obj("Title"));
			GameObject canvas = UI("UITitle", null);
			Add<Canvas>(canvas);
			// UITitle is added before the buttons because each button is bound to one of its
			// methods. Its fields are filled only at the end, by Set.
			UITitle ui = Add<UITitle>(canvas);

			GameObject logoLayer = UI("LogoLayer", canvas.transform);
			GameObject logo = Button("Logo", logoLayer.transform, ui.TapToStart);
			GameObject tapToStart = Image("TapToStart", logoLayer.transform).gameObject;
			Add<UIAlphaTweener>(tapToStart, "AlphaFrom", 0.2f, "DurationSecs", 1f);
			// Setting PlayTrigger enters Play, which lasts 2 seconds and then moves to Shown,
			// which loops. The EnableTapToStart event at 1.9 seconds falls inside Play, so it
			// reaches the logo's components, including the UITitleLogo added next.
			Animator logoAnimator = Animator(logo, "Hidden",
				new AnimatorState { Name = "Play", Trigger = "PlayTrigger", Length = 2, Next = "Shown",
					Events = new[] { (1.9f, "EnableTapToStart", "") } },
				new AnimatorState { Name = "Shown", Loop = true });
			UITitleLogo titleLogo = Add<UITitleLogo>(logo, "tapToStart", tapToStart, "animator", logoAnimator);

			GameObject mainMenu = UI("MainMenuLayer", canvas.transform, false);
			GameObject modeSelect = UI("ModeSelectLayer", mainMenu.transform);
			Add<UIModeSelect>(modeSelect);
			// The mark image is a child of its button, and it is the mark, not the button, that is
			// kept and later handed to UITitle as Mono or Stereo.
			GameObject mono = Image("MonoMark", Button("Mono", modeSelect.transform, ui.ButtonMono).transform).gameObject;
			GameObject stereo = Image("StereoMark", Button("Stereo", modeSelect.transform, ui.ButtonStereo).transform).gameObject;
			Button("StageSelect", modeSelect.transform, ui.ButtonStageSelect);
			Button("License", modeSelect.transform, ui.ButtonLicense);

			GameObject stageSelect = UI("StageSelectLayer", mainMenu.transform, false);
			GameObject toggles = UI("Toggles", stageSelect.transform);
			// The picker is added directly so that its toggle methods can be bound now. Its toggle
			// fields are set only once all four toggles exist.
			UIStageSelectToggle picker = stageSelect.AddComponent<UIStageSelectToggle>();
			Set(picker,
				"entranceToggle", toggle("Entrance", toggles.transform, picker.ToggleEntrance, true),
				"stage1Toggle", toggle("Stage1", toggles.transform, picker.ToggleStage1),
				"stage2Toggle", toggle("Stage2", toggles.transform, picker.ToggleStage2),
				"stage3Toggle", toggle("Stage3", toggles.transform, picker.ToggleStage3));
			Button("Start", stageSelect.transform, ui.ButtonStart);
			Button("Back", stageSelect.transform, ui.ButtonStageSelectBack);

			GameObject license = UI("LicenseLayer", mainMenu.transform, false);
			Add<UILicense>(license);
			Text("LicenseText", license.transform, "Licenses of the software this game uses.");
			Button("Back", license.transform, ui.ButtonLicenseBack);

			// The fader is built last under the canvas, so as its last child it draws over every
			// layer built before it.
			Set(ui, "LogoLayer", logoLayer, "TitleLogo", titleLogo, "MainMenuLayer", mainMenu,
				"StageSelectLayer", stageSelect, "ModeSelectLayer", modeSelect, "LicenseLayer", license,
				"Mono", mono, "Stereo", stereo, "ScreenFader", fader(canvas.transform));
		}

		private static Toggle toggle(string name, Transform parent, UnityEngine.Events.UnityAction<bool> onChanged, bool isOn = false)
		{
			// isOn is set before the listener is added, so the starting value does not call
			// onChanged.
			Toggle toggle = Add<Toggle>(Image(name, parent).gameObject);
			toggle.isOn = isOn;
			toggle.onValueChanged.AddListener(onChanged);
			return toggle;
		}

		public static UIScreenFader fader(Transform parent)
		{
			Image image = Image("ScreenFader", parent);
			image.color = Color.black;
			return Add<UIScreenFader>(image.gameObject);
		}

		public static void CountdownScene()
		{
			Add<Countdown>(Obj("Countdown"), "CountdownSecs", 3f);
			GameObject canvas = UI("UICountdown", null);
			Add<Canvas>(canvas);
			// A uvRect of width 0.1 stretches the left tenth of the texture across the whole
			// image.
			RawImage number = Add<RawImage>(UI("CountdownNumber", canvas.transform), "uvRect", new Rect(0, 0, 0.1f, 1));
			// As in the title scene, the fader is the canvas's last child, so it is drawn on top.
			Add<UICountdown>(canvas, "CountdownFill", Image("CountdownFill", canvas.transform),
				"CountdownNumber", number, "ScreenFader", fader(canvas.transform));
		}
	}
}
