/*
 * Gives a physical file provider's dispose action a task that has already completed. It also gives
 * the provider's helper closures constructors that store the provider. The file-name enumerable's
 * constructor additionally stores its search arguments and its starting enumeration state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;

namespace Closures
{
  internal static partial class PhysicalFileProviderHelpers
  {
    partial struct StartAsyncStateMachine
    {
      /// A physical provider holds nothing to release: the dispose task completes at once.
      public void MoveNext()
      {
        // Sets the unit result (null) and completes the builder on the first MoveNext; there are
        // no awaits, so the machine never suspends.
        Data.Result = null;
        Data.MethodBuilder.SetResult(null);
      }

      public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }

    partial class PhysicalDisposeAction
    {
      /// <summary>
      /// Start runs MoveNext synchronously on this copy of the struct, so the task returned below
      /// has already completed when Invoke returns.
      /// </summary>
      public override Task<Unit> Invoke(Unit _)
      {
        var machine = new StartAsyncStateMachine { _ = this._ };
        machine.Data.MethodBuilder = AsyncTaskMethodBuilder<Unit>.Create();
        machine.Data.MethodBuilder.Start(ref machine);
        return machine.Data.MethodBuilder.Task;
      }
    }

    partial class ResolveOutputPath
    {
      /// <summary>
      /// Each filter and path closure holds only the provider it was made for.
      /// </summary>
      internal ResolveOutputPath(PhysicalFileProvider @this) => this.@this = @this;
    }

    partial class AcceptsFileFilter
    {
      internal AcceptsFileFilter(PhysicalFileProvider @this) => this.@this = @this;
    }

    partial class StripRootPrefix
    {
      internal StripRootPrefix(PhysicalFileProvider @this) => this.@this = @this;
    }

    partial class AcceptsDirectoryFilter
    {
      internal AcceptsDirectoryFilter(PhysicalFileProvider @this) => this.@this = @this;
    }

    partial class StripRootDirectoryPrefix
    {
      internal StripRootDirectoryPrefix(PhysicalFileProvider @this) => this.@this = @this;
    }

    partial class PhysicalFileNameEnumerable
    {
      /// <summary>
      /// Besides the provider, depth, provider interface, search path and subdirectory, takes three
      /// enumerator slots, a position and a current file name, which together set where the
      /// enumeration starts.
      /// </summary>
      internal PhysicalFileNameEnumerable(PhysicalFileProvider @this, PathRecursionDepth depth, IFileProvider self, string searchPath, FileName subdir,
        IEnumerator<FileName> @enum, IEnumerator<FileName> enum0, IEnumerator<FileName> enum1, int pc, FileName current)
      {
        this.@this = @this;
        this.depth = depth;
        this.self = self;
        this.searchPath = searchPath;
        this.subdir = subdir;
        this.@enum = @enum;
        this.enum0 = enum0;
        this.enum1 = enum1;
        this.pc = pc;
        this.current = current;
      }
    }
  }
}
