using System;

namespace Vallavan.Prism.Helpers
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The Unicode class provides functions for converting Unicode code points to characters or strings.
    /// </summary>
    public static class Unicode
    {
        /// <summary>
        /// Converts a string Unicode code point to a character.
        /// </summary>
        /// <param name="codepoint">
        /// The string code point to convert, which should be a 4-digit hexadecimal number.
        /// </param>
        /// <returns>
        /// The Unicode character corresponding to the given code point.
        /// </returns>
        public static char CodepointToChar(string codepoint) => !string.IsNullOrEmpty(codepoint) && codepoint.Length == 4 && int.TryParse(codepoint, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result) ? char.ConvertFromUtf32(result)[0] : throw new ArgumentException("Invalid Unicode string format.");

        /// <summary>
        /// Converts a string Unicode code point to a string.
        /// </summary>
        /// <param name="codepoint">
        /// The string code point to convert, which should be a 4-digit hexadecimal number.
        /// </param>
        /// <returns>
        /// The string containing the Unicode character corresponding to the given code point.
        /// </returns>
        public static string CodepointToString(string codepoint) => CodepointToChar(codepoint).ToString();
    }
}
