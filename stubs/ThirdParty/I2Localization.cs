// Stand-in for I2 Localization (I2.Loc): terms read from the language source asset, and the localization component.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public class TermData
	{
		public string Term;
		// One text per language of the source; the first is the one in use.
		public string[] Languages;
	}

	/// <summary>
	/// The language source, loaded from Resources as "I2Languages".
	/// </summary>
	public class LanguageSourceAsset : ScriptableObject
	{
		public List<TermData> mTerms = new List<TermData>();
	}

	public static class LocalizationManager
	{
		private static Dictionary<string, string> translations;

		/// <summary>
		/// The term's text in the language in use, or null when the source lacks the term.
		/// </summary>
		public static string GetTranslation(string Term)
		{
			if (translations == null)
			{
				translations = new Dictionary<string, string>();
				LanguageSourceAsset source = Resources.Load<LanguageSourceAsset>("I2Languages");
				if (source != null)
				{
					foreach (TermData term in source.mTerms)
					{
						if (term.Languages != null && term.Languages.Length > 0)
						{
							translations[term.Term] = term.Languages[0];
						}
					}
				}
			}

			string text;
			return Term != null && translations.TryGetValue(Term, out text) ? text : null;
		}
	}

	/// <summary>
	/// The scene component that keeps the localization set up.
	/// </summary>
	public class LocalizationController : MonoBehaviour
	{
	}
}
