// Stand-in for the Unity engine: audio sources and clips, renderers, materials, shaders, particle
// systems, canvases and sprites. Nothing is drawn or heard; sounds that start are listed in
// Engine.SoundsStarted.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour, ITick {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		float delay = -1, played;

		public void Play() {
			delay = -1;
			played = 0;
			isPlaying = true;
			Engine.SoundsStarted.Add(clip ? clip.name : name);
		}

		public void PlayDelayed(float secs) {
			if (secs <= 0) Play();
			else delay = secs;
		}

		public void Stop() {
			delay = -1;
			isPlaying = false;
		}

		// Sound runs on real time, whatever the time scale.
		void ITick.Tick() {
			if (delay >= 0 && (delay -= Time.unscaledDeltaTime) <= 0) Play();
			else if (isPlaying && !loop && (played += Time.unscaledDeltaTime) >= (clip ? clip.length : 0)) isPlaying = false;
		}
	}

	public sealed class Shader : Object {
		/// <summary>
		/// Any name gives a new shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public sealed class Material : Object {
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out float f) ? f : 0; }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		bool instanced;

		public Material sharedMaterial {
			get { return sharedMaterials.FirstOrDefault(); }
			set { sharedMaterials = new[] { value }; }
		}

		// Reading these gives the renderer its own copies of its materials, once.
		public Material[] materials {
			get {
				if (!instanced) {
					sharedMaterials = sharedMaterials.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
					instanced = true;
				}
				return sharedMaterials;
			}
		}
		public Material material { get { return materials.FirstOrDefault(); } set { sharedMaterial = value; instanced = true; } }

		internal override void OnCloned() { instanced = false; }
	}

	public sealed class ParticleSystem : Component, ITick {
		public float duration = 1;
		public bool isPlaying { get; private set; }
		float played;

		public void Play() {
			isPlaying = true;
			played = 0;
		}

		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Here this is false as soon as the system stops; Unity's IsAlive stays true while emitted
		/// particles are still alive.
		/// </summary>
		public bool IsAlive() { return isPlaying; }

		void ITick.Tick() {
			if (isPlaying && (played += Time.deltaTime) >= duration) isPlaying = false;
		}
	}

	public sealed class Canvas : Behaviour {
		public Camera worldCamera;
	}

	public sealed class CanvasGroup : Component {
		public float alpha = 1;
	}

	public sealed class Sprite : Object {}
}
