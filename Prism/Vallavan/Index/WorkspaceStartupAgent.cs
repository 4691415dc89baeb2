using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;
using PackageCachePathResolution = Vallavan.Workspace.PackagePathSettingResolution;

namespace Vallavan.Index;

[System.Serializable]
[NoComparison]
[NoEquality]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class WorkspaceStartupAgentOptions
{
    internal IFileProvider fileProvider;
    internal WorkspaceSourceRef sourceRef;
    internal PackageResolutionDepth packageResolutionDepth;
    internal bool isResolvingModulesUsingPackageCache;
    internal FSharpFunc<FilePath, FSharpList<PackageCachePathResolution>> packageCachePathResolver;
    internal IPackageCacheAgent packageCache;
    internal ModuleFormats acceptedModuleFormats;
    internal bool keepObjectsInMemory;
    internal FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject;
    internal Synchronicity loading;
    internal FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> parser;
    internal Serilog.ILogger logger;
    internal FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public IFileProvider FileProvider
    {
        [DebuggerNonUserCode]
        get
        {
            return fileProvider;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public WorkspaceSourceRef SourceRef
    {
        [DebuggerNonUserCode]
        get
        {
            return sourceRef;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public PackageResolutionDepth PackageResolutionDepth
    {
        [DebuggerNonUserCode]
        get
        {
            return packageResolutionDepth;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public bool IsResolvingModulesUsingPackageCache
    {
        [DebuggerNonUserCode]
        get
        {
            return isResolvingModulesUsingPackageCache;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public FSharpFunc<FilePath, FSharpList<PackageCachePathResolution>> PackageCachePathResolver
    {
        [DebuggerNonUserCode]
        get
        {
            return packageCachePathResolver;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public IPackageCacheAgent PackageCache
    {
        [DebuggerNonUserCode]
        get
        {
            return packageCache;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public ModuleFormats AcceptedModuleFormats
    {
        [DebuggerNonUserCode]
        get
        {
            return acceptedModuleFormats;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public bool KeepObjectsInMemory
    {
        [DebuggerNonUserCode]
        get
        {
            return keepObjectsInMemory;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> OnObject
    {
        [DebuggerNonUserCode]
        get
        {
            return onObject;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public Synchronicity Loading
    {
        [DebuggerNonUserCode]
        get
        {
            return loading;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> Parser
    {
        [DebuggerNonUserCode]
        get
        {
            return parser;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
    public Serilog.ILogger Logger
    {
        [DebuggerNonUserCode]
        get
        {
            return logger;
        }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
    public FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> Reactor
    {
        [DebuggerNonUserCode]

        get
        {
            return reactor;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkspaceStartupAgentOptions))]
    public WorkspaceStartupAgentOptions(IFileProvider fileProvider, WorkspaceSourceRef sourceRef, PackageResolutionDepth packageResolutionDepth, bool isResolvingModulesUsingPackageCache, FSharpFunc<FilePath, FSharpList<PackageCachePathResolution>> packageCachePathResolver, IPackageCacheAgent packageCache, ModuleFormats acceptedModuleFormats, bool keepObjectsInMemory, FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject, Synchronicity loading, FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> parser, Serilog.ILogger logger, FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor)
    {
        this.fileProvider = fileProvider;
        this.sourceRef = sourceRef;
        this.packageResolutionDepth = packageResolutionDepth;
        this.isResolvingModulesUsingPackageCache = isResolvingModulesUsingPackageCache;
        this.packageCachePathResolver = packageCachePathResolver;
        this.packageCache = packageCache;
        this.acceptedModuleFormats = acceptedModuleFormats;
        this.keepObjectsInMemory = keepObjectsInMemory;
        this.onObject = onObject;
        this.loading = loading;
        this.parser = parser;
        this.logger = logger;
        this.reactor = reactor;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkspaceStartupAgentOptions, string>>(new PrintfFormat<FSharpFunc<WorkspaceStartupAgentOptions, string>, Unit, string, string, WorkspaceStartupAgentOptions>("%+A")).Invoke(this);
    }
}

[Serializable]
public partial class WorkspaceStartupAgent : IWorkspaceStartupAgent, IProcessAgent<ResetRef<WorkspaceSymbolIndex>>, IAsyncDisposable
{
    public static IWorkspaceStartupAgent New(WorkspaceStartupAgentOptions options)
    {
        return new WorkspaceStartupAgent(options);
    }

    public static FSharpAsync<IWorkspaceStartupAgent> CreateArtificialAsync(WorkspaceSourceRef sourceRef, IPackageCacheAgent packageCache, IFileProvider fileProvider, Serilog.ILogger logger, [OptionalArgument] FSharpOption<FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>>> reactor, [OptionalArgument] FSharpOption<Synchronicity> loading, [OptionalArgument] FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject, [OptionalArgument] FSharpOption<bool> isResolvingModulesUsingPackageCache, [OptionalArgument] FSharpOption<ModuleFormats> acceptedModuleFormats)
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<IWorkspaceStartupAgent>(new ReportIndexHelpers.AgentFactories.ArtificialAsyncDeferred(sourceRef, packageCache, fileProvider, logger, reactor, loading, onObject, isResolvingModulesUsingPackageCache, acceptedModuleFormats));
    }

#if ADAPTIVE_FACTORY_SHELL // repeated by the fuller body of WorkspaceStartupAgent.CreateAdaptive.cs
    public static FSharpAsync<IWorkspaceStartupAgent> CreateAdaptiveAsync(WorkspaceSourceRef sourceRef, IPackageCacheAgent packageCache, Serilog.ILogger logger, [OptionalArgument] FSharpOption<FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>>> reactor, [OptionalArgument] FSharpOption<bool> memoryCacheFiles, [OptionalArgument] FSharpOption<Synchronicity> loading, [OptionalArgument] FSharpOption<bool> keepObjectsInMemory, [OptionalArgument] FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject, [OptionalArgument] FSharpOption<PackageResolutionDepth> packageResolutionDepth, [OptionalArgument] FSharpOption<bool> isResolvingModulesUsingPackageCache, [OptionalArgument] FSharpOption<IPackageCachePathSettingResolver> settingResolver, [OptionalArgument] FSharpOption<ModuleFormats> acceptedModuleFormats)
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<IWorkspaceStartupAgent>(new ReportIndexHelpers.AgentFactories.AdaptiveAsyncFactory(sourceRef, packageCache, logger, reactor, memoryCacheFiles, loading, keepObjectsInMemory, onObject, packageResolutionDepth, isResolvingModulesUsingPackageCache, settingResolver, acceptedModuleFormats));
    }
#endif

    internal static int lastAgentId;
    internal string agentDescriptor;
    #region IAsyncDisposable members

    ValueTask IAsyncDisposable.DisposeAsync()
    {
        return usage.DisposeAsync(new ReportIndexHelpers.AgentFactories.AgentDisposer(this), null);
    }

    #endregion

    #region IProcessAgent members

    string IProcessAgent<ResetRef<Vallavan.Index.WorkspaceSymbolIndex>>.Descriptor
    {
        get
        {
            return agentDescriptor;
        }
    }

    Task<ResetRef<WorkspaceSymbolIndex>> IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.Completion
    {
        get
        {
            return completion.Task;
        }
    }

    ProgressIndex IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.Progress
    {
        get
        {
            WorkspaceStartupAgentState match = this.state;
            switch (match.Tag)
            {
                case 2:
                    return workspaceSymbolsAgent.Value.Progress;
                default:
                    return new ProgressIndex(0u, FSharpValueOption<uint>.ValueNone);
            }
        }
    }

    FSharpAsync<Unit> IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.StartAsync()
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ReportIndexHelpers.AgentFactories.StartAgentStep(this));
    }

    FSharpAsync<Unit> IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.StopAsync()
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ReportIndexHelpers.AgentFactories.StopAgentStep(this));
    }

    #endregion

    #region IWorkspaceStartupAgent members

    WorkspaceStartupStage IWorkspaceStartupAgent.Stage
    {
        get
        {
            WorkspaceStartupAgentState match = this.state;
            switch (match.Tag)
            {
                case 1:
                    return WorkspaceStartupStage.Discovery;
                case 2:
                    return WorkspaceStartupStage.Indexing;
                case 3:
                    return WorkspaceStartupStage.Completed;
                default:
                    return WorkspaceStartupStage.Initial;
            }
        }
    }

    WorkspaceSourceRef IWorkspaceStartupAgent.SourceRef
    {
        get
        {
            return options.sourceRef;
        }
    }

    IFileProvider IWorkspaceStartupAgent.FileProvider
    {
        get
        {
            return options.fileProvider;
        }
    }

    IPackageCacheAgent IWorkspaceStartupAgent.PackageCache
    {
        get
        {
            return options.packageCache;
        }
    }

    ICompilationUnitParserAgent IWorkspaceStartupAgent.Parser
    {
        get
        {
            return workspaceAgent.Value.Parser;
        }
    }

    IWorkspaceDiscoveryAgent IWorkspaceStartupAgent.Discovery
    {
        get
        {
            return workspaceDiscoveryAgent.Value;
        }
    }

    IWorkspaceAgent IWorkspaceStartupAgent.Workspace
    {
        get
        {
            return workspaceAgent.Value;
        }
    }

    IWorkspaceSymbolsAgent IWorkspaceStartupAgent.Symbols
    {
        get
        {
            return workspaceSymbolsAgent.Value;
        }
    }

    #endregion
    internal WorkspaceStartupAgentOptions options;
    internal static Trace<WorkspaceStartupAgent> trace;
    internal AtomicUsageState<WorkspaceStartupAgent> usage;
    internal WorkspaceStartupAgentState state;
    internal SafeTaskCompletionSource<ResetRef<WorkspaceSymbolIndex>> completion;
    internal ResetRef<IWorkspaceDiscoveryAgent> workspaceDiscoveryAgent;
    internal ResetRef<IWorkspaceAgent> workspaceAgent;
    internal ResetRef<IWorkspaceSymbolsAgent> workspaceSymbolsAgent;
    internal FSharpMailboxProcessor<WorkspaceStartupAgentMessage> agent;
}
