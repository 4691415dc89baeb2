/*
 * Adapts a package cache to the workspace module interfaces. It reports the module id, module
 * status, files, translation metadata and paths, taking the file provider and local path from the
 * package agent in its options, and it forwards parse results to an F# mailbox processor. The
 * aliases below give it the source module agent's state and message types, so both agents share
 * one message protocol. Every member first checks InitializationLevel and fails if the object is
 * not yet fully built. Start and stop work goes to shared support callbacks, and disposal goes
 * through an atomic usage tracker.
 */
using WorkspacePackageCacheModuleAgentState = Vallavan.Workspace.WorkspaceSourceModuleAgentState;
using WorkspacePackageCacheModuleAgentMessage = Vallavan.Workspace.WorkspaceSourceModuleAgentMessage;
namespace Vallavan.Workspace;

[System.Serializable]
[Microsoft.FSharp.Core.SealedAttribute]
[Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public sealed partial class WorkspacePackageCacheModuleAgent :
  System.IAsyncDisposable,
  IWorkspaceModuleAgent,
  IWorkspaceFileScope,
  IProcessAgent<Microsoft.FSharp.Core.Unit>
{
  /// <summary>
  /// Supplies the package agent behind FileProvider, Path and Cache, and the module status that
  /// Module returns.
  /// </summary>
  internal WorkspacePackageCacheModuleAgentOptions options;

  static internal Vallavan.Basis.Trace<WorkspacePackageCacheModuleAgent> trace;
  internal static int CreationCounter;
  /// <summary>
  /// Read by every member: a value below 1 means the object is not yet fully built, so the member
  /// calls FailInit instead of reading unset fields.
  /// </summary>
  internal int InitializationLevel;

  /// <summary>
  /// Tracks use and disposal of this agent; DisposeAsync delegates to it so that disposal passes
  /// through one atomic state.
  /// </summary>
  internal Vallavan.Basis.Cleanup.AtomicUsageState<WorkspacePackageCacheModuleAgent> usage;

  internal System.Guid moduleId;
  internal string agentDescriptor;
  internal Vallavan.Basis.SafeTaskCompletionSource<Microsoft.FSharp.Core.Unit> completion;
  internal WorkspacePackageCacheModuleAgentState state;
  /// <summary>
  /// Held in the reverse of the order that Files returns, so each read of Files builds a new
  /// reversed list.
  /// </summary>
  internal Microsoft.FSharp.Collections.FSharpList<WorkspaceFile> files;
  internal System.Collections.Immutable.ImmutableArray<TranslationFileMetadata> translations;
  internal System.Threading.Tasks.Task translationsTask;
  /// <summary>
  /// Its task is handed out by FileTally before a count is set, so callers can await the tally
  /// while it is still pending.
  /// </summary>
  internal Vallavan.Basis.SafeTaskCompletionSource<uint> fileTally;

  internal Vallavan.Basis.ProgressIndex progress;
  internal EventAgent<WorkspaceFile> fileUpdated;
  /// <summary>
  /// Queues incoming messages one at a time; CompilationUnitParseResult posts to it instead of
  /// doing the work on the caller's thread.
  /// </summary>
  internal Microsoft.FSharp.Control.FSharpMailboxProcessor<WorkspacePackageCacheModuleAgentMessage> agent;

  public static IWorkspaceModuleAgent New(WorkspacePackageCacheModuleAgentOptions options)
  {
    return new WorkspacePackageCacheModuleAgent(options);
  }

  System.Threading.Tasks.ValueTask System.IAsyncDisposable.DisposeAsync()
  {
    if (InitializationLevel < 1)
      Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

    // A null FSharpOption is None, so no logger is passed down the dispose path.
    return this.usage.DisposeAsync(new Support.WorkspaceAgentSupport.DisposeCallback(this), (Microsoft.FSharp.Core.FSharpOption<Serilog.ILogger>)null);
  }

  Microsoft.FSharp.Collections.FSharpList<WorkspaceFile> IWorkspaceFileScope.Files
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      // Reversing gives callers the exposed order: a stored list [c; b; a] comes back as [a; b;
      // c].
      return Microsoft.FSharp.Collections.ListModule.Reverse<WorkspaceFile>(this.files);
    }
  }

  IEventAgent<WorkspaceFile> IWorkspaceFileScope.FileUpdated
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.fileUpdated;
    }
  }

  System.Threading.Tasks.Task<uint> IWorkspaceFileScope.FileTally
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.fileTally.Task;
    }
  }

  Vallavan.FileSystem.IFileProvider IWorkspaceFileScope.FileProvider
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.options.packageAgent.FileProvider;
    }
  }

  Vallavan.FileSystem.FilePath IWorkspaceFileScope.Path
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.options.packageAgent.LocalPath;
    }
  }

  string IProcessAgent<Microsoft.FSharp.Core.Unit>.Descriptor
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.agentDescriptor;
    }
  }

  System.Threading.Tasks.Task<Microsoft.FSharp.Core.Unit> IProcessAgent<Microsoft.FSharp.Core.Unit>.Completion
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.completion.Task;
    }
  }

  Vallavan.Basis.ProgressIndex IProcessAgent<Microsoft.FSharp.Core.Unit>.Progress
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.progress;
    }
  }

  Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> IProcessAgent<Microsoft.FSharp.Core.Unit>.StartAsync()
  {
    if (InitializationLevel < 1)
      Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

    // Delay defers the start callback until the returned async is run, so calling StartAsync alone
    // starts nothing.
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Microsoft.FSharp.Core.Unit>(new Support.WorkspaceAgentSupport.StartCallback(this));
  }

  Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> IProcessAgent<Microsoft.FSharp.Core.Unit>.StopAsync()
  {
    if (InitializationLevel < 1)
      Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

    // Also deferred: the stop callback runs only when the caller runs the returned async.
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Microsoft.FSharp.Core.Unit>(new Support.WorkspaceAgentSupport.StopCallback(this));
  }

  System.Guid IWorkspaceModuleAgent.Id
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.moduleId;
    }
  }

  RequiredModuleStatus IWorkspaceModuleAgent.Module
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.options.moduleSource;
    }
  }

  Microsoft.FSharp.Core.FSharpOption<IPackageCacheModuleAgent> IWorkspaceModuleAgent.Cache
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      // Always Some, wrapping the package agent from the options; this member never yields None.
      return Microsoft.FSharp.Core.FSharpOption<IPackageCacheModuleAgent>.Some(this.options.packageAgent);
    }
  }

  System.Collections.Immutable.ImmutableArray<TranslationFileMetadata> IWorkspaceModuleAgent.TranslationFileMetadata
  {
    get
    {
      if (InitializationLevel < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return this.translations;
    }
  }

  void IWorkspaceModuleAgent.CompilationUnitParseResult(CompilationUnitFile file)
  {
    if (InitializationLevel < 1)
      Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

    // Post returns at once, and the file is handled later on the mailbox loop in arrival order
    // with the other messages.
    this.agent.Post(WorkspacePackageCacheModuleAgentMessage.NewCompilationUnitParseResult(file));
  }
}
