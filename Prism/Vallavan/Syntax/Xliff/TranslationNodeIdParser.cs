/*
 * Splits one id part of the form kind, space, name into a TranslationNodeKind and the name span.
 * It fails on input without a space and on input that contains any dash.
 */
using System;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax.Xliff;

public static class TranslationNodeIdParser {
    public static TranslationNodeIdRef parseRef(ReadOnlySpan<char> input) {
        var spaceIndex = input.IndexOf(' ');
        if (spaceIndex == -1) {
            Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
            (new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, string, Microsoft.FSharp.Core.Unit, string>("Invalid TranslationNodeId - missing pair: %s%P()", new object[] { input.ToString() }, null));
        }
        var dashIndex = input.IndexOf('-');
        if (dashIndex != -1) {
            Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
            (new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, string, Microsoft.FSharp.Core.Unit, string>("Invalid TranslationNodeId - too many pairs: %s%P()", new object[] { input.ToString() }, null));
        }
        // The split is at the first space, so "Table Foo Bar" gives kind "Table" and name "Foo
        // Bar". The kind text must parse as a TranslationNodeKind member, or Enum.Parse throws.
        var kindSpan = input[0..spaceIndex];
        var idSpan = input[(spaceIndex + 1)..];
        return new(
          Enum.Parse<Vallavan.Syntax.Xliff.TranslationNodeKind>(kindSpan)
          , idSpan);
    }
}
