using System;
using System.IO;
using System.Reactive.Linq;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// A change under a watched physical folder, with its physical path (None: the watcher overflowed, anything may have changed).
[Serializable]
public sealed class FileSystemEvent(WatcherChangeTypes change, FSharpOption<FilePath> path)
{
  public WatcherChangeTypes Change => change;
  public FSharpOption<FilePath> Path => path;
}

/// Functions over <see cref="FileSystemEvent"/>.
public static class FileSystemEvents
{
  public static FileProviderEvent toFileProviderEvent(FSharpFunc<FilePath, FilePath> mapping, FileSystemEvent ev) =>
    new(ev.Change, OptionModule.Map(mapping, ev.Path));
}

/// A change that a provider reports through Observe, with its path in the provider (None: anything may have changed).
[Serializable]
public sealed class FileProviderEvent(WatcherChangeTypes change, FSharpOption<FilePath> path)
{
  public WatcherChangeTypes Change => change;
  public FSharpOption<FilePath> Path => path;
}

/// Functions over <see cref="FileProviderEvent"/>.
public static class FileProviderEvents
{
  public static FileProviderEvent mapPath(FSharpFunc<FilePath, FilePath> mapping, FileProviderEvent ev) =>
    new(ev.Change, OptionModule.Map(mapping, ev.Path));
}

/// A FileSystemWatcher on a physical folder as an observable: Created, Changed and Deleted (a rename is Deleted then Created) down to the given depth; with debounce, one event a path once it has been quiet for the interval (Created then Changed stays Created).
public static class FileSystemObservable
{
  public static IObservable<FileSystemEvent> Create(FilePath path, PathRecursionDepth depth, bool debounce, TimeSpan interval)
  {
    // Watcher callbacks can arrive on several threads. Synchronize below keeps the calls to the
    // observer one at a time. Returning the watcher from here makes unsubscribing dispose it.
    var events = Observable.Create<FileSystemEvent>(observer =>
    {
      // Tag 1 has no depth limit. Otherwise subdirectories are watched only when the depth is
      // above 0.
      var watcher = new FileSystemWatcher(path.item) { IncludeSubdirectories = depth.Tag == 1 || depth.item > 0 };
      void raise(WatcherChangeTypes change, string name, string fullPath)
      {
        // The name is relative to the watched folder. Depth n lets through up to n + 1 segments,
        // so depth 0 passes "a.txt" but not "sub/a.txt".
        if (depth.Tag == 1 || PathSyntax.PathSegments(name).Length <= depth.item + 1)
          observer.OnNext(new(change, FSharpOption<FilePath>.Some(FilePath.New(fullPath))));
      }
      watcher.Created += (_, e) => raise(WatcherChangeTypes.Created, e.Name, e.FullPath);
      watcher.Changed += (_, e) => raise(WatcherChangeTypes.Changed, e.Name, e.FullPath);
      watcher.Deleted += (_, e) => raise(WatcherChangeTypes.Deleted, e.Name, e.FullPath);
      watcher.Renamed += (_, e) => { raise(WatcherChangeTypes.Deleted, e.OldName, e.OldFullPath); raise(WatcherChangeTypes.Created, e.Name, e.FullPath); };
      watcher.Error += (_, e) =>
      {
        // An overflow becomes an event with no path, so subscribers can rescan and the sequence
        // keeps going. Any other watcher error ends the sequence.
        if (e.GetException() is InternalBufferOverflowException) observer.OnNext(new(WatcherChangeTypes.All, null));
        else observer.OnError(e.GetException());
      };
      watcher.EnableRaisingEvents = true;
      return watcher;
    }).Synchronize();

    // Overflow events share the key "". A group closes once it has had no event for the interval,
    // and Aggregate emits its one result then. Created followed by Changed keeps Created. Any
    // other pair keeps the later event, so Created then Deleted gives Deleted.
    return debounce
      ? events
          .GroupByUntil(e => e.Path is null ? "" : e.Path.Value.item, group => group.Throttle(interval))
          .SelectMany(group => group.Aggregate((first, next) =>
            first.Change == WatcherChangeTypes.Created && next.Change == WatcherChangeTypes.Changed ? first : next))
      : events;
  }
}
