namespace I2.Loc
{
	/// <summary>
	/// The program's short way to localized text: a term the language source lacks reads as the
	/// term itself, so a missing translation shows its key.
	/// </summary>
	public static class I2LocUtil
	{
		public static string Get(string term)
		{
			string text = LocalizationManager.GetTranslation(term);
			return string.IsNullOrEmpty(text) ? term : text;
		}

		/// <summary>
		/// The term's text with its {0}, {1}... filled from args, e.g. "Level {0}" and 3 give
		/// "Level 3".
		/// </summary>
		public static string GetParam(string term, params object[] args)
		{
			return string.Format(Get(term), args);
		}
	}
}
