using System;
using System.Globalization;
using System.Text.Unicode;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Syntax.Xliff;
/// <summary>
/// Can either be ID or name hash
/// </summary>
public static class TranslationNodeHash {

    /// <summary>
    /// Offsets the hash by int.MaxValue before formatting; invariant culture keeps the digits and
    /// sign the same on every machine.
    /// </summary>
    public static string ofSpan(ReadOnlySpan<char> name) {
        return (FnvHash.ofCharSpan(name) + int.MaxValue).ToString(CultureInfo.InvariantCulture);
    }
}
