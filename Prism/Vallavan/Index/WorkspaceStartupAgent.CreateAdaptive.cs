/*
 * Builds a workspace startup agent, picking a regular agent or an artificial one depending on
 * whether the source holds module files. For file-backed source kinds it opens a file provider
 * once and searches it recursively for files matching the accepted module pattern. It then hands
 * that same provider to whichever builder it picks. Other source kinds go straight to Create
 * without a file search. All of this runs inside a traced operation that is disposed once the work
 * finishes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Vallavan.Index;

public partial class WorkspaceStartupAgent
{
    /// <summary>
    /// Returns a cold FSharpAsync, so nothing, not even the trace, starts until the caller runs it.
    /// </summary>
    public static FSharpAsync<IWorkspaceStartupAgent> CreateAdaptiveAsync(WorkspaceSourceRef sourceRef, IPackageCacheAgent packageCache, ILogger logger, FSharpOption<FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>>> reactor, FSharpOption<bool> memoryCacheFiles, FSharpOption<Synchronicity> loading, FSharpOption<bool> keepObjectsInMemory, FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject, FSharpOption<PackageResolutionDepth> packageResolutionDepth, FSharpOption<bool> isResolvingModulesUsingPackageCache, FSharpOption<IPackageCachePathSettingResolver> settingResolver, FSharpOption<ModuleFormats> acceptedModuleFormats)
    {
        return StartTracedAsync("CreateAdaptiveAsync", async () =>
        {
            switch (sourceRef)
            {
                case WorkspaceSourceRef.Directory:
                case WorkspaceSourceRef.FileProvider:
                case WorkspaceSourceRef.WorkspaceFile:
                case WorkspaceSourceRef.SingleCompilationUnit:
                case WorkspaceSourceRef.SinglePackage:
                    IFileProvider fileProvider = await FSharpAsync.StartAsTask(sourceRef.GetFileProviderAsync(logger, loading, memoryCacheFiles, null), null, null);

                    // A None option is null here, so `?.` covers it and falls back to the
                    // PrettyText pattern.
                    var pattern = WorkspaceFilePatterns.GetModulePattern(acceptedModuleFormats?.Value ?? ModuleFormats.PrettyText);
                    // Lists every match just to test for at least one; any single module file
                    // selects the regular agent.
                    var any = Vallavan.FileSystem.IFileProviderExtensions.FindFiles(fileProvider, FilePath.Empty, PathRecursionDepth.Bottom, pattern).ToList().Count > 0;
                    if (any)
                    {
                        return Create(sourceRef, packageCache, logger, reactor, memoryCacheFiles, loading, keepObjectsInMemory, onObject, packageResolutionDepth, isResolvingModulesUsingPackageCache, settingResolver, acceptedModuleFormats, fileProvider);
                    }
                    else
                    {
                        // With no module files the artificial agent is built, and the reactor,
                        // caching, resolution-depth, resolver and format options are not passed to
                        // it.
                        return await FSharpAsync.StartAsTask(CreateArtificialAsync(sourceRef, packageCache, fileProvider, logger, null, loading, onObject, isResolvingModulesUsingPackageCache, null), null, null);
                    }
                default:
                    // Create gets no provider here and must obtain its own source access.
                    return Create(sourceRef, packageCache, logger, reactor, memoryCacheFiles, loading, keepObjectsInMemory, onObject, packageResolutionDepth, isResolvingModulesUsingPackageCache, settingResolver, acceptedModuleFormats);
            };
        });
    }

    private static FSharpAsync<IWorkspaceStartupAgent> StartTracedAsync(string operation, Func<Task<IWorkspaceStartupAgent>> body)
    {
        var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

        // Delay keeps trace.Info from being called when the async is built; Using disposes the
        // trace after the body's task completes or fails.
        return builder.Delay(FuncConvert.FromFunc(() =>
            builder.Using(trace.Info(operation), FuncConvert.FromFunc<Activity, FSharpAsync<IWorkspaceStartupAgent>>(_ => FSharpAsync.AwaitTask(body())))));
    }
}
