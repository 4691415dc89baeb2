using System;

namespace Vallavan.Workspace.Recorder;

// Path helpers PathTools and WorkspaceRecorderUtils call but do not hold.
public static partial class PathTools
{
    /// The name with every invalid character replaced by '_'.
    internal static string asValid(ReadOnlySpan<char> name, ReadOnlySpan<char> invalid)
    {
        // The input is copied, so the caller's span is never changed. For example, "a:b" with ':'
        // invalid becomes "a_b".
        var chars = name.ToArray();
        for (var i = 0; i < chars.Length; i++) if (invalid.Contains(chars[i])) chars[i] = '_';
        return new string(chars);
    }
}

public static partial class WorkspaceRecorderUtils
{
    /// The full path of a path relative to a directory.
    internal static string pathCombine(string directory, string path) => System.IO.Path.GetFullPath(System.IO.Path.Combine(directory, path));
}
