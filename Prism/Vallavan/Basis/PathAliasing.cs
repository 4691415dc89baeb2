/*
 * Turns an absolute path into an aliased form by matching it against well-known folders. The
 * folders are tried in a fixed order: Desktop, MyDocuments, CommonDocuments, LocalApplicationData,
 * ApplicationData, then the temp directory. The first match wins, so a path that fits several
 * folders takes the earlier alias. The result is Ok with that match, or Error holding the original
 * path when nothing matches.
 */
using System;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

/// <summary>
/// Path aliasing and aliased path generation methods.
/// </summary>
[RequireQualifiedAccess]
public static partial class PathAliasing {
  /// <summary>
  /// The alias is the enum member's name (for example "Desktop"), and the pattern is the folder
  /// path the runtime resolves for it.
  /// </summary>
  public static FSharpOption<PathAliasAnalysis> rewritePathWithSpecialFolderAlias(string pathToAlias, Environment.SpecialFolder specialFolder, StringComparison stringComparison) {
    return rewritePathWithPatternAlias(pathToAlias, specialFolder.ToString(), Environment.GetFolderPath(specialFolder), stringComparison);
  }

  public static FSharpResult<PathAliasAnalysis, string> rewritePathWithCommonAliasing(string pathToAlias, StringComparison stringComparison) {
    FSharpOption<PathAliasAnalysis> patternInput;
    var matchValue = rewritePathWithSpecialFolderAlias(pathToAlias, Environment.SpecialFolder.Desktop, stringComparison);
    // A null FSharpOption is None, meaning this folder did not match and the next candidate is
    // tried.
    if (matchValue == null) {
      FSharpOption<PathAliasAnalysis> matchValue_1;
      var matchValue_2 = rewritePathWithSpecialFolderAlias(pathToAlias, Environment.SpecialFolder.MyDocuments, stringComparison);
      if (matchValue_2 == null) {
        FSharpOption<PathAliasAnalysis> matchValue_3;
        var matchValue_4 = rewritePathWithSpecialFolderAlias(pathToAlias, Environment.SpecialFolder.CommonDocuments, stringComparison);
        if (matchValue_4 == null) {
          FSharpOption<PathAliasAnalysis> matchValue_5;
          var matchValue_6 = rewritePathWithSpecialFolderAlias(pathToAlias, Environment.SpecialFolder.LocalApplicationData, stringComparison);
          if (matchValue_6 == null) {
            FSharpOption<PathAliasAnalysis> matchValue_7;
            var matchValue_8 = rewritePathWithSpecialFolderAlias(pathToAlias, Environment.SpecialFolder.ApplicationData, stringComparison);
            if (matchValue_8 == null) {
              FSharpOption<PathAliasAnalysis> matchValue_9;
              // GetTempPath ends with a separator, so it is trimmed to look like the other folder
              // paths: "/tmp/" becomes "/tmp".
              var matchValue_10 = rewritePathWithPatternAlias(pathToAlias, "Temp", System.IO.Path.GetTempPath () is var tempPath && System.IO.Path.DirectorySeparatorChar == tempPath[tempPath.Length - 1] ? tempPath[..^1] : tempPath, stringComparison);
              if (matchValue_10 == null) {
                // Error carries the input unchanged.
                return FSharpResult<PathAliasAnalysis, string>.NewError(pathToAlias);
              } else {
                matchValue_7 = matchValue_10;
              }
            } else {
              matchValue_7 = matchValue_8;
            }
            matchValue_5 = matchValue_7;
          } else {
            matchValue_5 = matchValue_6;
          }
          matchValue_3 = matchValue_5;
        } else {
          matchValue_3 = matchValue_4;
        }
        matchValue_1 = matchValue_3;
      } else {
        matchValue_1 = matchValue_2;
      }
      patternInput = matchValue_1;
    } else {
      patternInput = matchValue;
    }
    // Every None branch either tries the next folder or returns Error, so patternInput is always
    // Some here and .Value cannot fail.
    return FSharpResult<PathAliasAnalysis, string>.NewOk(patternInput.Value);
  }
}
