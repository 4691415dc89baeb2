/*
 * Makes arbitrary names usable on the file system by passing them through asValid with the
 * platform's invalid path or file-name characters, which are read once from Path and cached.
 * asVirtualPath cleans each segment of a split path separately.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using Cysharp.Text;
using Microsoft.FSharp.Core;

namespace Vallavan.Workspace.Recorder;

public static partial class PathTools
{
    internal static ReadOnlyMemory<char> invalidPathChars { get; } = new(Path.GetInvalidPathChars());
    internal static ReadOnlyMemory<char> invalidFileNameChars { get; } = new(Path.GetInvalidFileNameChars());
    public static string asValidFileName(ReadOnlySpan<char> name) => asValid(name, invalidFileNameChars.Span);
    public static string asValidPath(ReadOnlySpan<char> name) => asValid(name, invalidPathChars.Span);
    public static string asVirtualPath(string name)
    {
        using var newPath = ZString.CreateStringBuilder();
        var structural = true;
        // Splitting on backslash, slash and colon with empty entries removed turns "C:\a//b" into
        // C, a, b, which becomes "C/a/b" where the separator is '/'; empty input yields "".
        foreach (var item in name.Split(["\\", "/", ":"], StringSplitOptions.RemoveEmptyEntries))
        {
            if (structural) structural = false;
            else newPath.Append(Path.DirectorySeparatorChar);
            var value = asValidFileName(item);
            newPath.Append(value);
        }
        return newPath.ToString();
    }
}
