/*
 * Supplies the text encoding for the FnvHash module: UTF-16 little-endian (Encoding.Unicode),
 * assigned once in EncodingHolder's static constructor and handed back unchanged by every read of
 * the encoding property.
 */
using System.Diagnostics;
using App.SuspendableEvents;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class FnvHash
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static System.Text.Encoding encoding
        {
            get => EncodingHolder.Encoding;
        }
    }
}

namespace App.SuspendableEvents
{
    internal static class EncodingHolder
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly System.Text.Encoding Encoding;

        static EncodingHolder()
        {
            Encoding = System.Text.Encoding.Unicode;
        }
    }
}
