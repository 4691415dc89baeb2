using System;

namespace Vallavan.Basis
{
    public static partial class FnvHash
    {
        // 32-bit FNV-1a over the UTF-16LE bytes of the text (the name hash of XLIFF ids), as a signed value widened to long.
        public static long ofCharSpan(ReadOnlySpan<char> text)
        {
            uint h = 2166136261;
            foreach (char c in text) { h = (h ^ (byte)c) * 16777619u; h = (h ^ (byte)(c >> 8)) * 16777619u; }
            // Values with the top bit set come out negative, so every result lies within int's
            // range.
            return (int)h;
        }
    }
}
