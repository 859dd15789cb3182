using RalveZa.UI.Strings;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides methods to handle the {%name%} tokens of the localized strings.
    /// </summary>
    public static class TokenHelper
    {
        /// <summary>
        /// The capturing group makes Regex.Split keep each token in its result. A token name cannot
        /// contain "%".
        /// </summary>
        private static readonly Regex _TokenRegex = new Regex(@"(\{%[^%]*%\})");

        /// <summary>
        /// Replaces the first occurrence of a token by a value.
        /// </summary>
        /// <param name="text">The text holding the token.</param>
        /// <param name="token">The token, e.g. "{%value%}".</param>
        /// <param name="value">The value replacing the token.</param>
        /// <returns>The text with the token replaced; the text itself if it does not hold the token.</returns>
        public static string ReplaceToken(string text, string token, string value)
        {
            // Null or empty text or token leaves the text unchanged.
            int index = string.IsNullOrEmpty(text) || string.IsNullOrEmpty(token) ? -1 : text.IndexOf(token);
            if (index < 0)
            {
                return text;
            }

            // Only the first occurrence is replaced. A null value removes the token, because
            // concatenation treats null as empty.
            return text.Substring(0, index) + value + text.Substring(index + token.Length);
        }

        /// <summary>
        /// Splits a text into its plain parts and its {%name%} tokens, in order.
        /// </summary>
        /// <param name="text">The text to split.</param>
        /// <returns>The parts of the text; a token keeps its braces.</returns>
        public static List<string> SplitToken(string text)
        {
            // Split yields empty strings where a token starts or ends the text or where two tokens
            // touch; these are dropped. Null text gives an empty list.
            return _TokenRegex.Split(text ?? string.Empty).Where(part => part.Length > 0).ToList();
        }

        /// <summary>
        /// Gets the localized string a {%name%} token names.
        /// </summary>
        /// <param name="token">The token, e.g. "{%Onboarding_Privacy_Paragraph_Link1%}".</param>
        /// <returns>The localized string of the resource "name".</returns>
        public static string GetString(string token)
        {
            // Strips the two characters on each side: "{%A%}" gives "A". A token shorter than four
            // characters throws. A missing resource gives null.
            return Resources.ResourceManager.GetString(token.Substring(2, token.Length - 4), Resources.Culture);
        }
    }
}
