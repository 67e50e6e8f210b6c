/*
 * Holds localization types: a request that pairs a term and source text with target language codes
 * and result slots, plus enums for spreadsheet update mode, term kind and translation flags.
 */
namespace I2.Loc
{
	public struct TranslationRequest
	{
        public string Term;
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
	}

    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms };
	public enum eTermType       { Text, Font, Texture, AudioClip, GameObject, Sprite, Material, Object };
	/// <summary>
	/// Byte-backed, so All is 255 with every bit set, covering both the Normal (1) and Touch (2)
	/// bits.
	/// </summary>
	public enum TranslationFlag : byte { AutoTranslated_Normal=1, AutoTranslated_Touch=2, AutoTranslated_All = 255 };
}
