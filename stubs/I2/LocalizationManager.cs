// Stand-in for I2 Localization: languages and terms read from the game's Resources/I2Languages.json, parameters, re-localizing.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// The translations are the TextAsset "I2Languages" under Resources, a JSON object:
	/// "languages": the language names in order; "terms": each term name (category/name) with one
	/// translation per language, in that order. The first language is current until another is set.
	/// </summary>
	public static class LocalizationManager
	{
		private static readonly Regex ParamPattern = new Regex(@"\{\[(.+?)\]\}");

		public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

		private static LanguageData _data;
		private static string _currentLanguage;

		private static LanguageData Data => _data ??= JsonConvert.DeserializeObject<LanguageData>(Resources.Load<TextAsset>("I2Languages").text);

		/// <summary>
		/// Setting another language re-localizes every Localize component.
		/// </summary>
		public static string CurrentLanguage
		{
			get => _currentLanguage ??= Data.languages.FirstOrDefault();
			set
			{
				if (value == CurrentLanguage)
				{
					return;
				}

				_currentLanguage = value;
				LocalizeAll(true);
			}
		}

		public static List<string> GetAllLanguages(bool SkipDisabled = true) => new List<string>(Data.languages);

		public static List<string> GetTermsList() => new List<string>(Data.terms.Keys);

		/// <summary>
		/// The categories of the terms: the part of a term's name before its last '/'.
		/// </summary>
		public static List<string> GetCategories()
		{
			return Data.terms.Keys.Where(t => t.Contains('/')).Select(t => t.Substring(0, t.LastIndexOf('/'))).Distinct().ToList();
		}

		/// <summary>
		/// The term's text in the current language as written in the data, parameters left in
		/// place; null for an unknown term.
		/// </summary>
		public static string GetTranslation(string Term)
		{
			var index = Data.languages.IndexOf(CurrentLanguage);
			return Term != null && index >= 0 && Data.terms.TryGetValue(Term, out var texts) && index < texts.Count ? texts[index] : null;
		}

		public static string GetTermTranslation(string Term) => GetTranslation(Term);

		public static void LocalizeAll(bool Force = false)
		{
			foreach (var localize in Object.FindObjectsOfType<Localize>())
			{
				localize.OnLocalize(Force);
			}
		}

		/// <summary>
		/// Fills each {[NAME]} from the parameter managers on the root object, then the global
		/// ones; the first value found wins, and a value that names a term is shown translated.
		/// Parameters no manager knows are left as they are.
		/// </summary>
		internal static string ApplyLocalizationParams(string translation, GameObject root)
		{
			if (translation == null || !translation.Contains("{["))
			{
				return translation;
			}

			var managers = root.GetComponents<ILocalizationParamsManager>()
				.Concat(ParamManagers.Where(m => !(m is Object o) || o != null))
				.ToList();

			return ParamPattern.Replace(translation, match =>
			{
				var value = managers.Select(m => m.GetParameterValue(match.Groups[1].Value)).FirstOrDefault(v => v != null);
				return value == null ? match.Value : GetTranslation(value) ?? value;
			});
		}

		private class LanguageData
		{
			public List<string> languages = new List<string>();
			public Dictionary<string, List<string>> terms = new Dictionary<string, List<string>>();
		}
	}

	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}
}
