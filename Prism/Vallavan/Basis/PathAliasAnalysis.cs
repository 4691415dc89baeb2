using System;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

/// A path rewritten as an alias and the rest of the path below the aliased folder.
public sealed record PathAliasAnalysis(string OriginalPath, string Alias, string AliasedFolder, string RelativePath);

public static partial class PathAliasing
{
  /// Rewrites <paramref name="pathToAlias"/> when it lies in <paramref name="aliasedFolder"/>.
  public static FSharpOption<PathAliasAnalysis> rewritePathWithPatternAlias(string pathToAlias, string alias, string aliasedFolder, StringComparison stringComparison)
  {
    // An empty folder never matches; otherwise every path would count as lying inside it.
    if (string.IsNullOrEmpty(aliasedFolder) || !pathToAlias.StartsWith(aliasedFolder, stringComparison))
      return null;
    var rest = pathToAlias[aliasedFolder.Length..];
    // The prefix must end at a folder boundary. With folder "C:\Data", the path "C:\Database\x"
    // leaves "base\x" and is rejected. The path "C:\Data" itself leaves "" and matches.
    if (rest.Length > 0 && aliasedFolder[^1] != System.IO.Path.DirectorySeparatorChar && aliasedFolder[^1] != System.IO.Path.AltDirectorySeparatorChar && rest[0] != System.IO.Path.DirectorySeparatorChar && rest[0] != System.IO.Path.AltDirectorySeparatorChar)
      return null;
    // The relative part is kept without leading separators of either kind.
    return FSharpOption<PathAliasAnalysis>.Some(new PathAliasAnalysis(pathToAlias, alias, aliasedFolder, rest.TrimStart('/', '\\')));
  }
}
