/*
 * Exercises each file provider on a fresh temporary folder that is deleted after every test.
 * Providers are built on `PhysicalFileProvider` and then wrapped or combined: composite,
 * path-mapping, path-restricting, LZ4, memory-cached, memory-mirror, Git and access-control. Every
 * test writes a small tree through the provider API. It then checks reads, listings at given
 * depths, moves, deletes and refused operations, both through the provider and directly on disk.
 * `Names` sorts listings with an ordinal comparer, so the checks do not depend on each provider's
 * own order.
 */
using LibGit2Sharp;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Vallavan.Basis;
using Vallavan.FileSystem;
using IOPath = System.IO.Path;

namespace Prism.Tests;

/// The file providers of the file system, each on a folder the test makes and removes.
public sealed class FileProviderTests : IDisposable
{
  /// <summary>
  /// Each test instance gets its own temporary folder, because xUnit builds a new instance per
  /// test.
  /// </summary>
  readonly string folder = System.IO.Directory.CreateTempSubdirectory("prism-providers-").FullName;

  /// <summary>
  /// Deletes the folder recursively, including every subfolder a test created.
  /// </summary>
  public void Dispose() => System.IO.Directory.Delete(folder, true);

  /// <summary>
  /// A token that grants every access control, the default for physical providers.
  /// </summary>
  static readonly AccessControlToken everything = Token(Enum.GetValues<AccessControl>());

  static AccessControlToken Token(params AccessControl[] controls) => new("test", SetModule.OfArray(controls));

  /// <summary>
  /// F names a file and D names a directory. Directory names are formatted with a trailing slash in
  /// listings.
  /// </summary>
  static FileName F(string path) => FileName.NewFile(FilePath.New(path));

  static FileName D(string path) => FileName.NewDirectory(FilePath.New(path));

  /// <summary>
  /// Depth 0 lists only the entries directly under the start path, and each extra level goes one
  /// folder deeper.
  /// </summary>
  static PathRecursionDepth DownTo(uint levels) => PathRecursionDepth.NewDownTo(levels);

