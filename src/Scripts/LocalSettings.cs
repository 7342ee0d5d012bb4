/*
 * Holds device-only settings for frame rate, language index, music and sound, stored in
 * PlayerPrefs. Each setter writes PlayerPrefs, updates the field and raises onSettingsChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker {
	public class LocalSettings {
		public delegate void OnSettingsChanged();
		public event OnSettingsChanged onSettingsChanged;
		
		private const string VALUE_FPS60 = "FPS60";
		private const string VALUE_LANGUAGE = "LANGUAGE";
		private const string VALUE_MUSIC = "MUSIC";
		private const string VALUE_SOUND = "SOUND";

		private bool _FPS60;
		public bool FPS60 {
			get { return _FPS60; }
			set {
				PlayerPrefs.SetInt(VALUE_FPS60, value ? 1 : 0);
				_FPS60 = value;
				// Applies the frame cap at once: 60 when true, 30 when false.
				Application.targetFrameRate = value ? 60 : 30;
				if (onSettingsChanged != null) {
					onSettingsChanged();
				}

			}
		}

		private int _Language;
		public int Language {
			get { return _Language; }
			set {
				PlayerPrefs.SetInt(VALUE_LANGUAGE, value);
				_Language = value;
				if (onSettingsChanged != null) {
					onSettingsChanged();
				}
			}
		}

		private bool _Sound;
		public bool Sound {
			get { return _Sound; }
			set {
				PlayerPrefs.SetInt(VALUE_SOUND, value ? 1 : 0);
				_Sound = value;
				if (onSettingsChanged != null) {
					onSettingsChanged();
				}
			}
		}
		
		private bool _Music;
		public bool Music {
			get { return _Music; }
			set {
				PlayerPrefs.SetInt(VALUE_MUSIC, value ? 1 : 0);
				_Music = value;
				if (onSettingsChanged != null) {
					onSettingsChanged();
				}
			}
		}
		/// <summary>
		/// When nothing is stored, the defaults are 60 FPS, music and sound on, and language 0.
		/// Fields are set directly, so no event fires during construction.
		/// </summary>
		public LocalSettings () {
			_FPS60 = PlayerPrefs.GetInt(VALUE_FPS60, 1) == 1;
			_Language = PlayerPrefs.GetInt(VALUE_LANGUAGE);
			_Music = PlayerPrefs.GetInt(VALUE_MUSIC, 1) == 1;
			_Sound = PlayerPrefs.GetInt(VALUE_SOUND, 1) == 1;

			Application.targetFrameRate = FPS60 ? 60 : 30;
		}

	}
}
