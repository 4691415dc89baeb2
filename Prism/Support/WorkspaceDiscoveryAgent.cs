/*
 * Builds the asynchronous steps a workspace discovery agent runs for one file, as small function
 * objects that keep their captured values in fields and are chained with AsyncPrimitives.Bind. For
 * a workspace module, FileLengthDiscovery measures the file and compares that length with the
 * entry already in the discovery map, then either stops or hands the file to
 * ProcessPackageFileAsync. The source-file chain reads the file through the agent's file provider,
 * parses it with ModuleParser.parseAsync and ends in PackageFileHandler. For a package,
 * ManifestResultHandler turns a manifest extraction result into a package module discovery.
 * Finished discoveries reach the agent as OnDiscovery messages posted to its mailbox, while the
 * asyncs themselves only yield unit, and failures go to ReportCriticalError besides being logged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Support
{
    internal static partial class AgentOperations
    {
        internal sealed partial class PackageFileHandler : FSharpFunc<ModuleFile, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Last step of the source-file chain: ParseSourceFileHandler builds it with the
            /// mailbox, setting resolutions, path and length it carries, and it is invoked with the
            /// parsed module once the parse computation completes.
            /// </summary>
            [DebuggerNonUserCode]
            internal PackageFileHandler(
              FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
              FSharpList<PackagePathSettingResolution> settingResolution,
              FilePath path,
              long len)
            {
                this.inbox = inbox;
                this.settingResolution = settingResolution;
                this.path = path;
                this.len = len;
            }

            public override FSharpAsync<Unit> Invoke(ModuleFile moduleFile)
            {
                // The timestamp comes from the parsed file's stamp, while path, length and setting
                // resolutions are the values captured at construction; moduleResult is stored
                // without inspection, so the outcome is posted whether or not the parse succeeded.
                WorkspaceDiscovery workspaceDiscovery = WorkspaceDiscovery.NewWorkspaceModule(path, len, moduleFile.fileStamp.Timestamp, settingResolution, moduleFile.moduleResult);
                // Post on a mailbox processor enqueues and returns without waiting, so the agent
                // handles the discovery through its message queue and not as the result of this
                // async.
                inbox.Post(WorkspaceDiscoveryAgentMessage.NewOnDiscovery(path, workspaceDiscovery));
                // Completes with unit, because the discovery has already left through the message
                // above.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Async body that starts the parse computation and passes its ModuleFile to the binder, a
        /// PackageFileHandler, under the caller's activation, so its cancellation and error
        /// continuations apply to both steps.
        /// </summary>
        [Serializable]
        internal sealed class AsyncBindModule : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<ModuleFile> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<ModuleFile, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal AsyncBindModule(FSharpAsync<ModuleFile> computation, FSharpFunc<ModuleFile, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Middle step of the source-file chain: receives the SourceFileInfo read by
        /// FetchSourceFile and returns an async that parses it and continues into
        /// PackageFileHandler.
        /// </summary>
        [Serializable]
        internal sealed class ParseSourceFileHandler : FSharpFunc<SourceFileInfo, FSharpAsync<Unit>>
        {
            public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;

            public FSharpList<PackagePathSettingResolution> settingResolution;

            public FilePath path;

            public long len;

            [DebuggerNonUserCode]
            internal ParseSourceFileHandler(
              FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
              FSharpList<PackagePathSettingResolution> settingResolution,
              FilePath path,
              long len)
            {
                this.inbox = inbox;
                this.settingResolution = settingResolution;
                this.path = path;
                this.len = len;
            }

            public override FSharpAsync<Unit> Invoke(SourceFileInfo src)
            {
                // The bind into PackageFileHandler is wrapped by MakeAsync, so the handler runs
                // only when the returned async is started and the parse has produced its
                // ModuleFile.
                FSharpAsync<ModuleFile> computation = ModuleParser.parseAsync(src);
                // A new handler per source file carries the same four captured values one step
                // further down the chain.
                FSharpFunc<ModuleFile, FSharpAsync<Unit>> binder = new PackageFileHandler(inbox, settingResolution, path, len);
                return AsyncPrimitives.MakeAsync(new AsyncBindModule(computation, binder));
            }
        }

        /// <summary>
        /// Same bind shape as AsyncBindModule one step earlier: the SourceFileInfo from the read
        /// computation flows into ParseSourceFileHandler.
        /// </summary>
        [Serializable]
        internal sealed class AsyncBindSourceFile : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<SourceFileInfo> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<SourceFileInfo, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal AsyncBindSourceFile(FSharpAsync<SourceFileInfo> computation, FSharpFunc<SourceFileInfo, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class FetchSourceFile : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Mailbox that receives the OnDiscovery message which PackageFileHandler posts at the
            /// end of this chain.
            /// </summary>
            public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;

            /// <summary>
            /// The setting resolutions, path and length are not read here but carried down to
            /// ParseSourceFileHandler and then PackageFileHandler.
            /// </summary>
            public FSharpList<PackagePathSettingResolution> settingResolution;

            public FilePath path;

            public long len;

            /// <summary>
            /// Supplies the file provider through its Context for the read below.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent @this;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The read uses the arguments exactly as passed here, and its SourceFileInfo is
                // bound to ParseSourceFileHandler, which owns the parse step.
                FSharpAsync<SourceFileInfo> computation = @this.Context.FileProvider.ReadSourceFileAsync(path, Guid.Empty, FSharpOption<bool>.Some(true));
                FSharpFunc<SourceFileInfo, FSharpAsync<Unit>> binder = new ParseSourceFileHandler(inbox, settingResolution, path, len);
                return AsyncPrimitives.MakeAsync(new AsyncBindSourceFile(computation, binder));
            }
        }

        /// <summary>
        /// Async body that completes at once with unit; F# represents unit as null at runtime, so
        /// Success(ctxt, null) delivers the unit result to the activation's success continuation.
        /// </summary>
        [Serializable]
        internal sealed class ReturnUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerNonUserCode]
            internal ReturnUnitActivation()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            /// <summary>
            /// Holds no state, so this one shared instance serves every use.
            /// </summary>
            internal static readonly ReturnUnitActivation Instance = new ReturnUnitActivation();
        }

        /// <summary>
        /// Binder used after ProcessPackageFileAsync when an entry for the path already exists: it
        /// ignores the unit it receives and returns an async that finishes immediately.
        /// </summary>
        [Serializable]
        internal sealed class ZeroAsyncFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerNonUserCode]
            internal ZeroAsyncFactory()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync(ReturnUnitActivation.Instance);
            }

            internal static readonly ZeroAsyncFactory Instance = new ZeroAsyncFactory();
        }

        /// <summary>
        /// Runs a unit computation and then its unit binder; FileLengthDiscovery uses it to
        /// sequence ProcessPackageFileAsync with ZeroAsyncFactory.
        /// </summary>
        [Serializable]
        internal sealed class AsyncBindUnit : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal AsyncBindUnit(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Behaves like ReturnUnitActivation; ZeroAsyncFactoryAlt builds its async on this
        /// instance.
        /// </summary>
        [Serializable]
        internal sealed class ReturnUnitActivationAlt : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerNonUserCode]
            internal ReturnUnitActivationAlt()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            internal static readonly ReturnUnitActivationAlt Instance = new ReturnUnitActivationAlt();
        }

        /// <summary>
        /// Counterpart of ZeroAsyncFactory for the branch where the path is not yet in the
        /// discovery map.
        /// </summary>
        [Serializable]
        internal sealed class ZeroAsyncFactoryAlt : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerNonUserCode]
            internal ZeroAsyncFactoryAlt()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync(ReturnUnitActivationAlt.Instance);
            }

            internal static readonly ZeroAsyncFactoryAlt Instance = new ZeroAsyncFactoryAlt();
        }

        /// <summary>
        /// Same bind as AsyncBindUnit, used by FileLengthDiscovery for a path that has no entry in
        /// the discovery map yet.
        /// </summary>
        [Serializable]
        internal sealed class AsyncBindUnitAlt : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal AsyncBindUnitAlt(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Decides whether a workspace module file needs processing by comparing its current length
        /// with the length stored for its path in the discovery map.
        /// </summary>
        [Serializable]
        internal sealed class FileLengthDiscovery : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent @this;

            /// <summary>
            /// Passed to ReportCriticalError when the stored entry carries a parse error; it is not
            /// forced here.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Lazy<Unit> cancelCts;

            public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;

            /// <summary>
            /// Discovery entries keyed by file path; this step reads the map and never writes to
            /// it.
            /// </summary>
            public Dictionary<FilePath, WorkspaceDiscovery> discoveryMap;

            public FilePath path;

            public FSharpList<PackagePathSettingResolution> settingResolution;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent this0;

            /// <summary>
            /// Tracing activity that receives the measured length as its file.length attribute.
            /// </summary>
            public System.Diagnostics.Activity span;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // tmp holds one of three outcomes: the length when TryLength returns Some, -1 when
                // it returns None (a null option), and -2 when it throws.
                long tmp;
                try
                {
                    FSharpOption<long> fSharpOption = this0.Context.FileProvider.TryLength(path);
                    tmp = fSharpOption?.Value ?? (-1L);
                }
                catch (Exception ex)
                {
                    // A failed length query is logged and processing goes on with -2 instead of
                    // ending the discovery.
                    this0.Context.Logger.LogErrorWithException(ex, "{agent:l} could not get file length during workspace discovery for file: {path}.", new object[]
                    {
                        this0.agentDescriptor,
                        path.Name
                    });
                    tmp = -2L;
                }
                // Set before any branching, so each run that gets this far tags the span with the
                // length, including runs that skip processing.
                span.setAttribute("file.length", tmp);
                if (discoveryMap.ContainsKey(path))
                {
                    WorkspaceDiscovery workspaceDiscovery = discoveryMap[path];
                    // Only WorkspaceModule entries are checked against the fresh length; any other
                    // case stored for this path is logged as unexpected and nothing is processed.
                    if (workspaceDiscovery.IsWorkspaceModule)
                    {
                        WorkspaceDiscovery.WorkspaceModule workspaceModule = (WorkspaceDiscovery.WorkspaceModule)workspaceDiscovery;
                        FSharpResult <Vallavan.Workspace.Module, Exception> item = workspaceModule.item5;
                        // Processing is skipped only when the stored parse succeeded and its
                        // length equals the fresh one: a stored 4096 against a measured 4096
                        // returns here, while a measured 4100 falls through and the file is
                        // processed again.
                        if (!item.IsError && workspaceModule.item2 == tmp)
                        {
                            this0.Context.Logger.Debug("{agent:l} found existing workspace discovery with a matching path last name and file length, so ignoring.", new object[]
                            {
                                this0.agentDescriptor
                            });
                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                        }
                        // A stored parse error is reported as critical and the file is then
                        // processed again whatever its length; an Ok entry whose length differs
                        // reaches the same processing with no report.
                        if (item.IsError)
                        {
                            Exception errorValue = item.ErrorValue;
                            AgentOperations.ReportCriticalError(this.@this, cancelCts, inbox, errorValue);
                            this0.Context.Logger.Debug("{agent:l} found existing workspace discovery with a matching path last name and file length but it had a parse error, so parsing new file.", new object[]
                            {
                                this0.agentDescriptor
                            });
                        }
                        // The fresh length tmp, which may be -1 or -2, is what processing
                        // receives, not the length stored in the entry.
                        FSharpAsync<Unit> computation = AgentOperations.ProcessPackageFileAsync(this0, inbox, settingResolution, path, tmp, null);
                        FSharpFunc<Unit, FSharpAsync<Unit>> binder = ZeroAsyncFactory.Instance;
                        return AsyncPrimitives.MakeAsync(new AsyncBindUnit(computation, binder));
                    }
                    else
                    {
                        this0.Context.Logger.Error("{agent:l} had unexpected workspace discovery. Expected workspace module file: {path}.", new object[]
                        {
                            this0.agentDescriptor,
                            path.Name
                        });
                        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                    }
                }
                else
                {
                    // A path with no entry in the map is always processed, with no length
                    // comparison.
                    this0.Context.Logger.Debug("{agent:l} had new workspace discovery: {path}.", new object[]
                    {
                        this0.agentDescriptor,
                        path.Name
                    });
                    FSharpAsync<Unit> computation = AgentOperations.ProcessPackageFileAsync(this0, inbox, settingResolution, path, tmp, null);
                    FSharpFunc<Unit, FSharpAsync<Unit>> binder = ZeroAsyncFactoryAlt.Instance;
                    return AsyncPrimitives.MakeAsync(new AsyncBindUnitAlt(computation, binder));
                }
            }
        }

        /// <summary>
        /// Holds the agent, token source, lazy cancellation, mailbox and discovery map so that a
        /// callback taking a (path, setting resolutions) tuple can forward them all to
        /// DiscoverWorkspaceModule.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [Serializable]
        internal sealed class DiscoveryCallbackState
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent @this;

            public CancellationTokenSource cts;

            public Lazy<Unit> cancelCts;

            public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;

            public Dictionary<FilePath, WorkspaceDiscovery> discoveryMap;

            internal void Invoke(Tuple<FilePath, FSharpList<PackagePathSettingResolution>> delegateArg0)
            {
                // Item1 is the file path and Item2 its list of setting resolutions, passed as the
                // last two arguments after the captured state.
                AgentOperations.DiscoverWorkspaceModule(@this, cts, cancelCts, inbox, discoveryMap, delegateArg0.Item1, delegateArg0.Item2);
            }
        }

        /// <summary>
        /// Continuation for package manifest extraction: on success and on failure alike it posts
        /// exactly one OnDiscovery for the path, so a package whose extraction failed still gets a
        /// discovery entry.
        /// </summary>
        [Serializable]
        internal sealed class ManifestResultHandler : FSharpFunc<FSharpResult<Tuple<Vallavan.Workspace.Module, string>, Exception>, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent @this;

            public Lazy<Unit> cancelCts;

            public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;

            /// <summary>
            /// A single resolution here, unlike the list that the workspace module steps carry.
            /// </summary>
            public PackagePathSettingResolution settingResolution;

            public FilePath path;

            public long len;

            public DateTimeOffset timestamp;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent this0;

            /// <summary>
            /// Package signature stored only on the success path; the error path stores null, the
            /// F# None, in its place.
            /// </summary>
            public FSharpOption<PackageSignature> signature;

            public override FSharpAsync<Unit> Invoke(FSharpResult<Tuple<Vallavan.Workspace.Module, string>, Exception> manifestResult)
            {
                if (!manifestResult.IsError)
                {
                    // Item2 of the tuple is the manifest text and Item1 the module that came with
                    // it.
                    string item = manifestResult.ResultValue.Item2;
                    Vallavan.Workspace.Module item2 = manifestResult.ResultValue.Item1;
                    this0.Context.Logger.Verbose("{agent:l} package manifest extracted ok from package file: {path}.", new object[]
                    {
                        this0.agentDescriptor,
                        path.Name
                    });
                    // The raw manifest text is kept as an XML-string source, so the discovery
                    // holds both the text and the module.
                    NavxManifestSource navxManifestSource = NavxManifestSource.NewXmlString(item);
                    WorkspaceDiscovery workspaceDiscovery = WorkspaceDiscovery.NewPackageModule(path, len, timestamp, FSharpOption < NavxManifestSource >.Some(navxManifestSource), signature, settingResolution, FSharpResult < Vallavan.Workspace.Module, Exception >.NewOk(item2));
                    inbox.Post(WorkspaceDiscoveryAgentMessage.NewOnDiscovery(path, workspaceDiscovery));
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                Exception exception = manifestResult.ErrorValue;
                // On failure the exception is first reported as critical, then logged, then still
                // posted as an Error discovery.
                AgentOperations.ReportCriticalError(this.@this, cancelCts, inbox, exception);
                this0.Context.Logger.LogErrorWithException(exception, "{agent:l} package manifest extraction failed from package file: {path}.", new object[]
                {
                    this0.agentDescriptor,
                    path.Name
                });
                // Manifest source and signature are None because neither is available after a
                // failed extraction; the exception travels in the Error result.
                WorkspaceDiscovery workspaceDiscovery2 = WorkspaceDiscovery.NewPackageModule(path, len, timestamp, null, null, settingResolution, FSharpResult < Vallavan.Workspace.Module, Exception >.NewError(exception));
                inbox.Post(WorkspaceDiscoveryAgentMessage.NewOnDiscovery(path, workspaceDiscovery2));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Runs the manifest extraction computation and feeds its Result into ManifestResultHandler
        /// under the caller's activation.
        /// </summary>
        [Serializable]
        internal sealed class AsyncBindManifestResult : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<FSharpResult<Tuple<Vallavan.Workspace.Module, string>, Exception>> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<FSharpResult<Tuple<Vallavan.Workspace.Module, string>, Exception>, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal AsyncBindManifestResult(FSharpAsync<FSharpResult<Tuple<Vallavan.Workspace.Module, string>, Exception>> computation, FSharpFunc<FSharpResult<Tuple<Vallavan.Workspace.Module, string>, Exception>, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class PackageStreamHandler : FSharpFunc<Stream, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Holds the same set of captured values as ManifestResultHandler, for a handler whose
            /// input is a Stream.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent @this;

            public Lazy<Unit> cancelCts;

            public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;

            public PackagePathSettingResolution settingResolution;

            public FilePath path;

            public long len;

            public DateTimeOffset timestamp;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkspaceDiscoveryAgent this0;

            public FSharpOption<PackageSignature> signature;
        }
    }
}
