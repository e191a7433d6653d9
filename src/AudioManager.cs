/*
 * Plays the game's sounds and is kept across scene loads. When no scene holds one it is created on
 * demand, so Awake builds its own looping BGM and ambience sources. Music and ambience clips are
 * loaded by name from Resources "Sounds/" with LoadDynamicClip and freed with UnloadDynamicClip;
 * one-off 2D sound effects are loaded on each call and played on a pooled non-looping source;
 * 3D sound effects are the scene's own sources. FadeOutBGM lowers the music over unscaled time,
 * so it also runs while the game is paused, and can start the next track when it is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalsatix
{
	public class AudioManager : SingletonBehaviour<AudioManager>
	{
		private const string SOUNDS_PATH = "Sounds/";

		public enum DynamicClipType
		{
			BGM,
			Ambience,
		}

		private Dictionary<string, AudioClip> dynamicClips;
		private AudioSource bgmSource;
		private AudioSource ambienceSource;
		private List<AudioSource> seSources;

		/// <summary>
		/// The BGM volume before any fade, restored once a fade has stopped the music.
		/// </summary>
		private float bgmVolume;


		public void Awake()
		{
			DontDestroyOnLoad(gameObject);

			dynamicClips = new Dictionary<string, AudioClip>();
			seSources = new List<AudioSource>();
			bgmSource = gameObject.AddComponent<AudioSource>();
			bgmSource.loop = true;
			bgmVolume = bgmSource.volume;
			ambienceSource = gameObject.AddComponent<AudioSource>();
			ambienceSource.loop = true;
		}

		/// <summary>
		/// The type only says which source the clip is meant for; clips are kept by name alone.
		/// </summary>
		public void LoadDynamicClip(DynamicClipType type, string name)
		{
			dynamicClips[name] = Resources.Load<AudioClip>(SOUNDS_PATH + name);
		}

		public void UnloadDynamicClip(string name)
		{
			AudioClip clip;
			if (!dynamicClips.TryGetValue(name, out clip)) {
				return;
			}

			stopIfPlaying(bgmSource, clip);
			stopIfPlaying(ambienceSource, clip);
			dynamicClips.Remove(name);
		}

		private void stopIfPlaying(AudioSource source, AudioClip clip)
		{
			if (source.clip == clip) {
				source.Stop();
				source.clip = null;
			}
		}

		public void PlayBGM(string name, float delay = 0)
		{
			bgmSource.clip = dynamicClips[name];
			bgmSource.PlayDelayed(delay);
		}

		public void PlayAmbience(string name, float delay)
		{
			ambienceSource.clip = dynamicClips[name];
			ambienceSource.PlayDelayed(delay);
		}

		public void Play2DSE(string name, float delay = 0)
		{
			AudioSource source = null;
			for (int i = 0, n = seSources.Count; i < n; i++) {
				if (!seSources[i].isPlaying) {
					source = seSources[i];
					break;
				}
			}
			if (source == null) {
				source = gameObject.AddComponent<AudioSource>();
				source.loop = false;
				seSources.Add(source);
			}

			source.clip = Resources.Load<AudioClip>(SOUNDS_PATH + name);
			source.PlayDelayed(delay);
		}

		public void Play3DSE(AudioSource source, float delay)
		{
			source.PlayDelayed(delay);
		}

		public void FadeOutBGM(float secs, string next = null)
		{
			// A fade still running is dropped, so that it cannot stop the music this one starts.
			StopAllCoroutines();
			StartCoroutine(fadeOutBGMCoroutine(secs, next));
		}

		private IEnumerator fadeOutBGMCoroutine(float secs, string next)
		{
			float startVolume = bgmSource.volume;
			float t = 0;
			while (t < secs) {
				t += Time.unscaledDeltaTime;
				bgmSource.volume = Mathf.Lerp(startVolume, 0, t / secs);
				yield return null;
			}

			StopBGM();
			bgmSource.volume = bgmVolume;
			if (next != null) {
				PlayBGM(next);
			}
		}

		public void StopBGM()
		{
			bgmSource.Stop();
		}
	}
}
