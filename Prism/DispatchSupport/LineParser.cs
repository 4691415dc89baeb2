using System;
using System.Globalization;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace DispatchSupport;

internal static class LineParser
{
    internal static readonly ATrace Tracer = Tracers.atrace("TDB2Loader");

    internal static int Counter;

    /// <summary>
    /// Null stands for F# None; only the first occurrence of prefix is examined.
    /// </summary>
    internal static FSharpOption<int> ParseIntAfterPrefix(string line, string prefix)
    {
        int index = line.IndexOf(prefix);

        if (index == -1)
            return null;

        int numStartIndex = index + prefix.Length;

        // Since `Add` or `Total` is always reported with a trailing number, we
        // overextend past `lineStr` to make the logic simpler.
        if (numStartIndex >= line.Length)
            return null;

        string numStr = line.Substring(numStartIndex);
        // .NET is able to parse embedded commas in numbers
        string[] numParts = numStr.Split(" ", StringSplitOptions.None);

        if (numParts.Length == 0)
            return null;

        string firstPart = numParts[0];

        // Only the first space-separated token is read: "1,234 rows" gives 1234, while a leading
        // space or an out-of-range value gives null.
        if (!int.TryParse(firstPart, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out int value))
            return null;

        return FSharpOption<int>.Some(value);
    }
}
