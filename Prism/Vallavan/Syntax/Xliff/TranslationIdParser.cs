/*
 * Turns a translation id, given as chars or UTF-8 bytes, into a TranslationNodeId.
 * TranslationIdEnumerator splits the id into parts, and TranslationNodeIdParser.parseRef parses a
 * part. parseExactlyOneNode demands exactly one part, parseFirstNode reads the first part and
 * ignores the rest, and parseFirstNodeU8 decodes bytes into a pooled buffer before handing off to
 * parseFirstNode. Empty input and malformed parts end in exceptions rather than a result value.
 */
using System;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax.Xliff;

public static class TranslationIdParser {

    /// <summary> Only valid for exactly on node </summary>
    public static TranslationNodeId parseExactlyOneNode(ReadOnlySpan<char> input) {
        if (input.Length == 0) throw new Exception("Empty character sequence");
        TranslationIdEnumerator enumerator = new TranslationIdEnumerator(input, -1, 0);
        // An input that yields no parts fails with a message that includes the whole input.
        if (!enumerator.MoveNext()) {
            return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<TranslationNodeId, TranslationNodeId>
            (new Microsoft.FSharp.Core.PrintfFormat<TranslationNodeId, Microsoft.FSharp.Core.Unit, string, TranslationNodeId, string>("Unexpected empty: %s%P()", new object[] { input.ToString() }, null));
        }
        var res1 = TranslationNodeIdParser.parseRef(enumerator.CurrentSpan);
        // A second successful MoveNext means more than one part, which fails here instead of the
        // extra parts being ignored as in parseFirstNode.
        if (enumerator.MoveNext()) {
            Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
            (new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, string, Microsoft.FSharp.Core.Unit, string>("Unexpected multiple id parts: %s%P()", new object[] { input.ToString() }, null));
        }
        var id = new TranslationNodeId(res1.Kind, res1.Name.ToString());
        return id;
    }

    /// <summary> parses the first node only!</summary>
    public static TranslationNodeId parseFirstNode(ReadOnlySpan<char> input) {
        if (input.Length == 0) throw new Exception("Empty character sequence");
        TranslationIdEnumerator enumerator = new TranslationIdEnumerator(input, -1, 0);
        if (!enumerator.MoveNext()) {
            return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<TranslationNodeId, TranslationNodeId>
            (new Microsoft.FSharp.Core.PrintfFormat<TranslationNodeId, Microsoft.FSharp.Core.Unit, string, TranslationNodeId, string>("Unexpected empty: %s%P()", new object[] { input.ToString() }, null));
        }
        var res1 = TranslationNodeIdParser.parseRef(enumerator.CurrentSpan);
        var id = new TranslationNodeId(res1.Kind, res1.Name.ToString());
        return id;
    }

    /// <summary>For performance use a buffer pool if possible </summary>
    public static TranslationNodeId parseFirstNodeU8(ReadOnlySpan<byte> input) {
        if (input.Length == 0) throw new Exception("Empty character sequence");
        // A UTF-8 sequence never decodes to more UTF-16 chars than it has bytes, so input.Length
        // chars is enough. The rented array may be longer, which is why only the decoded count is
        // sliced and parsed.
        var charArrayClone = System.Buffers.ArrayPool<char>.Shared.Rent(input.Length);
        try {
            var chars = System.Text.Encoding.UTF8.GetChars(input, charArrayClone);
            return parseFirstNode(charArrayClone.AsSpan(0, chars));
        }
        finally //ensure any used buffers are returned
        {
            System.Buffers.ArrayPool<char>.Shared.Return(charArrayClone, clearArray: false);
        }
    }
}
