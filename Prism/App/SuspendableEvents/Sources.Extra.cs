/*
 * Runs a suspendable event's delivery loop on an F# MailboxProcessor, plus a few helpers around
 * it. Each pass receives one message and, depending on whether the loop is paused, forwards a
 * value at once or folds it into a single buffered value through the aggregate function. Resuming
 * releases that buffered value, and stopping replies to the caller and ends the loop. The paused
 * flag and the buffer are never stored in shared mutable state: each pass hands them to the next
 * call of RunEventLoop, which builds fresh closures for the following receive.
 */
namespace App.SuspendableEvents
{
    internal static partial class SuspendableEventAsync
    {
        /// <summary>
        /// Handler for any exception that escapes the loop: cancellation ends the loop quietly as a
        /// completed unit computation, and any other exception is rethrown.
        /// </summary>
        internal static Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> HandleCancellation(System.Exception error)
        {
            // The cast yields null for any exception that is not an OperationCanceledException or
            // a subclass of it.
            System.OperationCanceledException oce = ((object)error) as System.OperationCanceledException;
            if ((object)oce != null)
            {
                // Cancellation counts as normal completion, so whoever awaits the mailbox body
                // sees success rather than a fault.
                return Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<Microsoft.FSharp.Core.Unit>(SuspendableEventAsync.CompletedUnitStep.Instance);
            }
            else
            {
                // ExceptionDispatchInfo keeps the original stack trace, which a plain throw of the
                // caught exception would reset.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                // Throw never returns, so this line is never reached.
                return null;
            }
        }

        /// <summary>
        /// Builds one pass of the loop from its full state: the event, the aggregate function, the
        /// mailbox, whether delivery is paused, and the value buffered while paused (None when
        /// empty). Nothing runs until the returned async is started. Each message handler ends by
        /// calling this again with the next state, so the loop is a chain of asyncs and not a while
        /// loop.
        /// </summary>
        internal static Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> RunEventLoop<T>(Vallavan.Basis.SuspendableEvent<T> @this, Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> aggregate, Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>> inbox, bool isPaused, Microsoft.FSharp.Core.FSharpOption<T> buffered)
        {
            // The event is passed twice, once for the field that rebuilds the loop and once for
            // the field whose trigger method receives values.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Microsoft.FSharp.Core.Unit>(new SuspendableEventAsync.DelayedLoop<T>(@this, aggregate, inbox, isPaused, buffered, @this));
        }

        /// <summary>
        /// Aggregate function that keeps only the newer value, so a paused event using it delivers
        /// just the latest value on resume.
        /// </summary>
        [System.Serializable]
        internal sealed class ReturnSecond<T> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T, T, T>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ReturnSecond()
            {
            }
            public override T Invoke(T previous, T next)
            {
                // Example: while paused, values 1, 2 and 3 buffer as Some 1, then Some 2, then
                // Some 3, because the previous value is dropped each time.
                return next;
            }
            /// <summary>
            /// ReturnSecond holds no state, so each T shares this one instance.
            /// </summary>
            internal static readonly SuspendableEventAsync.ReturnSecond<T> Instance = new SuspendableEventAsync.ReturnSecond<T>();
        }

        [System.Serializable]
        internal sealed partial class ResumeLoopThunk<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> @this;

            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> aggregate;

            public Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>> inbox;

