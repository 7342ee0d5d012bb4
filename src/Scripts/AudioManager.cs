/*
 * Plays looping music and one-shot UI sounds on two AudioSources that Init adds to this object,
 * following the Music and Sound local settings. Init must run before any other method, because the
 * sources and the settings-changed subscription are created there.
 */
using UnityEngine;

namespace Clicker {
	public class AudioManager : MonoBehaviour {
		public enum UISoundType {
			CrystalOpen,
			CreaturePassiveClick,
			CreatureClick,
			CreatureMerge,
			BubbleOpen,
			UIToMap,
			NewCreature,
			NewEpoch,
			Upgrade
		}

		private AudioSource musicSource;
		private AudioSource uiSource;

		public void Init() {
			musicSource = gameObject.AddComponent<AudioSource>();
			musicSource.loop = true;
			uiSource = gameObject.AddComponent<AudioSource>();
			Core.LocalSettings.onSettingsChanged += onSettingsChanged;
		}

		public void PlayUI(UISoundType type) {
			if (!Core.LocalSettings.Sound) return;
			uiSource.clip = getClip(type);
			uiSource.Play();
		}

		public void PlayLobbyTheme() {
			AudioClip[] clips = Core.GameSettings.Audio.LobbyClips;
			// Random.Range with ints excludes the upper bound, so with 3 clips the index is 0, 1
			// or 2.
			musicSource.clip = clips[Random.Range(0, clips.Length)];
			// The clip is assigned even with music off, so turning music on later resumes it
			// through onSettingsChanged.
			if (Core.LocalSettings.Music) musicSource.Play();
		}

		private AudioClip getClip(UISoundType type) {
			var settings = Core.GameSettings.Audio;
			switch (type) {
				case UISoundType.CrystalOpen: return settings.CrystalOpen;
				case UISoundType.CreaturePassiveClick: return settings.PassiveCoin;
				case UISoundType.CreatureClick: return settings.CreatureClick;
				case UISoundType.CreatureMerge: return settings.Merge;
				case UISoundType.BubbleOpen: return settings.BubbleOpen;
				case UISoundType.UIToMap: return settings.UIToMap;
				case UISoundType.NewCreature: return settings.NewCreature;
				case UISoundType.NewEpoch: return settings.NewEpoch;
				// Upgrade and any value not listed above share this branch.
				default: return settings.Upgrade;
			}
		}

		private void onSettingsChanged() {
			if (!Core.LocalSettings.Music) {
				musicSource.Stop();
			}
			else if (musicSource.clip != null && !musicSource.isPlaying) {
				musicSource.Play();
			}
			if (!Core.LocalSettings.Sound) uiSource.Stop();
		}
	}
}
