/*
 * Opens an XLIFF translation file from an IFileProvider as an F# async workflow built from
 * explicit closure objects. OpenReadTranslationStreamAsync wraps the work in a verbose trace span.
 * TracedOpenTranslationAsync tags that span and reads the ambient cancellation token.
 * OpenTranslationFileAsync then picks how to open the file from its extension and, for LZ4 files,
 * from defaultOptions.LZ4StreamMode. In memory-copy mode, CreateBufferedCopyAsync drains the
 * decompressing stream into a memory stream, routes copy failures to HandleCopyException and
 * rewinds the copy before returning it, while the LZ4 stream itself is disposed by Using.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Tunit = Microsoft.FSharp.Core.Unit;

namespace Vallavan.Workspace;

public static partial class WorkspaceTranslationScanner
{
    internal sealed partial class DelayedUnitAsyncFunc : FSharpFunc<Tunit, FSharpAsync<Tunit>>
    {
        /// <summary>
        /// Ignores its unit argument and builds a fresh async from the shared
        /// ReturnCopyUnitInstance each time it is invoked; it is the continuation run after the
        /// stream copy finishes.
        /// </summary>
        public override FSharpAsync<Tunit> Invoke(Tunit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Tunit>(ReturnCopyUnitSuccess.ReturnCopyUnitInstance);
        }

        /// <summary>
        /// The closure holds no state, so one shared instance serves every copy.
        /// </summary>
        internal static readonly DelayedUnitAsyncFunc DelayedUnitInstance = new DelayedUnitAsyncFunc();
    }

    /// <summary>
    /// Runs computation and feeds its unit result to binder within the same activation context,
    /// which is the async `let!`/`do!` step used after the stream copy.
    /// </summary>
    internal sealed class BindUnitAsync : FSharpFunc<AsyncActivation<Tunit>, AsyncReturn>
    {
        public FSharpAsync<Tunit> computation;
        public FSharpFunc<Tunit, FSharpAsync<Tunit>> binder;

        internal BindUnitAsync(FSharpAsync<Tunit> computation, FSharpFunc<Tunit, FSharpAsync<Tunit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Tunit> ctxt)
        {
            return AsyncPrimitives.Bind<Tunit, Tunit>(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Holds what the deferred copy needs: the token, the source stream and the destination memory
    /// stream, captured so the copy starts only when the workflow runs it.
    /// </summary>
    internal sealed class CopyStreamToMemoryAsync : FSharpFunc<Tunit, FSharpAsync<Tunit>>
    {
        public CancellationToken cancellationToken;
        public Stream stream;
        public Stream memoryStream;

        internal CopyStreamToMemoryAsync(CancellationToken cancellationToken, Stream stream, Stream memoryStream)
        {
            this.cancellationToken = cancellationToken;
            this.stream = stream;
            this.memoryStream = memoryStream;
        }

        public override FSharpAsync<Tunit> Invoke(Tunit unitVar)
        {
            // CopyToAsync starts here, on invocation, and not when this closure is built;
            // AwaitTask turns its Task into an async so cancellation and faults flow through the
            // F# workflow.
            FSharpAsync<Tunit> copy = FSharpAsync.AwaitTask(stream.CopyToAsync(memoryStream, cancellationToken));
            // After the copy, control continues into the singleton that produces the unit result.
            FSharpFunc<Tunit, FSharpAsync<Tunit>> next = DelayedUnitAsyncFunc.DelayedUnitInstance;
            return AsyncPrimitives.MakeAsync<Tunit>(new BindUnitAsync(copy, next));
        }
    }

    /// <summary>
    /// Ignores the stream argument and rethrows the captured exception.
    /// </summary>
    internal sealed class RethrowExceptionFunc : FSharpFunc<Stream, FSharpAsync<Tunit>>
    {
        public Exception ex;

        internal RethrowExceptionFunc(Exception ex)
        {
            this.ex = ex;
        }

        public override FSharpAsync<Tunit> Invoke(Stream stream)
        {
            // ExceptionDispatchInfo keeps the original stack trace instead of starting a new one
            // at this frame.
            ExceptionDispatchInfo.Capture(ex).Throw();
            // Never runs, because Throw always throws; the statement gives the method the ending
            // the language requires, since Throw is not known to never return.
            throw new Exception("Unreachable code detected.");
        }
    }

    /// <summary>
    /// Exception filter for the copy: it answers Some for every exception, so no copy failure
    /// escapes TryWith unhandled, and the workflow continues with whatever HandleCopyException
    /// returns.
    /// </summary>
    internal sealed class TryCopyExceptionHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Tunit>>>
    {
        public Activity span;
        public Stream memoryStream;

        internal TryCopyExceptionHandler(Activity span, Stream memoryStream)
        {
            this.span = span;
            this.memoryStream = memoryStream;
        }

        public override FSharpOption<FSharpAsync<Tunit>> Invoke(Exception x)
        {
            return FSharpOption<FSharpAsync<Tunit>>.Some(HandleCopyException(span, memoryStream, x));
        }
    }

    /// <summary>
    /// Wraps the copy computation in a try/with whose handler is built per run from the span and
    /// destination stream, so HandleCopyException sees both.
    /// </summary>
    internal sealed class TryCopyStreamAsync : FSharpFunc<AsyncActivation<Tunit>, AsyncReturn>
    {
        public Activity span;
        public Stream memoryStream;
        public FSharpAsync<Tunit> computation;

        internal TryCopyStreamAsync(Activity span, Stream memoryStream, FSharpAsync<Tunit> computation)
        {
            this.span = span;
            this.memoryStream = memoryStream;
            this.computation = computation;
        }

        public override AsyncReturn Invoke(AsyncActivation<Tunit> ctxt)
        {
            // TryWith protects the whole deferred copy, including an exception thrown when
            // CopyToAsync is first called.
            return AsyncPrimitives.TryWith<Tunit>(ctxt, computation, new TryCopyExceptionHandler(span, memoryStream));
        }
    }

    /// <summary>
    /// Final step of the memory-copy path: completes the activation with the captured memory stream
    /// as the workflow's result.
    /// </summary>
    internal sealed class ReturnMemoryStreamResult : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        public Stream memoryStream;

        internal ReturnMemoryStreamResult(Stream memoryStream)
        {
            this.memoryStream = memoryStream;
        }

        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt)
        {
            return AsyncActivation<Stream>.Success(ctxt, memoryStream);
        }
    }

    /// <summary>
    /// Runs only after the copy step, because it is wrapped in Delay and bound after tryCopy.
    /// </summary>
    internal sealed class RewindMemoryStreamAsync : FSharpFunc<Tunit, FSharpAsync<Stream>>
    {
        public Stream memoryStream;

        internal RewindMemoryStreamAsync(Stream memoryStream)
        {
            this.memoryStream = memoryStream;
        }

        public override FSharpAsync<Stream> Invoke(Tunit unitVar)
        {
            // CopyToAsync leaves the memory stream positioned at its end; without resetting to 0 a
            // reader would see no bytes.
            memoryStream.Position = 0L;
            return AsyncPrimitives.MakeAsync<Stream>(new ReturnMemoryStreamResult(memoryStream));
        }
    }

    /// <summary>
    /// Continuation that ignores the copy's unit result and hands over the prebuilt, still-delayed
    /// rewind computation; the rewind itself runs only when that computation runs.
    /// </summary>
    internal sealed class ReturnStreamAsyncFunc : FSharpFunc<Tunit, FSharpAsync<Stream>>
    {
        public FSharpAsync<Stream> computation2;

        internal ReturnStreamAsyncFunc(FSharpAsync<Stream> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Stream> Invoke(Tunit unitVar0)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Bind step that runs the unit-returning copy first and then continues into part2, so the
    /// overall async yields a Stream.
    /// </summary>
    internal sealed class BindStreamAsync : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        public FSharpAsync<Tunit> computation1;
        public FSharpFunc<Tunit, FSharpAsync<Stream>> part2;

        internal BindStreamAsync(FSharpAsync<Tunit> computation1, FSharpFunc<Tunit, FSharpAsync<Stream>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt)
        {
            // The type arguments are result first, then the bound value, so Bind<Stream, Tunit>
            // sequences a unit computation into a Stream-producing one.
            return AsyncPrimitives.Bind<Stream, Tunit>(ctxt, computation1, part2);
        }
    }

    /// <summary>
    /// Body of the Using in memory-copy mode: given the open LZ4 stream, it builds copy, then
    /// try/with, then rewind, and returns the memory stream, which is not disposed when Using
    /// disposes the source.
    /// </summary>
    internal sealed class CreateBufferedCopyAsync : FSharpFunc<Stream, FSharpAsync<Stream>>
    {
        public Activity span;
        public CancellationToken cancellationToken;
        public bool recycle;

        internal CreateBufferedCopyAsync(Activity span, CancellationToken cancellationToken, bool recycle)
        {
            this.span = span;
            this.cancellationToken = cancellationToken;
            this.recycle = recycle;
        }

        public override FSharpAsync<Stream> Invoke(Stream stream)
        {
            Stream memoryStream;
            // recycle comes from the MemoryCopy case and chooses a pooled stream from the shared
            // RecyclableMemoryStreamManager over a plain MemoryStream.
            if (recycle)
            {
                memoryStream = defaultOptions.RecyclableMemoryStreamManager.Value.GetStream();
            }
            else
            {
                memoryStream = new MemoryStream();
            }
            // Delay keeps the copy from starting while the pipeline is being assembled.
            FSharpAsync<Tunit> copy = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Tunit>(new CopyStreamToMemoryAsync(cancellationToken, stream, memoryStream));
            // The try/with wraps only the copy, so the rewind that follows is not covered by
            // HandleCopyException.
            FSharpAsync<Tunit> tryCopy = AsyncPrimitives.MakeAsync<Tunit>(new TryCopyStreamAsync(span, memoryStream, copy));
            // Delaying the rewind ensures Position is reset after the copy has run, not when this
            // line executes.
            FSharpAsync<Stream> rewind = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Stream>(new RewindMemoryStreamAsync(memoryStream));
            FSharpFunc<Tunit, FSharpAsync<Stream>> next = new ReturnStreamAsyncFunc(rewind);
            // Order of the resulting async: copy under try/with, then rewind, then return the
            // memory stream.
            return AsyncPrimitives.MakeAsync<Stream>(new BindStreamAsync(tryCopy, next));
        }
    }

    internal sealed class ReturnStreamSuccess : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        public Stream value;

        internal ReturnStreamSuccess(Stream value)
        {
            this.value = value;
        }

        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt)
        {
            return AsyncActivation<Stream>.Success(ctxt, value);
        }
    }

    /// <summary>
    /// Chooses the opening strategy from the file extension and the configured LZ4 mode; the span
    /// is passed on only for the memory-copy path.
    /// </summary>
    internal sealed class OpenTranslationFileAsync : FSharpFunc<CancellationToken, FSharpAsync<Stream>>
    {
        public IFileProvider fileProvider;
        public FilePath xlfPath;
        public Activity span;

        internal OpenTranslationFileAsync(IFileProvider fileProvider, FilePath xlfPath, Activity span)
        {
            this.fileProvider = fileProvider;
            this.xlfPath = xlfPath;
            this.span = span;
        }

        public override FSharpAsync<Stream> Invoke(CancellationToken cancellationToken)
        {
            // The extension test uses the provider's own string comparison, so whether case
            // matters depends on the provider.
            if (xlfPath.HasExtension(".xlf", fileProvider.Comparison))
            {
                // A plain .xlf file is opened and handed back as is; ownership of the stream
                // passes to the caller.
                Stream xlfStream = fileProvider.OpenRead(FileName.NewFile(xlfPath));
                return AsyncPrimitives.MakeAsync<Stream>(new ReturnXlfStreamSuccess(xlfStream));
            }
            if (xlfPath.HasExtension(".xlf.lz4", fileProvider.Comparison))
            {
                // The mode is read from defaultOptions on every call, so a change to it applies to
                // later opens.
                LZ4StreamMode mode = defaultOptions.LZ4StreamMode;
                if (mode is LZ4StreamMode._Buffer)
                {
                    Stream lz4Stream = IFileProviderExtensions2.OpenReadLz4(fileProvider, FileName.NewFile(xlfPath));
                    // Wraps the decompressing stream in a 1,048,576-byte (1024 × 1024) buffer so
                    // reads reach the LZ4 decoder in large blocks.
                    Stream bufferedStream = new BufferedStream(lz4Stream, 1048576);
                    return AsyncPrimitives.MakeAsync<Stream>(new ReturnBufferedStreamSuccess(bufferedStream));
                }
                // MemoryCopy carries the recycle flag that CreateBufferedCopyAsync uses to choose
                // its buffer.
                if (mode is LZ4StreamMode.MemoryCopy memoryCopy)
                {
                    // Using disposes the LZ4 stream once the copy workflow completes or fails; the
                    // caller gets only the in-memory copy.
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Stream, Stream>(IFileProviderExtensions2.OpenReadLz4(fileProvider, FileName.NewFile(xlfPath)), new CreateBufferedCopyAsync(span, cancellationToken, memoryCopy._recycle));
                }
                // Any other LZ4 mode returns the raw decompressing stream without buffering.
                Stream directStream = IFileProviderExtensions2.OpenReadLz4(fileProvider, FileName.NewFile(xlfPath));
                return AsyncPrimitives.MakeAsync<Stream>(new ReturnLz4StreamSuccess(directStream));
            }
            // For a name such as "strings.resx", GetExtension returns ".resx", which goes into the
            // error message.
            string extension = Path.GetExtension(xlfPath.Name);
            // PrintFormatToStringThenFail formats the message, giving "Unknown translation file
            // extension .resx" for that example, and throws it as an exception while this closure
            // runs, so the failure surfaces through the async.
            Stream failed = PrintfModule.PrintFormatToStringThenFail<Stream, Stream>(new PrintfFormat<Stream, Tunit, string, Stream, string>("Unknown translation file extension %s%P()", new object[] { extension }, null));
            return AsyncPrimitives.MakeAsync<Stream>(new ReturnStreamSuccess(failed));
        }
    }

    /// <summary>
    /// Bind step that first obtains the running workflow's cancellation token and then passes it to
    /// the opening closure.
    /// </summary>
    internal sealed class BindCancellationTokenAsync : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        public FSharpAsync<CancellationToken> computation;
        public FSharpFunc<CancellationToken, FSharpAsync<Stream>> binder;

        internal BindCancellationTokenAsync(FSharpAsync<CancellationToken> computation, FSharpFunc<CancellationToken, FSharpAsync<Stream>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt)
        {
            return AsyncPrimitives.Bind<Stream, CancellationToken>(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Body of the traced Using: tags the span with the file name, then continues with the
    /// cancellation-token bind.
    /// </summary>
    internal sealed class TracedOpenTranslationAsync : FSharpFunc<Activity, FSharpAsync<Stream>>
    {
        public IFileProvider fileProvider;
        public FilePath xlfPath;

        internal TracedOpenTranslationAsync(IFileProvider fileProvider, FilePath xlfPath)
        {
            this.fileProvider = fileProvider;
            this.xlfPath = xlfPath;
        }

        public override FSharpAsync<Stream> Invoke(Activity span)
        {
            // The tag is set before any opening work, so a failing open still records which file
            // was involved.
            OpenTelemetryExtensions.SetTag(span, "xlf_file.name", xlfPath.Name);
            // FSharpAsync.CancellationToken yields the token of the workflow that eventually runs
            // this async, not one fixed at build time; only the memory-copy path passes it on, to
            // CopyToAsync.
            FSharpAsync<CancellationToken> cancellationToken = FSharpAsync.CancellationToken;
            FSharpFunc<CancellationToken, FSharpAsync<Stream>> open = new OpenTranslationFileAsync(fileProvider, xlfPath, span);
            return AsyncPrimitives.MakeAsync<Stream>(new BindCancellationTokenAsync(cancellationToken, open));
        }
    }

    /// <summary>
    /// Outermost step of the open: a delayed body that starts a verbose trace span and keeps it
    /// open until the stream has been produced.
    /// </summary>
    internal sealed class OpenReadTranslationStreamAsync : FSharpFunc<Tunit, FSharpAsync<Stream>>
    {
        public IFileProvider fileProvider;
        public FilePath xlfPath;

        internal OpenReadTranslationStreamAsync(IFileProvider fileProvider, FilePath xlfPath)
        {
            this.fileProvider = fileProvider;
            this.xlfPath = xlfPath;
        }

        public override FSharpAsync<Stream> Invoke(Tunit unitVar)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            ATrace tracer = trace;
            // Using disposes the span when the inner async finishes, so in memory-copy mode the
            // span covers the whole copy, while in the other modes it ends once the stream is
            // opened.
            return builder.Using<Activity, Stream>(tracer.Verbose("OpenReadTranslationStreamAsync"), new TracedOpenTranslationAsync(fileProvider, xlfPath));
        }
    }

    /// <summary>
    /// Stateless step that completes a unit activation at once; null is the runtime value of F#
    /// unit.
    /// </summary>
    internal sealed class ReturnUnitSuccess : FSharpFunc<AsyncActivation<Tunit>, AsyncReturn>
    {
        internal ReturnUnitSuccess()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Tunit> ctxt)
        {
            return AsyncActivation<Tunit>.Success(ctxt, null);
        }

        internal static readonly ReturnUnitSuccess ReturnUnitInstance = new ReturnUnitSuccess();
    }

    /// <summary>
    /// Produces an already-completed unit async from the shared ReturnUnitInstance, for use as a
    /// do-nothing continuation.
    /// </summary>
    internal sealed class CompletedUnitAsyncFunc : FSharpFunc<Tunit, FSharpAsync<Tunit>>
    {
        internal CompletedUnitAsyncFunc()
        {
        }

        public override FSharpAsync<Tunit> Invoke(Tunit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Tunit>(ReturnUnitSuccess.ReturnUnitInstance);
        }

        internal static readonly CompletedUnitAsyncFunc CompletedUnitFuncInstance = new CompletedUnitAsyncFunc();
    }

    /// <summary>
    /// Unit-to-unit bind with the same shape as BindUnitAsync: it runs computation, then binder, in
    /// one activation.
    /// </summary>
    internal sealed class SequenceUnitAsync : FSharpFunc<AsyncActivation<Tunit>, AsyncReturn>
    {
        public FSharpAsync<Tunit> computation;
        public FSharpFunc<Tunit, FSharpAsync<Tunit>> binder;

        internal SequenceUnitAsync(FSharpAsync<Tunit> computation, FSharpFunc<Tunit, FSharpAsync<Tunit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Tunit> ctxt)
        {
            return AsyncPrimitives.Bind<Tunit, Tunit>(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Another stateless completer for unit activations, shared through its single static instance.
    /// </summary>
    internal sealed class UnitSuccessResult : FSharpFunc<AsyncActivation<Tunit>, AsyncReturn>
    {
        internal UnitSuccessResult()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Tunit> ctxt)
        {
            return AsyncActivation<Tunit>.Success(ctxt, null);
        }

        internal static readonly UnitSuccessResult ReturnUnitResultInstance = new UnitSuccessResult();
    }
}
