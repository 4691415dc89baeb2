/*
 * Runs a module agent as an F# MailboxProcessor from C#, building every F# async workflow through
 * small Delay, Then and Using helpers over the default async builder. StartAsync and StopAsync
 * publish lifecycle events and post Start or Stop messages. MailboxBodyFactory supplies the
 * processor body, which tags a telemetry span, listens for mailbox errors and receives messages
 * while the agent is Initial or Started. A Start message replies at once, records the module file,
 * counts the compilation units under the search path, starts loading translations as a separate
 * task and sends one parse request per unit. Parse results return as CompilationUnitParseResult
 * messages that add to files and advance progress; when progress completes, the agent becomes
 * Completed and its completion task resolves.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

using Vallavan.Basis;
using Vallavan.Syntax.Xliff;
using Vallavan.FileSystem;
using Vallavan.Workspace;
using AgentResult = Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Exception>;
using ReplyChannel = Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Exception>>;
using Mailbox = Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Workspace.WorkspaceSourceModuleAgentMessage>;


namespace Support;


/// <summary>
/// Message handling, start, stop and error handling of a <see cref="WorkspaceSourceModuleAgent"/>.
/// </summary>
internal static class AgentErrorHandlers
{
	/// <summary>
	/// Default F# async builder. Every workflow in this class is assembled through it, so the
	/// helpers below stand in for an F# async block.
	/// </summary>
	private static readonly FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

	/// <summary>
	/// Runs before any member of this class is first used, so the agent's shared trace is set
	/// before StartAsync, StopAsync or the mailbox body open spans with it.
	/// </summary>
	static AgentErrorHandlers()
	{
		WorkspaceSourceModuleAgent.trace =
			new Trace<WorkspaceSourceModuleAgent>(PrismActivitySources.activitySource);
	}

	/// <summary>
	/// Wraps the body so it runs when the async is started, not when it is built. The usage guards
	/// and state checks inside the bodies therefore see the state at run time.
	/// </summary>
	private static FSharpAsync<Unit> Delay(Func<FSharpAsync<Unit>> body) =>
		builder.Delay(FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => body()));

	/// <summary>
	/// Async bind: runs first, then passes its result to next.
	/// </summary>
	private static FSharpAsync<Unit> Then<T>(FSharpAsync<T> first, Func<T, FSharpAsync<Unit>> next) =>
		builder.Bind(first, FuncConvert.FromFunc(next));

	/// <summary>
	/// Async using: the resource, here a trace span, subscription or cancel registration, is
	/// disposed when the body finishes, fails or is canceled.
	/// </summary>
	private static FSharpAsync<Unit> Using<T>(T resource, Func<T, FSharpAsync<Unit>> body)
		where T : IDisposable =>
		builder.Using(resource, FuncConvert.FromFunc(body));

	/// <summary>
	/// The agent counts as active before and during startup. Completed or Error makes this false,
	/// which ends the message loop and means StopAsync posts no Stop message.
	/// </summary>
	private static bool IsActive(WorkspaceSourceModuleAgent @this) =>
		@this.state.IsInitial || @this.state.IsStarted;



	/// <summary>
	/// Publishes the Started event first, then posts Start and awaits its reply only if the agent
	/// is still Initial. A later call publishes the event again but posts nothing.
	/// </summary>
	public static FSharpAsync<Unit> StartAsync(
		this WorkspaceSourceModuleAgent @this)
	{
		return Delay(
			() =>
			{
				@this.usage.Guard(FSharpOption<string>.Some(@this.agentDescriptor));

				return Using(
					WorkspaceSourceModuleAgent.trace.Info("StartAsync"),
					startSpan => Then(
						@this.context.publishEvent.Invoke(
							Operation<PrismEvent>.NewStarted(PrismEvent.WorkspaceSourceModuleAgent)),
						published =>
							@this.state.Equals(WorkspaceSourceModuleAgentState.Initial)
								? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<WorkspaceSourceModuleAgentMessage, Unit>(
									@this.agent,
									FuncConvert.FromFunc<ReplyChannel, WorkspaceSourceModuleAgentMessage>(
										WorkspaceSourceModuleAgentMessage.NewStart),
									null)
								: builder.Zero()));
			});
	}



	/// <summary>
	/// Stops only an active agent, passing StopUnlessEnded both the Stop message factory and the
	/// completion task. The Stopped event is published once that step finishes, whether or not a
	/// Stop was posted.
	/// </summary>
	public static FSharpAsync<Unit> StopAsync(
		this WorkspaceSourceModuleAgent @this)
	{
		return Delay(
			() =>
			{
				@this.usage.Guard(FSharpOption<string>.Some(@this.agentDescriptor));

				return Using(
					WorkspaceSourceModuleAgent.trace.Info("StopAsync"),
					stopSpan =>
					{
						var stopping = IsActive(@this)
							? AgentLoops.StopUnlessEnded(
								@this.agent,
								FuncConvert.FromFunc<ReplyChannel, WorkspaceSourceModuleAgentMessage>(
									WorkspaceSourceModuleAgentMessage.NewStop),
								@this.completion.Task)
							: builder.Zero();

						return Then(
							stopping,
							stopped => @this.context.publishEvent.Invoke(
								Operation<PrismEvent>.NewStopped(PrismEvent.WorkspaceSourceModuleAgent)));
					});
			});
	}



	/// <summary>
	/// Builds the body of the mailbox processor that serves the module.
	/// </summary>
	internal static FSharpFunc<Mailbox, FSharpAsync<Unit>> MailboxBodyFactory(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution)
	{
		// The returned function is what the mailbox processor runs. Its verbose span stays open
		// for the whole life of the loop, because Using disposes it only when RunMailbox's
		// workflow ends.
		return FuncConvert.FromFunc<Mailbox, FSharpAsync<Unit>>(
			inbox => Delay(
				() => Using(
					WorkspaceSourceModuleAgent.trace.Verbose("MailboxProcessor"),
					mailboxProcessorSpan => RunMailbox(@this, self, resolution, inbox, mailboxProcessorSpan))));
	}

	private static FSharpAsync<Unit> RunMailbox(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		Mailbox inbox,
		Activity mailboxProcessorSpan)
	{
		OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "scope.path", @this.context.searchPath.Name);

		// Resolution details are tagged only when the module source has a resolution; the search
		// path is always tagged.
		var resolved = @this.context.moduleSource.resolution;
		if (resolved.IsValueSome)
		{
			var module = resolved.Item;
			OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "resolution.source", module.source);
			OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "resolution.path", module.path.Name);
			OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "resolution.module.id", module.module.id);
			OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "resolution.module.publisher", module.module.publisher);
			OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "resolution.module.name", module.module.name);
			OpenTelemetryExtensions.SetTagValue(mailboxProcessorSpan, "resolution.module.version", module.module.version);
		}

		// The error subscription is made first and the cancel registration second. Both are
		// disposed when the message loop returns, so errors and cancellation are observed only
		// while the loop runs.
		return Delay(
			() => Using(
				SubscribeToErrors(@this, resolution, inbox, mailboxProcessorSpan),
				subscription => Then(
					FSharpAsync.OnCancel(
						FuncConvert.FromAction(
							() => @this.context.logger.Debug("{agent:l} canceled", @this.agentDescriptor))),
					cancellation => Using(
						cancellation,
						registration => MessageLoop(@this, self, resolution, inbox)))));
	}

	/// <summary>
	/// Adapts the mailbox's Error event to an observable and subscribes a handler that records the
	/// exception on the processor span and logs it with the module and path. Disposing the result
	/// removes the handler.
	/// </summary>
	private static IDisposable SubscribeToErrors(
		WorkspaceSourceModuleAgent @this,
		ResolvedModule resolution,
		Mailbox inbox,
		Activity mailboxProcessorSpan)
	{
		IObservable<Exception> errors =
			Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<FSharpHandler<Exception>, Exception>(
				FuncConvert.FromAction<FSharpHandler<Exception>>(handler => inbox.Error += handler),
				FuncConvert.FromAction<FSharpHandler<Exception>>(handler => inbox.Error -= handler),
				FuncConvert.FromFunc<FSharpFunc<object, FSharpFunc<Exception, Unit>>, FSharpHandler<Exception>>(
					callback => (sender, ex) => FSharpFunc<object, Exception>.InvokeFast(callback, sender, ex)));

		return CommonExtensions.SubscribeToObservable(
			errors,
			FuncConvert.FromAction<Exception>(
				ex =>
				{
					OpenTelemetryExtensions.RecordException(mailboxProcessorSpan, ex);
					ILoggerExtensions.LogError(
						@this.context.logger,
						ex,
						"{agent:l} experienced possibly critical internal error.\nModule:\n{module}.\nFile:\n{path}",
						new object[] { @this.agentDescriptor, resolution.module, resolution.path });
				}));
	}

	/// <summary>
	/// Receives one message at a time while IsActive holds. The condition is checked between
	/// messages, so a handler that moves the state to Completed or Error ends the loop after it
	/// returns.
	/// </summary>
	private static FSharpAsync<Unit> MessageLoop(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		Mailbox inbox)
	{
		var loop = builder.While(
			FuncConvert.FromFunc<Unit, bool>(_ => IsActive(@this)),
			Delay(
				() => Then(
					inbox.Receive(null),
					msg => HandleMessage(@this, self, resolution, msg))));

		return Then(
			loop,
			exited =>
			{
				@this.context.logger.Debug("{agent:l} exited", @this.agentDescriptor);
				return builder.Zero();
			});
	}

	private static FSharpAsync<Unit> HandleMessage(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		WorkspaceSourceModuleAgentMessage msg)
	{
		OpenTelemetryExtensions.AddSpanEvent(Activity.Current, "MessageLoop");

		// The state decides whether a message is handled. Messages it rejects are logged and
		// answered with a dropped reply instead of being dispatched.
		var canProcessMessage = @this.state.CanProcess(msg);
		msg.Descriptor.LogTo(@this.context.logger, @this.agentDescriptor, canProcessMessage);

		if (!canProcessMessage)
		{
			msg.ReplyDroppedMessage();
			return builder.Zero();
		}

		return Delay(() => DispatchMessage(@this, self, resolution, msg));
	}

	private static FSharpAsync<Unit> DispatchMessage(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		WorkspaceSourceModuleAgentMessage msg)
	{
		// Start and Stop run under try/with so that a failure is recorded and reported. Parse
		// results have no handler here, and any other message kind falls through to a no-op.
		switch (msg)
		{
			case WorkspaceSourceModuleAgentMessage.Stop stop:
				return Using(
					WorkspaceSourceModuleAgent.trace.Info("HandleMessage.Stop"),
					handleStopSpan => builder.TryWith(
						Delay(() => HandleStop(@this, stop.Item)),
						FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(
							ex => HandleStopError(stop.Item, handleStopSpan, ex))));

			case WorkspaceSourceModuleAgentMessage.CompilationUnitParseResult parsed:
				return Using(
					WorkspaceSourceModuleAgent.trace.Verbose("HandleMessage.CompilationUnitParseResult"),
					parseSpan => @this.HandleCompilationUnitParseResult(parsed.Item));

			case WorkspaceSourceModuleAgentMessage.Start start:
				return Using(
					WorkspaceSourceModuleAgent.trace.Info("HandleMessage.Start"),
					handleStartSpan => builder.TryWith(
						Delay(() => HandleStart(@this, self, resolution, start.Item)),
						FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(
							ex => HandleStartError(@this, handleStartSpan, ex))));
		}

		return builder.Zero();
	}



	/// <summary>
	/// Replies Ok before any discovery work, so the caller of StartAsync resumes at once. Later
	/// startup failures reach callers only through the completion and fileTally tasks that
	/// HandleStartError faults.
	/// </summary>
	private static FSharpAsync<Unit> HandleStart(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		ReplyChannel replyChannel)
	{
		replyChannel.Reply(AgentResult.NewOk(null));

		// Value throws if the module source has no resolution, and the Start handler's try/with
		// catches it. A missing module file is only logged, and startup goes on.
		var path = @this.context.moduleSource.resolution.Value.path;
		if (!@this.context.fileProvider.Exists(FileName.NewFile(path)))
			@this.context.logger.Error("Unexpected missing module; expected to find {path}", path.Name);

		return Delay(() => DiscoverFiles(@this, self, resolution, path));
	}

	private static FSharpAsync<Unit> DiscoverFiles(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		FilePath path)
	{
		var moduleFile = WorkspaceFile.NewModuleFile(
			new ModuleFile(
				Vallavan.FileSystem.IFileProviderExtensions.GetFile(@this.context.fileProvider, path),
				FSharpResult<Module, Exception>.NewOk(resolution.module)));

		// The module file is recorded first and counts as one unit of progress. Cons prepends, so
		// files holds the newest entry first.
		@this.files = FSharpList<WorkspaceFile>.Cons(moduleFile, @this.files);
		@this.progress = @this.progress.Increment;
		@this.fileUpdated.Trigger(moduleFile, null);

		var searchPath = @this.context.searchPath;
		var physicalSearchPath = Vallavan.FileSystem.IFileProviderExtensions.TryGetPhysicalPath(
			@this.context.fileProvider, FileName.NewDirectory(searchPath));

		@this.context.logger.Debug(
			"{agent:l} searching {searchPath} recursively using {searchPattern}.",
			@this.agentDescriptor,
			searchPath.Name,
			WorkspaceFilePatterns.CompilationUnitFilePathPattern);

		// Turned into a list because the count is needed up front for the progress total.
		var compilationUnitPaths = SeqModule.ToList(
			Vallavan.FileSystem.IFileProviderExtensions.FindFiles(
				@this.context.fileProvider,
				searchPath,
				PathRecursionDepth.Bottom,
				WorkspaceFilePatterns.CompilationUnitFilePathPattern));

		// The total includes the module file. With three compilation units the total is 4, and one
		// of those is already counted by the increment above.
		var fileCount = (uint)(compilationUnitPaths.Length + 1);
		@this.progress = new ProgressIndex(@this.progress.Index, FSharpValueOption<uint>.NewValueSome(fileCount));
		@this.fileTally.SetResult(fileCount);

		// Translations load as a separate task alongside parsing. Both completion paths await this
		// task before marking the agent Completed.
		@this.translationsTask = FSharpAsync.StartAsTask(Delay(() => LoadTranslations(@this, self)), null, null);

		// With no compilation units, no parse result will arrive to finish progress, so completion
		// happens here once translations have loaded.
		if (compilationUnitPaths.Length == 0)
		{
			return Then(
				FSharpAsync.AwaitTask(@this.translationsTask),
				loaded => CompleteWithoutFiles(@this, searchPath, physicalSearchPath));
		}

		// Only sends requests. Results arrive later as messages, and the mailbox cannot take them
		// until this handler returns and the state is Started.
		var parseAll = builder.For(
			compilationUnitPaths,
			FuncConvert.FromFunc<FilePath, FSharpAsync<Unit>>(
				compilationUnitPath => RequestParse(@this, self, resolution, compilationUnitPath)));

		return Then(
			parseAll,
			requested =>
			{
				@this.state = WorkspaceSourceModuleAgentState.Started;
				@this.context.logger.Information("{agent:l} started.", @this.agentDescriptor);
				return builder.Zero();
			});
	}

	/// <summary>
	/// Sets Started and then Completed, so the started log matches the normal path. Completed makes
	/// IsActive false and ends the loop.
	/// </summary>
	private static FSharpAsync<Unit> CompleteWithoutFiles(
		WorkspaceSourceModuleAgent @this,
		FilePath searchPath,
		FSharpOption<FileName> physicalSearchPath)
	{
		@this.state = WorkspaceSourceModuleAgentState.Started;
		@this.context.logger.Information("{agent:l} started.", @this.agentDescriptor);

		// A null option is F# None, meaning the provider gave no physical directory for the search
		// path.
		var physicalPath = physicalSearchPath != null
			? physicalSearchPath.Value.Name
			: "<not-applicable>";

		@this.context.logger.Information(
			"{agent:l} zero compilation unit files at {path} which corresponds to the physical path {physPath}.",
			@this.agentDescriptor,
			searchPath,
			physicalPath);

		// Dumps the provider's file tree at verbose level so that a log shows what was searched
		// when nothing matched.
		Vallavan.FileSystem.IFileProviderExtensions.LogTree(
			@this.context.fileProvider,
			@this.context.logger,
			LogEventLevel.Verbose,
			FSharpOption<string>.Some(@this.agentDescriptor));

		@this.state = WorkspaceSourceModuleAgentState.Completed;
		@this.completion.SetResult(null);
		return builder.Zero();
	}

	private static FSharpAsync<Unit> RequestParse(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self,
		ResolvedModule resolution,
		FilePath compilationUnitPath)
	{
		// The callback goes through the agent held in self, read when the request is built. Parse
		// results re-enter through that agent rather than being handled here.
		IWorkspaceModuleAgent agent = self.Value;
		var request = new CompilationUnitParseRequest(
			@this.context.fileProvider,
			compilationUnitPath,
			@this.moduleId,
			resolution.module.property28,
			FuncConvert.FromAction<CompilationUnitFile>(agent.CompilationUnitParseResult));

		@this.context.parser.Parse(request);
		return builder.Zero();
	}

	/// <summary>
	/// Collects metadata for this agent's translation files into an immutable array and times the
	/// load. Nothing is logged when no files are found.
	/// </summary>
	private static FSharpAsync<Unit> LoadTranslations(
		WorkspaceSourceModuleAgent @this,
		FSharpRef<WorkspaceSourceModuleAgent> self)
	{
		var clock = Stopwatch.StartNew();
		var loading = global::FSharp.Control.AsyncSeq.toListAsync(
			WorkspaceTranslationScanner.loadTranslationFilesFromModuleAgentAsync(
				self.Value,
				WorkspaceTranslationScanner.LoadKind.Metadata,
				AcceptedLanguages.All,
				AcceptedLanguages.All,
				null,
				@this.context.logger));

		return Then(
			loading,
			translationsList =>
			{
				@this.translations = ImmutableArray.CreateRange(translationsList);
				clock.Stop();

				if (@this.translations.Length > 0)
				{
					@this.context.logger.Debug(
						"{agent:l} loaded metadata from {N} translation files in {Elapsed}",
						@this.agentDescriptor,
						@this.translations.Length,
						clock.Elapsed);
				}

				return builder.Zero();
			});
	}



	/// <summary>
	/// Waits for fileUpdated's Cycle before switching to Error, and the Error state stops the loop.
	/// fileTally uses TrySetException because DiscoverFiles may already have set it; completion is
	/// faulted with the same exception.
	/// </summary>
	internal static FSharpAsync<Unit> HandleStartError(
		WorkspaceSourceModuleAgent @this,
		Activity handleStartSpan,
		Exception ex)
	{
		OpenTelemetryExtensions.RecordException(handleStartSpan, ex);

		return Then(
			@this.fileUpdated.Cycle,
			cycled =>
			{
				@this.state = WorkspaceSourceModuleAgentState.NewError(ex);
				ILoggerExtensions.LogError(
					@this.context.logger, ex, "{agent:l} start error.", new object[] { @this.agentDescriptor });
				_ = @this.fileTally.TrySetException(ex);
				@this.completion.SetException(ex);
				return builder.Zero();
			});
	}



	/// <summary>
	/// Cancels fileTally and completion, marks the agent Completed, then replies Ok. SetCanceled
	/// throws if completion was already resolved, and DispatchMessage's try/with then sends that
	/// exception as the reply.
	/// </summary>
	private static FSharpAsync<Unit> HandleStop(
		WorkspaceSourceModuleAgent @this,
		ReplyChannel replyChannel)
	{
		_ = @this.fileTally.TrySetCanceled();
		@this.completion.SetCanceled();
		@this.state = WorkspaceSourceModuleAgentState.Completed;
		@this.context.logger.Information("{agent:l} stopped.", @this.agentDescriptor);
		replyChannel.Reply(AgentResult.NewOk(null));
		return builder.Zero();
	}

	/// <summary>
	/// Answers the Stop caller with the exception as an Error result, so the awaiting reply still
	/// completes.
	/// </summary>
	internal static FSharpAsync<Unit> HandleStopError(
		ReplyChannel replyChannel,
		Activity handleStopSpan,
		Exception ex)
	{
		OpenTelemetryExtensions.RecordException(handleStopSpan, ex);
		replyChannel.Reply(AgentResult.NewError(ex));
		return builder.Zero();
	}



	/// <summary>
	/// Each result adds one to progress. Once HasCompleted holds, the agent waits for fileUpdated's
	/// Cycle and then the translations task before completing.
	/// </summary>
	internal static FSharpAsync<Unit> HandleCompilationUnitParseResult(
		this WorkspaceSourceModuleAgent @this,
		CompilationUnitFile file)
	{
		WorkspaceFile wsFile = WorkspaceFile.NewCompilationUnitFile(file);
		// When compilation units are not kept, files stores the MapCompilationUnitFile form, while
		// fileUpdated subscribers still receive the unmapped wsFile.
		var wsFile1 =
			@this.context.keepCompilationUnitFiles ? wsFile : WorkspaceFileExtensions.MapCompilationUnitFile(wsFile);

		@this.files = FSharpList<WorkspaceFile>.Cons(wsFile1, @this.files);

		@this.progress = @this.progress.Increment;
		@this.fileUpdated.Trigger(wsFile, null);

		if (!@this.progress.HasCompleted)
			return builder.Zero();

		return Then(
			@this.fileUpdated.Cycle,
			cycled => Then(
				FSharpAsync.AwaitTask(@this.translationsTask),
				loaded => HandleFilesAvailable(@this)));
	}

	/// <summary>
	/// Completed makes IsActive false, which ends the loop, and the completion task resolves
	/// successfully.
	/// </summary>
	private static FSharpAsync<Unit> HandleFilesAvailable(
		WorkspaceSourceModuleAgent @this)
	{
		@this.state = WorkspaceSourceModuleAgentState.Completed;
		@this.completion.SetResult(null);
		return builder.Zero();
	}
}
