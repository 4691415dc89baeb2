/*
 * Builds the pieces a physical file provider relies on: a one-time static setup of the provider's
 * shared trace and instance count, small function objects that filter, parse and re-path file
 * system entries and events, and a lazy sequence that lists a directory. The listing first guards
 * the provider's usage and checks the search path. It then yields the accepted top-level files,
 * then the accepted subdirectories, and descends into each accepted subdirectory through the
 * provider's own List call with depth.Up. The filters and mappers read the provider through their
 * captured field on every call, so they see its state at that moment.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using Vallavan.Basis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using System.Threading.Tasks;
using Microsoft.FSharp.Core.CompilerServices;
using System.Collections.Generic;
using Vallavan.FileSystem;
using System;

namespace Closures
{
  internal static partial class PhysicalFileProviderHelpers
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;
    /// <summary>
    /// Runs once, before this class is first used, and sets PhysicalFileProvider's shared trace,
    /// tied to the Prism activity source, and its InstanceCount to 1.
    /// </summary>
    static PhysicalFileProviderHelpers()
    {
      PhysicalFileProvider.trace = new Trace<PhysicalFileProvider>(PrismActivitySources.activitySource);
      PhysicalFileProvider.InstanceCount = 1;
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial struct StartAsyncStateMachine : IAsyncStateMachine, IResumableStateMachine<TaskStateMachineData<Unit>>
    {
      /// <summary>
      /// Data carries the builder and result for a run that returns Unit, and ResumptionPoint
      /// records where a suspended run picks up; the explicit interface members below expose both.
      /// </summary>
      public TaskStateMachineData<Unit> Data;
      public int ResumptionPoint;
      public PhysicalFileProvider _;

      int IResumableStateMachine<TaskStateMachineData<Unit>>.ResumptionPoint => ResumptionPoint;

      TaskStateMachineData<Unit> IResumableStateMachine<TaskStateMachineData<Unit>>.Data
      {
        get => Data;
        set => Data = value;
      }
    }

    [Serializable]
    [DebuggerNonUserCode]
    internal sealed partial class PhysicalDisposeAction : FSharpFunc<Unit, Task<Unit>>
    {
      /// <summary>
      /// The provider that the unit-to-task function works on.
      /// </summary>
      public PhysicalFileProvider _;

      internal PhysicalDisposeAction(PhysicalFileProvider _) => this._ = _;
    }

    /// <summary>
    /// Lets an event through only while the provider's usage reports IsUsing; the event itself is
    /// never inspected, so once usage stops every event is dropped.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class PhysicalEventFilter
    {
      public PhysicalFileProvider @this;

      internal bool Invoke(FileSystemEvent fileSystemEvent) => @this.usage.IsUsing;
    }

    [Serializable]
    internal sealed partial class ResolveOutputPath : FSharpFunc<FilePath, FilePath>
    {
      public PhysicalFileProvider @this;

      /// <summary>
      /// Maps a path through the provider's resolveOutput; PhysicalEventMapper uses it when it
      /// converts events.
      /// </summary>
      public override FilePath Invoke(FilePath path) => @this.resolveOutput(path);
    }

    /// <summary>
    /// Converts one file system event into a provider event, building a fresh ResolveOutputPath for
    /// each event so that its paths go through resolveOutput.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class PhysicalEventMapper
    {
      public PhysicalFileProvider @this;

      internal FileProviderEvent Invoke(FileSystemEvent ev) => FileSystemEvents.toFileProviderEvent(new ResolveOutputPath(@this), ev);
    }

    [Serializable]
    internal sealed partial class AcceptsFileFilter : FSharpFunc<FileName, bool>
    {
      public PhysicalFileProvider @this;

      /// <summary>
      /// Keeps only the file names the provider accepts; AcceptsDirectoryFilter applies the same
      /// test to directories.
      /// </summary>
      public override bool Invoke(FileName fileName) => @this.accepts(fileName);
    }

    /// <summary>
    /// Shared stateless parser; Value assumes TryFile succeeds, so a name it rejects yields None
    /// and throws instead of being skipped.
    /// </summary>
    [Serializable]
    internal sealed class FileNameParser : FSharpFunc<string, FileName>
    {
      internal static readonly FileNameParser Instance = new FileNameParser();

      [DebuggerNonUserCode]
      internal FileNameParser()
      {
      }

      public override FileName Invoke(string name) => FileName.TryFile(name).Value;
    }

    [Serializable]
    internal sealed partial class StripRootPrefix : FSharpFunc<string, string>
    {
      public PhysicalFileProvider @this;

      /// <summary>
      /// Drops the root and the one separator after it, so every name must begin with both; with a
      /// root of "/data" (5 chars), "/data/a.txt" becomes "a.txt", and a name shorter than 6 chars
      /// throws.
      /// </summary>
      public override string Invoke(string name) => name.Substring(@this.root.item.Length + 1);
    }

    [Serializable]
    internal sealed partial class AcceptsDirectoryFilter : FSharpFunc<FileName, bool>
    {
      public PhysicalFileProvider @this;

      public override bool Invoke(FileName fileName) => @this.accepts(fileName);
    }

    /// <summary>
    /// Directory counterpart of FileNameParser; a None from TryDirectory throws in the same way.
    /// </summary>
    [Serializable]
    internal sealed class DirectoryNameParser : FSharpFunc<string, FileName>
    {
      internal static readonly DirectoryNameParser Instance = new DirectoryNameParser();

      [DebuggerNonUserCode]
      internal DirectoryNameParser()
      {
      }

      public override FileName Invoke(string name) => FileName.TryDirectory(name).Value;
    }

    [Serializable]
    internal sealed partial class StripRootDirectoryPrefix : FSharpFunc<string, string>
    {
      public PhysicalFileProvider @this;

      /// <summary>
      /// Same cut as StripRootPrefix, applied to enumerated directory paths.
      /// </summary>
      public override string Invoke(string name) => name.Substring(@this.root.item.Length + 1);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [SpecialName]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed partial class PhysicalFileNameEnumerable : GeneratedSequenceBase<FileName>
    {
      /// <summary>
      /// Inputs copied into each fresh enumerator: the provider, the depth budget, the provider
      /// used for nested listings, and the absolute directory to list.
      /// </summary>
      public PhysicalFileProvider @this;
      public PathRecursionDepth depth;
      public IFileProvider self;
      public string searchPath;
      /// <summary>
      /// The subdirectory just yielded; it stays set until its nested listing ends or the directory
      /// is skipped.
      /// </summary>
      public FileName subdir;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FileName> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FileName> enum0;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FileName> enum1;
      /// <summary>
      /// 0 not started, 1-2 reading files, 3 directories handed off as one sequence, 4-5 walking
      /// directories, 6-7 inside a nested listing, 8 done.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FileName current;

      /// <summary>
      /// Returns 0 when finished, 1 when current holds the next item, and 2 when next holds a
      /// sequence to yield in full; each case resumes at the step after the last yield.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<FileName> next)
      {
        switch (pc)
        {
          case 1:
            return EndFiles(ref next);
          case 2:
            return NextFile(ref next);
          case 3:
            return Finish();
          case 4:
            return EndDirectories();
          case 5:
            // Accepts is tested again after the subdirectory has been yielded; if it fails now,
            // the directory stays in the output but is not descended into.
            if (@this.accepts(subdir))
            {
              enum1 = self.List(subdir.Path, depth.Up).GetEnumerator();
              pc = 6;
              return NextNested();
            }
            subdir = default(FileName);
            return NextDirectory();
          case 6:
            return EndNested();
          case 7:
            return NextNested();
          case 8:
            current = default(FileName);
            return 0;
          default:
            return Start(ref next);
        }
      }

      /// <summary>
      /// Runs on the first MoveNext rather than when the sequence is built, so the guard and path
      /// check fire on every enumeration; a missing directory yields nothing.
      /// </summary>
      private int Start(ref IEnumerable<FileName> next)
      {
        @this.usage.Guard(FSharpOption<string>.Some(@this.descriptor));
        @this.check(searchPath);
        if (!System.IO.Directory.Exists(searchPath))
          return Finish();
        @enum = SeqModule.Filter<FileName>(new AcceptsFileFilter(@this), SeqModule.Map<string, FileName>(FileNameParser.Instance, SeqModule.Map<string, string>(new StripRootPrefix(@this), System.IO.Directory.EnumerateFiles(searchPath, "*.*", System.IO.SearchOption.TopDirectoryOnly)))).GetEnumerator();
        pc = 1;
        return NextFile(ref next);
      }

      private int NextFile(ref IEnumerable<FileName> next)
      {
        if (@enum.MoveNext())
        {
          FileName fileName = @enum.Current;
          pc = 2;
          current = fileName;
          return 1;
        }
        return EndFiles(ref next);
      }

      /// <summary>
      /// pc is set to 8 before the dispose, so Close does not retry a Dispose that threw.
      /// </summary>
      private int EndFiles(ref IEnumerable<FileName> next)
      {
        pc = 8;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(@enum);
        @enum = null;
        IEnumerable<FileName> source = SeqModule.Cache<FileName>(SeqModule.Filter<FileName>(new AcceptsDirectoryFilter(@this), SeqModule.Map<string, FileName>(DirectoryNameParser.Instance, SeqModule.Map<string, string>(new StripRootDirectoryPrefix(@this), System.IO.Directory.EnumerateDirectories(searchPath, "*.*", System.IO.SearchOption.TopDirectoryOnly)))));
        // With a depth count of zero (and a tag other than 1), the accepted subdirectories are
        // handed back as one sequence and none is entered; otherwise each one is walked and listed
        // with depth.Up.
        if (depth.Tag != 1 && depth.item == 0U)
        {
          pc = 3;
          next = source;
          return 2;
        }
        enum0 = source.GetEnumerator();
        pc = 4;
        return NextDirectory();
      }

      private int NextDirectory()
      {
        if (enum0.MoveNext())
        {
          subdir = enum0.Current;
          pc = 5;
          current = subdir;
          return 1;
        }
        return EndDirectories();
      }

      private int EndDirectories()
      {
        pc = 8;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(enum0);
        enum0 = null;
        return Finish();
      }

      private int NextNested()
      {
        if (enum1.MoveNext())
        {
          FileName fileName = enum1.Current;
          pc = 7;
          current = fileName;
          return 1;
        }
        return EndNested();
      }

      /// <summary>
      /// Going back to state 4 and clearing subdir lets the next directory be read.
      /// </summary>
      private int EndNested()
      {
        pc = 4;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(enum1);
        enum1 = null;
        subdir = default(FileName);
        return NextDirectory();
      }

      private int Finish()
      {
        pc = 8;
        current = default(FileName);
        return 0;
      }

      /// <summary>
      /// Disposes whatever the current state still holds, setting pc before each Dispose so a throw
      /// moves on to the next step; from state 6 or 7, a failure disposing enum1 still leads to
      /// enum0 being disposed. The last exception caught, unwrapped if it is a
      /// RuntimeWrappedException, is rethrown after cleanup.
      /// </summary>
      public override void Close()
      {
        Exception exception = null;
        while (pc != 8)
        {
          try
          {
            switch (pc)
            {
              case 1:
              case 2:
                pc = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(@enum);
                break;
              case 4:
              case 5:
                pc = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(enum0);
                break;
              case 6:
              case 7:
                pc = 4;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(enum1);
                pc = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<FileName>>(enum0);
                break;
            }
            pc = 8;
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
      /// True only in states that own an open enumerator; state 3 owns none because the directory
      /// sequence was handed off.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          switch (pc)
          {
            case 0:
            case 8:
              return false;
            case 1:
              return true;
            case 2:
              return true;
            case 3:
              break;
            case 4:
              return true;
            case 5:
              return true;
            case 6:
              return true;
            case 7:
              return true;
          }
          return false;
        }
      }

      [DebuggerNonUserCode]
      public override FileName LastGenerated => current;

      /// <summary>
      /// Starts a new enumeration at pc 0 with the same inputs, so listing again rereads the disk.
      /// </summary>
      [DebuggerNonUserCode]
      public override IEnumerator<FileName> GetFreshEnumerator()
      {
        return new PhysicalFileNameEnumerable(@this, depth, self, searchPath, default(FileName), null, null, null, 0, default(FileName));
      }
    }
  }
}
