/*
 * Loads a tab-separated translation table from Resources and serves strings for the selected
 * language. Init maps the system language to a PseudoLanguage; only English and Russian are mapped
 * and everything else falls back to English. Load builds one LangData per entry of languages, in
 * list order, and fills each from its column. Lookups read the LangData chosen by SetLanguage,
 * which also raises OnLanguageChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Clicker {
	public class Localization : MonoBehaviour {
		public delegate void LocalizationHandler();
		public enum PseudoLanguage {
			Unknown, English, Russian, SpanishLAT, SpanishUA, PortugueseEU, PortugueseBR, French, German, Japanese, Korean, ChineseTW, ChineseCN
		}
		/// <summary>
		/// Starts with an empty delegate, so SetLanguage can invoke it without a null check.
		/// </summary>
		public event LocalizationHandler OnLanguageChanged = delegate() {};
		
		private Dictionary<SystemLanguage, PseudoLanguage> conformity = new Dictionary<SystemLanguage, PseudoLanguage>();
		
		/// <summary>
		/// GetLocale reads this list at the position its PseudoLanguage holds in languages.
		/// </summary>
		public readonly List<string> locales = new List<string>{
			"en", "ru", "es-eu", "es-la", "pt-eu", "pt-br", "fr", "de", "ja", "ko", "zh-s", "zh-t"
		};
		
		/// <summary>
		/// This order sets both the column order expected in the table file and the index returned
		/// by GetIndex.
		/// </summary>
		public readonly List<PseudoLanguage> languages = new List<PseudoLanguage> {
			PseudoLanguage.English, 
			PseudoLanguage.Russian, 
			PseudoLanguage.SpanishUA, 
			PseudoLanguage.SpanishLAT, 
			PseudoLanguage.PortugueseEU, 
			PseudoLanguage.PortugueseBR, 
			PseudoLanguage.French, 
			PseudoLanguage.German, 
			PseudoLanguage.Japanese, 
			PseudoLanguage.Korean, 
			PseudoLanguage.ChineseCN, 
			PseudoLanguage.ChineseTW
		};
		
		public List<PseudoLanguage> Languages { get { return languages; } }
		private PseudoLanguage currentLang;
		public PseudoLanguage CurrentLang { get { return currentLang; } }
		
		private const string TAG = "%tag";

		private class LangData {
			public int index;
			public PseudoLanguage sysLang;
			public Dictionary<string, CueData> cues = new Dictionary<string, CueData>();
			public LangData(int index, PseudoLanguage lang) {
				this.index = index;
				this.sysLang = lang;
			}
		}

		private class CueData {
			public string key;
			public string value;
			public CueData(string _key, string _value) {
				this.key = _key;
				this.value = _value;
			}
		}

		
		private Dictionary<PseudoLanguage, LangData> langs = new Dictionary<PseudoLanguage, LangData>();
		private LangData lang;
		
		public void Init () {
			conformity.Add(SystemLanguage.English, PseudoLanguage.English);
			conformity.Add(SystemLanguage.Russian, PseudoLanguage.Russian);

			// Must run before InitLang, because SetLanguage indexes langs and only Load fills it.
			Load("Localizations/localization", ()=>{});

			InitLang(Application.systemLanguage);
		}
		
		public void InitLang (SystemLanguage lang) {
			if(!conformity.ContainsKey(lang)) lang = SystemLanguage.English;
			InitLang(conformity[lang]);
		}
		
		public void InitLang (PseudoLanguage lang) {
			if(!languages.Contains(lang)) lang = PseudoLanguage.English;
			SetLanguage(lang);
		}
		
		public PseudoLanguage GetLanguage() {
			return this.lang.sysLang;
		}
		
		public int GetIndex(PseudoLanguage lang) {
			return langs[lang].index;
		}
		
		public string GetLocale(PseudoLanguage lang) {
			return locales[languages.IndexOf(lang)];
		}
		
		public void SetLanguage(PseudoLanguage newLang) {
			currentLang = newLang;
			// Throws KeyNotFoundException for a language missing from langs; InitLang turns such
			// languages into English first.
			lang = langs[newLang];
			OnLanguageChanged();
		}

		public bool Has(string key) {
			return lang.cues.ContainsKey(key);
		}

		public List<string> GetArray(string[] key) {
			var result = new List<string>();
			for (int i = 0; i < key.Length; i++) {
				CueData data;
				if(lang.cues.TryGetValue(key[i], out data)) {
					result.Add(data.value);
					continue;
				}
				Debug.LogError("Localization.Get: not found value for key="+key[i]);
				result.Add(key[i]);
			}
			return result;
		}

		public string Get(string key) {
			CueData data;
			if(lang.cues.TryGetValue(key, out data)) {
				return data.value;
			}
			Debug.LogError("Get key 1"+key);
			Debug.LogError("Localization.Get: not found value for key="+key);
			return key;
		}
		
		/// <summary>
		/// Replaces %tag with tags[0], %tag2 with tags[1], and so on, working from the last tag
		/// back. For example, "%tag got %tag2" with tags {"you", "5"} becomes "you got 5". Unlike
		/// Get(key), this overload indexes the dictionary directly, so a missing key throws.
		/// </summary>
		public string Get(string key, params string[] tags) {
			string value = lang.cues[key].value;
			for (int i = tags.Length - 1; i >= 0; i--) {
				string tag = (i == 0) ? TAG : TAG + (i+1);
				value = value.Replace(tag, tags[i]);
			}
			return value;
		}

		public void Load (string locPath, System.Action callback) {
				TextAsset ta = Resources.Load<TextAsset>(locPath);
				if (ta == null) {
					Debug.Log("Localization Load Failed :: can't load file " + locPath);
					callback();
					return;
				}
				string text = ta.text;
				Resources.UnloadAsset(ta);
				
				langs.Clear();
				int index = 0;
				foreach (PseudoLanguage lang in languages) {
					langs.Add(lang, new LangData(index, lang));
					index++;
				}
				// Defaults to the first language, so lookups work before any SetLanguage call.
				this.lang = langs[languages[0]];
				
				string[] pool = text.Split('\n');
				// Starts at 1, so the first line is skipped as a header. The <newline> markers
				// become real line breaks.
				for (int i = 1; i < pool.Length; i++) {
					pool[i] = pool[i].Replace("<newline>", "\n");
					string[] cues = pool[i].Trim().Split('\t');
					if(cues.Length == 0) continue;
					string key = cues[0];
					// Column j fills languages[j-1]. Extra columns are ignored, and a short row
					// leaves the later languages without that key. A repeated key throws from
					// Dictionary.Add.
					for (int j = 1, len = Mathf.Min(cues.Length, languages.Count + 1); j < len; j++) {
						langs[languages[j-1]].cues.Add(key, new CueData(key, cues[j]));
					}
				}
				
				callback();
		}
	}
}
