// Stand-in for WinRT Windows.Globalization.Language: a language named by its BCP-47 tag.
namespace Windows.Globalization
{
    /// <summary>
    /// A language.
    /// </summary>
    public sealed class Language
    {
        /// <summary>
        /// Creates the language named <paramref name="languageTag"/>.
        /// </summary>
        public Language(string languageTag)
        {
            LanguageTag = languageTag;
        }

        /// <summary>
        /// Gets the BCP-47 tag of the language.
        /// </summary>
        public string LanguageTag { get; }
    }
}