            /// <summary>
            /// Continues the loop unpaused with an empty buffer, which is how a resume message
            /// returns the loop to direct delivery.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return SuspendableEventAsync.RunEventLoop<T>(this.@this, aggregate, inbox, false, null);
            }
        }

        /// <summary>
        /// Continuation that ignores its unit input and returns a stored async. It is used as the
        /// second half of a bind when that second step does not depend on the first step's result.
        /// </summary>
        [System.Serializable]
        internal sealed class ConstantAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation2;

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConstantAsync(Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation2)
            {
                this.computation2 = computation2;
            }
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return computation2;
            }
        }

        /// <summary>
        /// Step that runs computation1 and then the async that part2 produces, threading the same
        /// activation context so cancellation and continuations carry through.
        /// </summary>
        [System.Serializable]
        internal sealed class BindAsyncStep : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Control.AsyncReturn>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation1;

            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> part2;

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal BindAsyncStep(Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation1, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }
            public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit> ctxt)
            {
                return Microsoft.FSharp.Control.AsyncPrimitives.Bind<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>(ctxt, this.computation1, this.part2);
            }
        }

        /// <summary>
        /// Step that succeeds at once with unit. The stop case uses it so that the loop ends
        /// without receiving again.
        /// </summary>
        [System.Serializable]
        internal sealed class CompletedAsyncStep : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Control.AsyncReturn>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CompletedAsyncStep()
            {
            }
            public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit> ctxt)
            {
                return Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>.Success(ctxt, (Microsoft.FSharp.Core.Unit)null);
            }
            internal static readonly SuspendableEventAsync.CompletedAsyncStep Instance = new SuspendableEventAsync.CompletedAsyncStep();
        }

        [System.Serializable]
        internal sealed partial class MessageHandler<T> : Microsoft.FSharp.Core.FSharpFunc<Vallavan.Basis.Msg<T>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> @this;

            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> aggregate;

            public Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>> inbox;

            /// <summary>
            /// True between a pause message and the next resume; while it is true, incoming values
            /// are buffered and not triggered.
            /// </summary>
            public bool isPaused;

            /// <summary>
            /// None when nothing has arrived since the pause, otherwise the aggregate of every
            /// value received while paused.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpOption<T> buffered;

            /// <summary>
            /// The event whose trigger method receives forwarded values.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> _this;

            /// <summary>
            /// Dispatches on the message's union tag: 1 resumes, 2 carries a value, 3 stops with a
            /// reply channel, and any other tag pauses. Every case except stop returns a fresh
            /// RunEventLoop, so the next receive sees the updated state.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Vallavan.Basis.Msg<T> message)
            {
                switch (message.Tag)
                {
                    // Resume: a buffered value is flushed first, and then the loop carries on
                    // unpaused with an empty buffer, whatever the earlier state.
                    case 1:
                        {
                            Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> a;
                            if (this.isPaused)
                            {
                                // Pausing and then resuming with no values in between leaves
                                // buffered as None, so nothing is triggered.
                                if (this.buffered != null)
                                {
                                    T value = this.buffered.Value;
                                    // The flush happens while the handler runs, before the
                                    // returned async starts, so the buffered value is delivered
                                    // before any later message is received.
                                    this._this.trigger(value);
                                    a = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                }
                                else
                                {
                                    // Each branch reduces to the empty async, so the resume step's
                                    // only side effect is the trigger above.
                                    a = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                }
                            }
                            else
                            {
                                a = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                            }
                            // Delay wraps the restart so the next loop pass is built only after
                            // the first step has finished.
                            Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation1 = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Microsoft.FSharp.Core.Unit>(new SuspendableEventAsync.ResumeLoopThunk<T>(this.@this, this.aggregate, this.inbox));
                            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> part = new SuspendableEventAsync.ConstantAsync(computation1);
                            return Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<Microsoft.FSharp.Core.Unit>(new SuspendableEventAsync.BindAsyncStep(a, part));
                        }

                    // New value. Its handling depends on the current pause state.
                    case 2:
                        {
                            Vallavan.Basis.Msg<T>.Next next = (Vallavan.Basis.Msg<T>.Next)message;
                            if (this.isPaused)
                            {
                                T value2 = next.item;
                                bool isPaused = true;
                                // The aggregate is called as aggregate previous next. Example with
                                // integer addition: paused, then values 1, 2 and 3 arrive;
                                // buffered goes None to Some 1, then Some(1+2)=Some 3, then
                                // Some(3+3)=Some 6, and a resume triggers 6 once.
                                Microsoft.FSharp.Core.FSharpOption<T> buffered = this.buffered != null ? Microsoft.FSharp.Core.FSharpOption<T>.Some(Microsoft.FSharp.Core.FSharpFunc<T, T>.InvokeFast<T>(this.aggregate, this.buffered.Value, value2)) : Microsoft.FSharp.Core.FSharpOption<T>.Some(value2);
                                return SuspendableEventAsync.RunEventLoop<T>(this.@this, this.aggregate, this.inbox, isPaused, buffered);
                            }
                            else
                            {
                                T value3 = next.item;
                                // While unpaused the value goes straight out, and the loop
                                // continues with no buffer, because nothing is held back in this
                                // mode.
                                this._this.trigger(value3);
                                return SuspendableEventAsync.RunEventLoop<T>(this.@this, this.aggregate, this.inbox, false, null);
                            }
                        }

                    // Stop: the reply channel came from the caller that posted the message, which
                    // may be waiting for this reply.
                    case 3:
                        {
                            Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.Unit> reply = ((Vallavan.Basis.Msg<T>.Stop)message).item;
                            // The reply is sent before the loop ends, so a caller waiting on it is
                            // released even though no further messages are handled. Any value
                            // still buffered is discarded, not triggered.
                            reply.Reply((Microsoft.FSharp.Core.Unit)null);
                            // No RunEventLoop is returned here, so the mailbox body finishes and
                            // later messages stay unprocessed.
                            return Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<Microsoft.FSharp.Core.Unit>(SuspendableEventAsync.CompletedAsyncStep.Instance);
                        }

                    // Pause: the flag is set and the existing buffer is kept, so a second pause
                    // while already paused changes nothing.
                    default:
                        {
                            return SuspendableEventAsync.RunEventLoop<T>(this.@this, this.aggregate, this.inbox, true, this.buffered);
                        }

                }
            }
        }

        /// <summary>
        /// Step that waits for a received message and passes it to the handler, joining the receive
        /// and the dispatch into one async.
        /// </summary>
        [System.Serializable]
        internal sealed class ReceiveThenBind<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Control.AsyncReturn>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Control.FSharpAsync<Vallavan.Basis.Msg<T>> computation;

            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Vallavan.Basis.Msg<T>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> binder;

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ReceiveThenBind(Microsoft.FSharp.Control.FSharpAsync<Vallavan.Basis.Msg<T>> computation, Microsoft.FSharp.Core.FSharpFunc<Vallavan.Basis.Msg<T>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }
            public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit> ctxt)
            {
                return Microsoft.FSharp.Control.AsyncPrimitives.Bind<Microsoft.FSharp.Core.Unit, Vallavan.Basis.Msg<T>>(ctxt, this.computation, this.binder);
            }
        }

        [System.Serializable]
        internal sealed partial class ReceiveLoop<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> @this;

            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> aggregate;

            public Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>> inbox;

            public bool isPaused;

            public Microsoft.FSharp.Core.FSharpOption<T> buffered;

            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> _this;

            /// <summary>
            /// One loop pass: wait for the next message, then hand it to a handler that holds a
            /// snapshot of this pass's state.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                // A None timeout makes Receive wait with no time limit until a message arrives.
                Microsoft.FSharp.Control.FSharpAsync<Vallavan.Basis.Msg<T>> computation = this.inbox.Receive((Microsoft.FSharp.Core.FSharpOption<int>)null);
                // The handler copies the current paused flag and buffer, so whatever it decides
                // becomes the state of the next pass only.
                Microsoft.FSharp.Core.FSharpFunc<Vallavan.Basis.Msg<T>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> binder = new SuspendableEventAsync.MessageHandler<T>(this.@this, this.aggregate, this.inbox, this.isPaused, this.buffered, this._this);
                return Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<Microsoft.FSharp.Core.Unit>(new SuspendableEventAsync.ReceiveThenBind<T>(computation, binder));
            }
        }

        /// <summary>
        /// Step that succeeds at once with unit. HandleCancellation uses it to turn cancellation
        /// into normal completion.
        /// </summary>
        [System.Serializable]
        internal sealed class CompletedUnitStep : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Control.AsyncReturn>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CompletedUnitStep()
            {
            }
            public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit> ctxt)
            {
                return Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>.Success(ctxt, (Microsoft.FSharp.Core.Unit)null);
            }
            internal static readonly SuspendableEventAsync.CompletedUnitStep Instance = new SuspendableEventAsync.CompletedUnitStep();
        }

        /// <summary>
        /// Exception filter for the loop's try-with. It returns Some for every exception, so the
        /// handler always runs; HandleCancellation then decides between completing and rethrowing.
        /// </summary>
        [System.Serializable]
        internal sealed class ExceptionToOption : Microsoft.FSharp.Core.FSharpFunc<System.Exception, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ExceptionToOption()
            {
            }
            public override Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> Invoke(System.Exception x)
            {
                // HandleCancellation runs as soon as the filter is invoked, so a non-cancellation
                // exception is rethrown from inside the filter call itself.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>.Some(SuspendableEventAsync.HandleCancellation(x));
            }
            internal static readonly SuspendableEventAsync.ExceptionToOption Instance = new SuspendableEventAsync.ExceptionToOption();
        }

        /// <summary>
        /// Wraps a unit async in a try-with whose handler is ExceptionToOption, so cancellation
        /// inside the wrapped loop ends it quietly.
        /// </summary>
        [System.Serializable]
        internal sealed class TryWithAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Control.AsyncReturn>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation;

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TryWithAsync(Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> computation)
            {
                this.computation = computation;
            }
            public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<Microsoft.FSharp.Core.Unit> ctxt)
            {
                // Exceptions raised in any later pass reach this handler, because each pass runs
                // inside the bind chain that started here.
                return Microsoft.FSharp.Control.AsyncPrimitives.TryWith<Microsoft.FSharp.Core.Unit>(ctxt, this.computation, SuspendableEventAsync.ExceptionToOption.Instance);
            }
        }

        [System.Serializable]
        internal sealed partial class DelayedLoop<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> @this;

            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> aggregate;

            public Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>> inbox;

            public bool isPaused;

            public Microsoft.FSharp.Core.FSharpOption<T> buffered;

            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> _this;

            /// <summary>
            /// The second Delay means the receive and its handler are built only when this step
            /// runs, not when RunEventLoop is called.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Microsoft.FSharp.Core.Unit>(new SuspendableEventAsync.ReceiveLoop<T>(this.@this, this.aggregate, this.inbox, this.isPaused, this.buffered, this._this));
            }
        }

        /// <summary>
        /// Mailbox body: given the inbox, it starts the loop unpaused with an empty buffer.
        /// </summary>
        [System.Serializable]
        internal sealed class LoopStart<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> @this;

            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> aggregate;

            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Control.FSharpMailboxProcessor<Vallavan.Basis.Msg<T>> inbox)
            {
                // Only this first pass is wrapped in the try-with, and the passes that follow run
                // inside it, so the whole loop shares one cancellation handler.
                return Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<Microsoft.FSharp.Core.Unit>(new SuspendableEventAsync.TryWithAsync(SuspendableEventAsync.RunEventLoop<T>(this.@this, this.aggregate, inbox, false, null)));
            }
        }

        /// <summary>
        /// Turns a reply channel into a stop message. This fits the reply-channel-to-message
        /// function that MailboxProcessor's PostAndReply family takes, and the stop case answers
        /// through that channel.
        /// </summary>
        [System.Serializable]
        internal sealed class StopMessageFactory<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.Unit>, Vallavan.Basis.Msg<T>>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StopMessageFactory()
            {
            }
            public override Vallavan.Basis.Msg<T> Invoke(Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.Unit> Item)
            {
                return Vallavan.Basis.Msg<T>.NewStop(Item);
            }
            /// <summary>
            /// No state is held, so one instance per T is shared.
            /// </summary>
            internal static readonly SuspendableEventAsync.StopMessageFactory<T> Instance = new SuspendableEventAsync.StopMessageFactory<T>();
        }

        /// <summary>
        /// Holds an event and a value so the value can be delivered later through triggerDirect,
        /// which skips the mailbox.
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class DirectTrigger<T>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Basis.SuspendableEvent<T> @this;

            public T value;

            /// <summary>
            /// The state argument is ignored; the value comes from the field set before this
            /// callback runs.
            /// </summary>
            internal void Invoke(object state)
            {
                this.@this.triggerDirect(this.value);
            }
        }

        /// <summary>
        /// Release callback for a reference-counted suspendable event: every call drops the count
        /// by one, and when it reaches zero the inner event is resumed.
        /// </summary>
        [System.Serializable]
        internal sealed class RefCountRelease<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public Vallavan.Basis.RefCountedSuspendableEvent<T> Event;

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RefCountRelease(Vallavan.Basis.RefCountedSuspendableEvent<T> Event)
            {
                this.Event = Event;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                // Interlocked.Decrement makes concurrent releases see distinct results, so only
                // the call that reaches zero resumes. Example: count 2, the first release gives 1
                // and does nothing, the second gives 0 and resumes. A third release would give -1
                // and not resume again.
                if (System.Threading.Interlocked.Decrement(ref this.Event.count) == 0)
                {
                    // Resume runs on the releasing thread, after the count is already zero.
                    this.Event.inner.Resume();
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
