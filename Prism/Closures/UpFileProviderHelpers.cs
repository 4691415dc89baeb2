/*
 * Wraps an inner provider's results so that the paths it hands out pass through
 * UpFileProvider.resolvePath. TryGetResolvedInfo rebuilds a looked-up file or directory record
 * with only its path resolved. The mapper classes do the same for the paths inside provider
 * events. ListEntriesRecursive is a lazy listing whose cleanup closes whichever of its two
 * enumerators is open. Each helper holds the provider and calls resolvePath when it runs.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Vallavan.FileSystem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Closures
{
  internal static partial class UpFileProviderHelpers
  {
    /// <summary>
    /// Returns None when the inner provider has no entry, and treats any entry that is not a
    /// Directory as a File. A file at path p comes back with resolvePath(p) and the same full name,
    /// length, write time and content hash. A directory keeps its full name, write time and parent
    /// as given, so only its own path is resolved.
    /// </summary>
    internal static FSharpOption<FileSystemInfo> TryGetResolvedInfo(UpFileProvider provider, FileName fn)
    {
      FSharpOption<FileSystemInfo> fsharpOption = provider.fileProvider.TryGet(fn);
      if (fsharpOption != null)
      {
        FSharpOption<FileSystemInfo> option;
        if (!((object) (option = fsharpOption).Value is FileSystemInfo.Directory))
        {
          FileInfo filePath = ((FileSystemInfo.File) (object) option.Value).item;
          return FSharpOption<FileSystemInfo>.Some(FileSystemInfo.NewFile(new FileInfo(provider.resolvePath(filePath.path), filePath.fullName, filePath.length, filePath.lastWriteTime, filePath.contentHash)));
        }
        DirectoryInfo dirPath = ((FileSystemInfo.Directory) (object) option.Value).item;
        return FSharpOption<FileSystemInfo>.Some(FileSystemInfo.NewDirectory(new DirectoryInfo(provider.resolvePath(dirPath.path), dirPath.fullName, dirPath.lastWriteTime, dirPath.parent)));
      }
      return null;
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial struct AwaitResolveStateMachine : IAsyncStateMachine, IResumableStateMachine<TaskStateMachineData<Unit>>
    {
      /// <summary>
      /// State for a resumable task that returns Unit; awaiter keeps the pending ValueTask's
      /// awaiter while the machine is suspended, and savedExn holds an optional exception in that
      /// state.
      /// </summary>
      public TaskStateMachineData<Unit> Data;
      public int ResumptionPoint;
      public UpFileProvider _;
      public ValueTaskAwaiter awaiter;
      public FSharpOption<Exception> savedExn;

      int IResumableStateMachine<TaskStateMachineData<Unit>>.ResumptionPoint => ResumptionPoint;

      TaskStateMachineData<Unit> IResumableStateMachine<TaskStateMachineData<Unit>>.Data
      {
        get => Data;
        set => Data = value;
      }
    }

    [Serializable]
    [DebuggerNonUserCode]
    internal sealed partial class AwaitResolveFunc : FSharpFunc<Unit, Task<Unit>>
    {
      /// <summary>
      /// The provider that the unit-to-task function works on.
      /// </summary>
      public UpFileProvider _;

      internal AwaitResolveFunc(UpFileProvider _) => this._ = _;
    }

    /// <summary>
    /// Function form of resolvePath, passed to FileProviderEvents.mapPath.
    /// </summary>
    [Serializable]
    [DebuggerNonUserCode]
    internal sealed class ResolvePathMapper : FSharpFunc<FilePath, FilePath>
    {
      public UpFileProvider _;

      internal ResolvePathMapper(UpFileProvider _) => this._ = _;

      public override FilePath Invoke(FilePath filePath) => _.resolvePath(filePath);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class MapPathEventMapper
    {
      public UpFileProvider _;

      public MapPathEventMapper(UpFileProvider _) => this._ = _;

      /// <summary>
      /// Builds a new ResolvePathMapper for each event, so mapPath rewrites the event's paths
      /// through the provider's current resolvePath.
      /// </summary>
      internal FileProviderEvent Invoke(FileProviderEvent ev) => FileProviderEvents.mapPath(new ResolvePathMapper(_), ev);
    }

    /// <summary>
    /// Same mapping as ResolvePathMapper, held as a separate function object.
    /// </summary>
    [Serializable]
    [DebuggerNonUserCode]
    internal sealed class ResolvePathSelector : FSharpFunc<FilePath, FilePath>
    {
      public UpFileProvider _;

      internal ResolvePathSelector(UpFileProvider _) => this._ = _;

      public override FilePath Invoke(FilePath filePath) => _.resolvePath(filePath);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed partial class ListEntriesRecursive : GeneratedSequenceBase<FileName>
    {
      public UpFileProvider _;
      public FilePath path;
      public PathRecursionDepth depth;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FileName> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FileName> enum0;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int state;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FileName current;

      /// <summary>
      /// A state of 0 with null enumerators means the listing has not started.
      /// </summary>
      public ListEntriesRecursive(
        UpFileProvider _,
        FilePath path,
        PathRecursionDepth depth,
        IEnumerator<FileName> @enum,
        IEnumerator<FileName> enum0,
        int state,
        FileName current)
      {
        this._ = _;
        this.path = path;
        this.depth = depth;
        this.@enum = @enum;
        this.enum0 = enum0;
        this.state = state;
        this.current = current;
      }

      /// <summary>
      /// Walks the state down to 6, disposing the enumerator that the state still owns and setting
      /// state first so a Dispose that throws is not retried; the last exception caught, unwrapped
      /// from RuntimeWrappedException, is rethrown once cleanup ends.
      /// </summary>
      public override void Close()
      {
        Exception exception = null;
        while (state != 6)
        {
          try
          {
            switch (state)
            {
              case 2:
              case 3:
                state = 6;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(@enum);
                break;
              case 4:
              case 5:
                state = 6;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(enum0);
                break;
            }
            state = 6;
            current = default(FileName);
          }
          catch (Exception ex)
          {
            object obj = ex;
            if (obj is RuntimeWrappedException)
              obj = ((RuntimeWrappedException) obj).WrappedException;
            exception = (Exception) obj;
          }
        }
        if (exception == null)
          return;
        throw exception;
      }

      /// <summary>
      /// True only for states 2 to 5, where an enumerator is open and must be disposed; states 0, 1
      /// and 6 own none.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          switch (state)
          {
            case 0:
              return false;
            case 1:
              return false;
            case 2:
              return true;
            case 3:
              return true;
            case 4:
              return true;
            case 5:
              return true;
            default:
              return false;
          }
        }
      }

      [DebuggerNonUserCode]
      public override FileName LastGenerated => current;

      /// <summary>
      /// Each new enumeration starts from state 0 with the same provider, path and depth and no
      /// open enumerators.
      /// </summary>
      [DebuggerNonUserCode]
      public override IEnumerator<FileName> GetFreshEnumerator()
      {
        return new ListEntriesRecursive(_, path, depth, null, null, 0, default(FileName));
      }
    }
  }
}