  /// <summary>
  /// Roots a case-sensitive physical provider at a subfolder of the test folder, creating that
  /// subfolder first.
  /// </summary>
  IFileProvider Physical(string sub = "", IAccessControlToken token = null)
  {
    var root = IOPath.Combine(folder, sub);
    System.IO.Directory.CreateDirectory(root);
    return PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(root), Serilog.Events.LogEventLevel.Verbose,
      Serilog.Core.Logger.None, FileNameFilter.Accept, token ?? everything, PathComparison.CaseSensitive, false, TimeSpan.Zero));
  }

  /// A provider holding a.txt, sub/b.txt and sub/deep/c.txt.
  IFileProvider Tree(string sub = "")
  {
    var provider = Physical(sub);
    provider.Create(D("sub/deep"));
    Write(provider, "a.txt", "alpha");
    Write(provider, "sub/b.txt", "beta");
    Write(provider, "sub/deep/c.txt", "gamma");
    return provider;
  }

  static void Write(IFileProvider provider, string path, string text)
  {
    // The writer is disposed before the stream, so its buffered text is flushed into the stream
    // before the stream closes.
    using var stream = provider.OpenWrite(F(path));
    using var writer = new System.IO.StreamWriter(stream);
    writer.Write(text);
  }

  static string Read(IFileProvider provider, string path)
  {
    using var stream = provider.OpenRead(F(path));
    return new System.IO.StreamReader(stream).ReadToEnd();
  }

  /// <summary>
  /// Ordinal sorting makes each expected array independent of the order the provider returns.
  /// </summary>
  static string[] Names(IEnumerable<FileName> names) => names.Select(n => n.Format).Order(StringComparer.Ordinal).ToArray();

  [Fact]
  public async Task PhysicalWritesReadsListsToADepthMovesAndDeletes()
  {
    await using var provider = Tree();

    Assert.Equal("beta", Read(provider, "sub/b.txt"));
    Assert.Equal("beta", System.IO.File.ReadAllText(IOPath.Combine(folder, "sub", "b.txt")));
    // At depth 0 only a.txt and sub/ appear. Depth 1 adds sub's children, and Bottom adds
    // sub/deep/c.txt.
    Assert.Equal(new[] { "a.txt", "sub/" }, Names(provider.List(FilePath.Empty, DownTo(0))));
    Assert.Equal(new[] { "a.txt", "sub/", "sub/b.txt", "sub/deep/" }, Names(provider.List(FilePath.Empty, DownTo(1))));
    Assert.Equal(new[] { "a.txt", "sub/", "sub/b.txt", "sub/deep/", "sub/deep/c.txt" }, Names(provider.List(FilePath.Empty, PathRecursionDepth.Bottom)));
    // Listing starts at sub/deep, but names stay relative to the provider root.
    Assert.Equal(new[] { "sub/deep/c.txt" }, Names(provider.List(FilePath.New("sub/deep"), DownTo(0))));

    provider.Move(F("a.txt"), FilePath.New("sub/moved.txt"));
    Assert.False(provider.Exists(F("a.txt")));
    Assert.Equal("alpha", Read(provider, "sub/moved.txt"));

    provider.Delete(F("sub/moved.txt"), DownTo(0));
    // Deleting a directory at Bottom depth removes all of its contents, leaving the test folder
    // empty.
    provider.Delete(D("sub"), PathRecursionDepth.Bottom);
    Assert.False(provider.Exists(D("sub")));
    Assert.Empty(System.IO.Directory.EnumerateFileSystemEntries(folder));
  }

  [Fact]
  public async Task CompositePicksTheNewestProviderAndDeletesFromAll()
  {
    await using var older = Physical("older");
    await using var newer = Physical("newer");
    Write(older, "a.txt", "old");
    Write(older, "only-old.txt", "x");
    Write(newer, "a.txt", "new");
    var composite = new CompositeFileProvider(FileNameFilter.Accept, new Uri("urn:composite"));
    composite.AddProvider(older);
    // When providers hold the same path, the one added last wins, so "newer" must be added after
    // "older".
    composite.AddProvider(newer);
    IFileProvider provider = composite;

    Assert.Equal("new", Read(provider, "a.txt"));
    // The listing merges both providers and shows a.txt only once.
    Assert.Equal(new[] { "a.txt", "only-old.txt" }, Names(provider.List(FilePath.Empty, PathRecursionDepth.Bottom)));

    // A delete through the composite removes the file from every provider that holds it.
    provider.Delete(F("a.txt"), DownTo(0));
    Assert.False(older.Exists(F("a.txt")));
    Assert.False(newer.Exists(F("a.txt")));
  }

  [Fact]
  public async Task DownAndUpMapPathsBothWays()
  {
    await using var provider = Tree();
    // down strips the "sub" prefix, and up adds "mnt/x" on top of that, so "mnt/x/deep/c.txt"
    // reaches sub/deep/c.txt on disk.
    IFileProvider down = new DownFileProvider(provider, FilePath.New("sub"));
    var up = UpFileProvider.New(down, FilePath.New("mnt/x"));

    Assert.Equal("beta", Read(down, "b.txt"));
    Assert.Equal(new[] { "b.txt", "deep/", "deep/c.txt" }, Names(down.List(FilePath.Empty, PathRecursionDepth.Bottom)));
    Assert.Equal("deep/c.txt", ((FileSystemInfo.File)down.TryGet(F("deep/c.txt")).Value).item.path.item);

    Assert.Equal("gamma", Read(up, "mnt/x/deep/c.txt"));
    Assert.Equal(new[] { "mnt/" }, Names(up.List(FilePath.Empty, DownTo(0))));
    // The prefix folders count as levels: mnt/ is level 0, mnt/x/ is level 1, and sub's own
    // entries appear at level 2.
    Assert.Equal(new[] { "mnt/", "mnt/x/", "mnt/x/b.txt", "mnt/x/deep/" }, Names(up.List(FilePath.Empty, DownTo(2))));
    Assert.Equal("mnt/x/b.txt", ((FileSystemInfo.File)up.TryGet(F("mnt/x/b.txt")).Value).item.path.item);
    Assert.True(up.Exists(D("mnt")));
    // Under up, a name without the prefix is not found.
    Assert.False(up.Exists(F("b.txt")));

    Write(up, "mnt/x/new.txt", "through both");
    Assert.Equal("through both", System.IO.File.ReadAllText(IOPath.Combine(folder, "sub", "new.txt")));
  }

  [Fact]
  public async Task PathRestrictedRefusesAPathOutsideItsRoot()
  {
    await using var provider = Tree();
    IFileProvider restricted = new PathRestrictedFileProvider(provider, FilePath.New("sub/deep"));

    // Paths stay relative to the inner provider's root, not to the restricted folder.
    Assert.Equal("gamma", Read(restricted, "sub/deep/c.txt"));
    Assert.Equal(new[] { "sub/deep/", "sub/deep/c.txt" }, Names(restricted.List(FilePath.Empty, PathRecursionDepth.Bottom)));
    // Exists answers false outside the allowed folder, while opening a path there throws.
    Assert.False(restricted.Exists(F("sub/b.txt")));
    Assert.Throws<UnauthorizedAccessException>(() => restricted.OpenRead(F("sub/b.txt")));
    Assert.Throws<UnauthorizedAccessException>(() => restricted.OpenWrite(F("a.txt")));
  }

  [Fact]
  public async Task LZ4RoundTripsContent()
  {
    await using var provider = Physical();
    var lz4 = LZ4FileProvider.New(provider);
    // Repeated text, 200 copies of one line, so the compressed file is clearly smaller than the
    // text.
    var text = string.Concat(Enumerable.Repeat("codeunit 50100 Compressed { }\n", 200));

    Write(lz4, "code.al.lz4", text);

    Assert.Equal(text, Read(lz4, "code.al.lz4"));
    var raw = System.IO.File.ReadAllBytes(IOPath.Combine(folder, "code.al.lz4"));
    // The file on disk starts with fixed header bytes and is shorter than the text, which shows
    // the content was stored compressed rather than as plain text.
    Assert.Equal(new byte[] { 0x04, 0x22, 0x4D, 0x18 }, raw[..4]);
    Assert.True(raw.Length < text.Length);
  }

  [Fact]
  public async Task MemoryCachedServesCachedBytesAndRefusesWritesWhileCaching()
  {
    var provider = Tree();
    var cached = (MemoryCachedFileProvider)MemoryCachedFileProvider.New(
      new MemoryCachedFileProviderOptions(provider, Serilog.Core.Logger.None, null, FileNameFilter.Accept));
    // Disposes the inner provider when the test ends.
    await using var _ = cached.Provider;

    Assert.Equal("alpha", Read(cached, "a.txt"));
    // The file changes on disk after the first read, yet the cached bytes are still served.
    System.IO.File.WriteAllText(IOPath.Combine(folder, "a.txt"), "changed");
    Assert.Equal("alpha", Read(cached, "a.txt"));
    // One read file gives one cache entry.
    Assert.Equal(1, cached.CacheEntryCount);
    // While caching is on, writes and moves are refused with InvalidOperationException.
    Assert.Throws<InvalidOperationException>(() => cached.Provider.OpenWrite(F("a.txt")));
    Assert.Throws<InvalidOperationException>(() => cached.Provider.Move(F("a.txt"), FilePath.New("b.txt")));

    // With caching off, reads go to disk again and see the changed text.
    cached.IsCacheEnabled = false;
    Assert.Equal("changed", Read(cached, "a.txt"));
  }

  [Fact]
  public async Task MemoryMirrorsAPhysicalTree()
  {
    await using var provider = Tree("physical");

    var mirror = await FSharpAsync.StartAsTask(MemoryFileProvider.MirrorAsync(provider), null, null);
    var sub = await FSharpAsync.StartAsTask(MemoryFileProvider.MirrorAsync(provider, FilePath.New("sub")), null, null);
    // The physical folder is deleted before any check, so every later read must come from the
    // mirrored memory copy.
    System.IO.Directory.Delete(IOPath.Combine(folder, "physical"), true);

    Assert.Equal(new[] { "a.txt", "sub/", "sub/b.txt", "sub/deep/", "sub/deep/c.txt" }, Names(mirror.List(FilePath.Empty, PathRecursionDepth.Bottom)));
    Assert.Equal(new[] { "a.txt", "sub/", "sub/b.txt", "sub/deep/" }, Names(mirror.List(FilePath.Empty, DownTo(1))));
    Assert.Equal("gamma", Read(mirror, "sub/deep/c.txt"));
    // Mirroring from sub re-roots the copy, so its paths drop the "sub/" prefix.
    Assert.Equal(new[] { "b.txt", "deep/", "deep/c.txt" }, Names(sub.List(FilePath.Empty, PathRecursionDepth.Bottom)));
    Assert.Equal("beta", Read(sub, "b.txt"));
  }

  [Fact]
  public async Task GitListsAndReadsAFileOfACommittedRepository()
  {
    var work = IOPath.Combine(folder, "repo");
    Repository.Init(work);
    using (var repository = new Repository(work))
    {
      System.IO.Directory.CreateDirectory(IOPath.Combine(work, "src"));
      System.IO.File.WriteAllText(IOPath.Combine(work, "app.json"), "{ }");
      System.IO.File.WriteAllText(IOPath.Combine(work, "src", "x.al"), "codeunit 50100 X { }");
      Commands.Stage(repository, "*");
      var signature = new Signature("Test", "test@example.com", DateTimeOffset.Now);
      repository.Commit("first", signature, signature);
    }
    // The working copy changes after the commit, yet the provider returns the committed content.
    System.IO.File.WriteAllText(IOPath.Combine(work, "src", "x.al"), "not committed");

    await using IFileProvider git = GitFileProvider.New(FilePath.New(work));

    Assert.Equal(new[] { "app.json", "src/", "src/x.al" }, Names(git.List(FilePath.Empty, PathRecursionDepth.Bottom)));
    Assert.Equal(new[] { "src/x.al" }, Names(git.List(FilePath.New("src"), DownTo(0))));
    Assert.Equal("codeunit 50100 X { }", Read(git, "src/x.al"));
    Assert.True(git.Exists(D("src")));
    Assert.False(git.Exists(F("missing.al")));
    // The Git provider is read-only, and a write is refused with NotSupportedException.
    Assert.Throws<NotSupportedException>(() => git.OpenWrite(F("app.json")));
  }

  [Fact]
  public async Task AccessControlRefusesAnOperationTheTokenDoesNotAllow()
  {
    await using var provider = Tree();
    // A wrapper whose token allows only Read refuses both writing and deleting.
    IFileProvider readOnly = new AccessControlFileProvider(provider, Token(AccessControl.Read));

    Assert.Equal("alpha", Read(readOnly, "a.txt"));
    Assert.Throws<UnauthorizedAccessException>(() => readOnly.OpenWrite(F("a.txt")));
    Assert.Throws<UnauthorizedAccessException>(() => readOnly.Delete(F("a.txt"), DownTo(0)));

    // A physical provider with a Read and Write token still refuses Delete, so the check also
    // applies inside the physical provider itself.
    await using var physicalNoDelete = Physical("", Token(AccessControl.Read, AccessControl.Write));
    Assert.Throws<UnauthorizedAccessException>(() => physicalNoDelete.Delete(F("a.txt"), DownTo(0)));
    Assert.True(provider.Exists(F("a.txt")));
  }
}
