/*
 * Builds an in-memory app.json from a module gathered over the workspace's packages, then layers
 * it onto the caller's file provider. CreateAppJsonFileWithDepencenciesAsync maps the packages
 * from the provider and runs two passes over the package keys, which share flag and module
 * references. It then serializes the resulting module into a single-file provider.
 * AddAppJsonFileWithDepencenciesAsync takes that result and combines it with the original
 * provider. Both methods run inside a trace span tagged with the source type, and nothing executes
 * until the returned async is started, because each body sits in a Delay.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Serilog;
using Serilog.Events;
using Support;

namespace Vallavan.Workspace;

[RequireQualifiedAccess]
public static partial class ArtificialModuleAugmentation
{
    /// <summary>
    /// This is read from ModuleTracing.Tracer on every access rather than cached in a field.
    /// </summary>
    internal static ATrace trace
    {
        get { return ModuleTracing.Tracer; }
    }

    /// <summary>
    /// Adapts a C# delegate to the F# function type that the async builder's Delay, Bind, Using and
    /// For members expect.
    /// </summary>
    private static FSharpFunc<T, TResult> Fun<T, TResult>(Converter<T, TResult> converter)
    {
        return FSharpFunc<T, TResult>.FromConverter(converter);
    }

    public static FSharpAsync<IFileProvider> CreateAppJsonFileWithDepencenciesAsync(IFileProvider fileProvider, WorkspaceSourceType sourceType, ILogger logger) 
    {
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        // Using ties the span's lifetime to the whole inner computation, so the Activity is
        // disposed once that computation finishes or fails.
        return builder.Delay(Fun<Unit, FSharpAsync<IFileProvider>>(unitVar =>
            builder.Using(trace.Info("CreateAppJsonFileWithDepencenciesAsync"), Fun<Activity, FSharpAsync<IFileProvider>>(span => 
        {
            OpenTelemetryExtensions.SetTag(span, "source.type", sourceType);
            // This mutable cell is seeded with Modules.Artificial and handed to PackageKeyLoop by
            // reference; whatever it holds after that pass is what gets serialized below.
            FSharpRef<Module> artificialModule = new FSharpRef<Module>(Modules.Artificial) ;

            Progress<Tuple<FilePath, ProgressIndex>> progress = new Progress<Tuple<FilePath, ProgressIndex>>();
            FSharpAsync<IMultiMap<Guid, Tuple<FilePath, Module>>> packagesProgramMapAsync = PackageCache.createPackageMapAsync(fileProvider, progress);

            FSharpFunc<IMultiMap<Guid, Tuple<FilePath, Module>>, FSharpAsync<IFileProvider>> binder = Fun<IMultiMap<Guid, Tuple<FilePath, Module>>, FSharpAsync<IFileProvider>>(packagesMap => 
            {
                FSharpRef<bool> containsApplicationPackage = new FSharpRef<bool>(false);
                FSharpRef<bool> containsApplicationMagic = new FSharpRef<bool>(false);
                // In the first pass over the package keys, the two flag cells are passed to
                // PackageFlagsLoop together with the map.
                FSharpAsync<Unit> computation1 =
                    builder.For(((IReadOnlyMultiMap<Guid, Tuple<FilePath, Module>>)packagesMap).Keys,
                        PackageFlagsLoop(packagesMap, containsApplicationPackage, containsApplicationMagic));

                // Combine runs the first pass and then this delayed computation, so the second
                // pass over the same keys starts only after the first has completed.
                FSharpAsync<IFileProvider> computation2 = builder.Delay(Fun<Unit, FSharpAsync<IFileProvider>>(unitVar2 =>
                {
                    FSharpAsync<Unit> packagesLoop = builder.For(((IReadOnlyMultiMap<Guid, Tuple<FilePath, Module>>)packagesMap).Keys,
                        PackageKeyLoop(sourceType, artificialModule, packagesMap));

                    FSharpAsync<IFileProvider> computation3 = builder.Delay(Fun<Unit, FSharpAsync<IFileProvider>>(unitVar3 =>
                    {
                        // The root directory has an empty name and case-insensitive lookup, and it
                        // holds only the generated file.
                        MemoryDirectory memoryDirectory = new MemoryDirectory("", DateTimeOffset.Now, PathComparison.CaseInsensitive);
                        // The bytes are taken after the key pass has run, so they reflect the
                        // module cell's final contents.
                        byte[] bytes = AppJsonSerializer.toByteArray(artificialModule.contents) ;
                        // The callback serializes the module again as text solely for the debug
                        // message; returning null is how F# unit is represented from C#.
                        logger.logAt(LogEventLevel.Debug, Fun<ILogCommitter, Unit>(writer => {
                            string serialized = AppJsonSerializer.toString(artificialModule.contents);
                            writer.Text("Injected Prism-artificial app.json file:");
                            writer.Indent();
                            writer.Write(new LogInstr[] { LogInstr.NewText(serialized) });
                            return null;
                        }));

                        MemoryFile value = new MemoryFile("app.json", bytes, DateTimeOffset.Now) ;
                        memoryDirectory.Add(value, true) ;
                        IFileProvider appJsonAugmentation = new MemoryFileProvider(memoryDirectory, PathComparison.CaseInsensitive);
                        // The single-file provider is passed through SubdirectoryAsync with the
                        // one-segment path "workspace" before it is returned.
                        appJsonAugmentation = IFileProviderExtensions2.SubdirectoryAsync(appJsonAugmentation, FilePath.New(new string[] { "workspace" }));
                        return builder.Return(appJsonAugmentation);
                    }));
                    return builder.Combine(packagesLoop, computation3);
                }));
                return builder.Combine(computation1, computation2);
            });

            return builder.Bind(packagesProgramMapAsync, binder);
        }))));
    }

    public static FSharpAsync<IFileProvider> AddAppJsonFileWithDepencenciesAsync(IFileProvider fileProvider, WorkspaceSourceType sourceType, ILogger logger) 
    {
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return builder.Delay(Fun<Unit, FSharpAsync<IFileProvider>>(unitVar =>
            builder.Using(trace.Info("AddAppJsonFileWithDepencenciesAsync"), Fun<Activity, FSharpAsync<IFileProvider>>(span => 
        {
            OpenTelemetryExtensions.SetTag(span, "source.type", sourceType);
            // The augmentation is built first, and only its finished provider reaches the merge
            // step below.
            FSharpAsync<IFileProvider> computation1 = ArtificialModuleAugmentation.CreateAppJsonFileWithDepencenciesAsync(fileProvider, sourceType, logger);
            FSharpFunc<IFileProvider, FSharpAsync<IFileProvider>> computation2 = Fun<IFileProvider, FSharpAsync<IFileProvider>>(appJsonAugmentation => 
            {
                // merge it with our fileProvider
                IFileProvider appJsonAugmentation2 = IFileProviderExtensions3.Combine(fileProvider, appJsonAugmentation);
                return builder.Return(appJsonAugmentation2);
            });
            return builder.Bind(computation1, computation2);
        }))));
    }

    /// <summary>
    /// Sets the shared flag when the module's property0 is non-null and never clears it, so across
    /// several modules the flag ends true if any one of them had it. Both branches return an empty
    /// async so the check can serve as an async loop body.
    /// </summary>
    internal static FSharpAsync<Unit> ApplicationMagicCheck(FSharpRef<bool> containsApplicationMagic, Module md)
    {
        if (md.property0 != null)
        {
            containsApplicationMagic.contents = true;
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
}
