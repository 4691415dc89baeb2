/*
 * Checks how FilePath normalises, combines under a root and answers parent, name and extension
 * queries, how paths and names compare with or without case, and how a watched folder reports
 * changes. FilePath.New normalises its input; FilePath.NewFilePath, the union case constructor,
 * takes the string as given, so TryCombine is also fed paths whose ".." segments were never
 * folded. Comparisons take a PathComparison, and comparers built from one also drive a HashSet of
 * FileName. The watcher test writes a file twice in a temporary folder and expects one Created
 * event after the debounce.
 */
using System.IO;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;
using Vallavan.FileSystem.Internal;

namespace Prism.Tests;

public class FileSystemPathTests
{
  static FilePath P(string path) => FilePath.New(path);

  [Fact]
  public void PathsAreNormalised()
  {
    // Trace: the backslash becomes '/', "./" and the doubled '/' drop out, and "d/.." cancels,
    // leaving a/b/c/e.
    Assert.Equal("a/b/c/e", P(@"a\b/./c//d/../e").item);
    // Empty parts are skipped when joining, so three parts give two segments.
    Assert.Equal("a/b", FilePath.New("a", "", "b").item);
    // A leading ".." has nothing to cancel and is kept.
    Assert.Equal("../a", P("../a").item);
    // Both the leading and the trailing '/' survive; the trailing one is what IsDirectory reads.
    Assert.Equal("/tmp/x/", P("/tmp//x/").item);
    // Equality follows the normalised text, so two spellings of one path are equal.
    Assert.Equal(P("a/b"), P("a/./b"));
  }

  [Fact]
  public void CombiningStaysBelowTheRootAndRefusesAnEscapingPath()
  {
    var root = P("/work/root");
    Assert.Equal("/work/root/sub/a.al", root.TryCombine(P("sub/a.al")).Value.item);
    // "sub/../a.al" folds to "a.al", which lands directly under the root.
    Assert.Equal("/work/root/a.al", root.TryCombine(P("sub/../a.al")).Value.item);
    Assert.Equal("x/y", FilePath.Empty.TryCombine(P("x/y")).Value.item);
    // A path that climbs above the root gives null instead of a path outside it.
    Assert.Null(root.TryCombine(P("../other")));
    Assert.Null(root.TryCombine(P("sub/../../other")));
    // Here the ".." segments are not folded up front, yet two levels up from one segment is still
    // refused.
    Assert.Null(root.TryCombine(FilePath.NewFilePath("a/../../b")));
    // An absolute path is refused rather than replacing the root.
    Assert.Null(root.TryCombine(FilePath.NewFilePath("/etc/passwd")));
  }

  [Fact]
  public void ParentNameAndExtension()
  {
    var path = P("pkg/sub/app.xlf");
    Assert.Equal("pkg/sub", path.Parent.item);
    Assert.True(P("app.json").Parent.IsEmpty);
    Assert.Equal("/", P("/app.json").Parent.item);
    Assert.Equal("app.xlf", path.LastNameAsPath.item);
    Assert.Equal("pkg/sub/app.xlf.lz4", path.ChangeExtension(".xlf.lz4").item);
    Assert.True(path.ChangeExtension(".xlf.lz4").HasExtension(".xlf.lz4", PathComparison.CaseSensitive));
    // The extension matches with or without its leading dot.
    Assert.True(P("a/SymbolReference.json").HasExtension("json", PathComparison.CaseSensitive));
    // With no dot there is no extension, even though the name ends in the same letters.
    Assert.False(P("a/notjson").HasExtension("json", PathComparison.CaseSensitive));
    Assert.True(P("pkg/sub/").IsDirectory);
    Assert.Equal("sub", P("pkg/sub/").LastNameAsPath.item);
    Assert.False(path.IsDirectory);
  }

  [Fact]
  public void PathsAndNamesCompareWithOrWithoutCase()
  {
    Assert.True(P("x/APP.JSON").HasLastName("app.json", PathComparison.CaseInsensitive));
    Assert.False(P("x/APP.JSON").HasLastName("app.json", PathComparison.CaseSensitive));
    Assert.True(P("x/Page.AL").HasExtension(".al", PathComparison.CaseInsensitive));
    Assert.False(P("x/Page.AL").HasExtension(".al", PathComparison.CaseSensitive));

    var insensitive = FilePathEqualityComparer.New(PathComparison.CaseInsensitive);
    var sensitive = FilePathEqualityComparer.New(PathComparison.CaseSensitive);
    Assert.True(insensitive.Equals(P("Src/A.al"), P("src/a.AL")));
    // The insensitive comparer hashes both spellings alike, which HashSet lookups need.
    Assert.Equal(insensitive.GetHashCode(P("Src/A.al")), insensitive.GetHashCode(P("src/a.AL")));
    Assert.False(sensitive.Equals(P("Src/A.al"), P("src/a.AL")));

    var names = new HashSet<FileName>(FileNameEqualityComparer.New(insensitive)) { FileName.NewFile(P("Src/A.al")) };
    Assert.Contains(FileName.NewFile(P("src/a.AL")), names);
    // File and Directory cases differ even when their paths are equal.
    Assert.DoesNotContain(FileName.NewDirectory(P("src/a.AL")), names);

    // Null for the comparison (F# None) matches regardless of case here, while an explicit
    // CaseSensitive makes the same name fail.
    Assert.True(FileName.NewFile(P("pkg/.PRISM-COMMIT")).Matches(FilePathPattern.HasLastName(".prism-commit", null)));
    Assert.False(FileName.NewFile(P("pkg/.PRISM-COMMIT")).Matches(FilePathPattern.HasLastName(".prism-commit", FSharpOption<PathComparison>.Some(PathComparison.CaseSensitive))));
  }

  [Fact]
  public void WatchedFolderReportsACreatedFileOnceAfterTheDebounce()
  {
    var folder = Directory.CreateTempSubdirectory("prism-watch-").FullName;
    try
    {
      var events = new List<FileSystemEvent>();
      using var first = new ManualResetEventSlim();
      using var subscription = FileSystemObservable
        .Create(P(folder), PathRecursionDepth.NewDownTo(0), true, TimeSpan.FromMilliseconds(300))
        .Subscribe(e => { lock (events) events.Add(e); first.Set(); });

      var file = Path.Combine(folder, "new.al");
      // Writing and then appending makes more than one raw change inside the 300 ms debounce
      // window.
      File.WriteAllText(file, "codeunit 50100 X { }");
      File.AppendAllText(file, "\n");

      Assert.True(first.Wait(TimeSpan.FromSeconds(10)), "no event within 10 s");
      // Waiting well past the debounce lets a second event arrive, so Assert.Single would catch a
      // duplicate.
      Thread.Sleep(1000);
      lock (events)
      {
        var created = Assert.Single(events);
        Assert.Equal(WatcherChangeTypes.Created, created.Change);
        Assert.Equal(P(file), created.Path.Value);
      }
    }
    finally
    {
      Directory.Delete(folder, true);
    }
  }
}
