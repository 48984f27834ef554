// Stand-in for the SmartLocalization plug-in: LanguageManager and SmartCultureInfo.
// Languages are the files <code>.txt found under AppContext.BaseDirectory + "Lang" (shipped from
// src/Lang/), each holding `key=value` lines ('#' starts a comment line, "\n" in a value is a new line).
// English ("en") is loaded first, or else the first language found.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;

		public SmartCultureInfo(string languageCode)
		{
			this.languageCode = languageCode;
		}
	}

	public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

	public class LanguageManager
	{
		static readonly object sync = new object();
		static LanguageManager instance;
		Dictionary<string, string> texts = new Dictionary<string, string>();

		public event ChangeLanguageEventHandler OnChangeLanguage;

		public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

		public static bool HasInstance
		{
			get { return instance != null; }
		}

		public static LanguageManager Instance
		{
			get
			{
				lock (sync)
				{
					if (instance == null)
					{
						instance = new LanguageManager();
						List<SmartCultureInfo> languages = instance.GetSupportedLanguages();
						string first = languages.Exists(c => c.languageCode == "en") ? "en" : (languages.Count > 0 ? languages[0].languageCode : null);
						if (first != null)
						{
							instance.ChangeLanguage(first);
						}
					}
					return instance;
				}
			}
		}

		static string LangFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Lang"); }
		}

		/// <summary>One entry per language file, sorted by code.</summary>
		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
			if (Directory.Exists(LangFolder))
			{
				List<string> files = new List<string>(Directory.GetFiles(LangFolder, "*.txt"));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					languages.Add(new SmartCultureInfo(Path.GetFileNameWithoutExtension(file)));
				}
			}
			return languages;
		}

		/// <summary>The system's language code when a file exists for it, else an empty string.</summary>
		public string GetSupportedSystemLanguageCode()
		{
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return File.Exists(Path.Combine(LangFolder, code + ".txt")) ? code : string.Empty;
		}

		public void ChangeLanguage(SmartCultureInfo culture)
		{
			ChangeLanguage(culture.languageCode);
		}

		/// <summary>Loads the language's texts and tells the listeners; an unknown code changes nothing.</summary>
		public void ChangeLanguage(string languageCode)
		{
			string file = Path.Combine(LangFolder, languageCode + ".txt");
			if (!File.Exists(file))
			{
				return;
			}
			Dictionary<string, string> loaded = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq <= 0)
				{
					continue;
				}
				loaded[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			texts = loaded;
			CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
			if (OnChangeLanguage != null)
			{
				OnChangeLanguage(this);
			}
		}

		/// <summary>The current language's text for the key, or null when it has none.</summary>
		public string GetTextValue(string key)
		{
			string value;
			return texts.TryGetValue(key, out value) ? value : null;
		}
	}
}
