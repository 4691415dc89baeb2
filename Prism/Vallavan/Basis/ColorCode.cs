using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
    /// <summary>
    /// Contains functions to work with the color code.
    /// </summary>
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ColorCode
    {
        /// <summary>
        /// Three-digit codes double each digit ("#abc" becomes "#AABBCC"); other lengths are
        /// right-padded with '0' ("#12" becomes "#120000"), and longer ones are kept as they are.
        /// </summary>
        public static FSharpOption<string> normalize(string code)
        {
            // if the value is null, use "".
            code = code == null ? "" : code;
            // code => str: full code.
            string trimmed = code.TrimStart('#');
            string str = trimmed.Length == 3
                ? SeqModule.Fold<char, string>(HexConcatenator.Instance, "", trimmed)
                : trimmed.PadRight(6, '0');
            // try parsing the code as hex.
            uint parsed;
            // Parsing only validates. The returned text is str itself, so white space allowed by
            // these styles stays in it, and more than 8 hex digits overflow uint and give None.
            if (uint.TryParse(str, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowHexSpecifier,
                              CultureInfo.InvariantCulture, out parsed))
            {
                // construct a normalized value if parsing succeeded.
                return FSharpOption<string>.Some(string.Concat("#", str).ToUpper());
            }
            return null;
        }

        public static FSharpOption<string> parseExact(string code)
        {
            string value = code == null ? "" : code;
            // Only 7-character input reaches normalize, so short forms and padding never apply
            // here.
            if (value.Length == 7)
            {
                return normalize(code);
            }
            return null;
        }

        /// <summary>
        /// Appends each character twice.
        /// </summary>
        [Serializable]
        internal sealed class HexConcatenator : OptimizedClosures.FSharpFunc<string, char, string>
        {
            [DebuggerNonUserCode]
            internal HexConcatenator()
            {
            }

            public override string Invoke(string acc, char ch)
            {
                return acc + ch.ToString() + ch.ToString();
            }

            internal static readonly HexConcatenator Instance = new HexConcatenator();
        }
    }
}
