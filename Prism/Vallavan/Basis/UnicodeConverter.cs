using System;
using System.Globalization;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
    /// <summary>
    /// The UnicodeConverter class.
    /// </summary>
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class UnicodeConverter
    {
        /// This function expects:
        /// * the input hexadecimal character string is expected to include at least one &#x character sequence.
        /// * characters following "&#x" up to the closing ";" are interpreted as hexadecimal code.
        public static int? glyphCodeToCodePoint(ReadOnlySpan<char> hex)
        {
            ReadOnlySpan<char> trimmedHex = hex.Trim();
            if (trimmedHex.IsEmpty) return null;
            // Only the first "&#x" counts, and any text before it is ignored.
            int startIdx = trimmedHex.IndexOf("&#x".AsSpan());
            if (startIdx == -1) return null;
            trimmedHex = trimmedHex.Slice(startIdx + 3);
            // After trimming, the text must end with ";". "&#x41;" gives 65, and "&#x;" gives null
            // because the empty digits fail to parse.
            if (!trimmedHex.EndsWith(";".AsSpan())) return null;
            trimmedHex = trimmedHex.Slice(0, trimmedHex.Length - 1);
            int i;
            // HexNumber takes plain hex digits only, with no sign or "0x". Eight digits with the
            // top bit set come out negative: "FFFFFFFF" gives -1.
            if (int.TryParse(trimmedHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out i))
                return i;
            return null;
        }

        public static char? glyphCodeChar(ReadOnlySpan<char> hex)
        {
            int? codePoint = glyphCodeToCodePoint(hex);
            // Only values from 0 to FFFF become a char. Negative values and code points beyond
            // FFFF give null.
            if (codePoint.HasValue && codePoint.Value >= char.MinValue && codePoint.Value <= char.MaxValue)
                return Convert.ToChar(codePoint.Value);
            return null;
        }
    }
}
