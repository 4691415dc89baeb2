/*
 * Tracks the disposal lifecycle of one owner as an int state that moves atomically from 0 (in use)
 * to 1 (disposing) to 2 (disposed). TryStartDispose and TryCompleteDispose form the two-step path,
 * and TryDispose jumps from 0 straight to 2. DisposeSync runs a caller action between the two
 * steps, so only the caller that wins the 0→1 exchange runs it. Each failed transition is reported
 * through DebugDisposeAttempt, and each successful move into 2 lowers the shared static dirtyCount
 * through HandleDisposed.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using App.SuspendableEvents;
using Microsoft.FSharp.Core;
using Serilog;

namespace Vallavan.Basis.Cleanup
{
    [SealedAttribute]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Serializable]
    public sealed partial class AtomicUsageState<TOwner>
    {
        /// <summary>
        /// Static fields belong to each closed generic type, so every TOwner has its own counters
        /// and name.
        /// </summary>
        internal static int instanceCount;

        internal static int aliveCount;

        internal static int dirtyCount;

        internal static string ownerTypeName;

        internal static Trace<AtomicUsageState<TOwner>> trace;

        /// <summary>
        /// Identifies this instance in the instance_id event tag and in Guard's default exception
        /// message.
        /// </summary>
        internal int instanceId;

        /// <summary>
        /// Values are 0, 1 and 2. It is written only by Interlocked.CompareExchange and read with
        /// Volatile.Read, so each transition has exactly one winning caller.
        /// </summary>
        internal int state;

        /// <summary>
        /// Records how far the static constructor has got. Code that reads a static field first
        /// compares this with the stage that set the field, and calls FailStaticInit if that stage
        /// has not been reached.
        /// </summary>
        internal static int initStage;

        static AtomicUsageState()
        {
            instanceCount = 0;
            initStage = 1;
            aliveCount = 0;
            initStage = 2;
            dirtyCount = 0;
            initStage = 3;
            ownerTypeName = TypeNameHelper.prettyPrintType(typeof(TOwner));
            initStage = 4;
            trace = new Trace<AtomicUsageState<TOwner>>(PrismActivitySources.activitySource);
            initStage = 5;
        }

        /// <summary>
        /// Does nothing after a successful transition. After a failed one, and only when the
        /// activity source has listeners, it adds an event named after the calling member to the
        /// current activity. For example, a second TryDispose gives "RepeatedTryDisposeCall",
        /// tagged with owner_type and instance_id.
        /// </summary>
        internal void DebugDisposeAttempt(bool result, [CallerMemberName] string memberName = "")
        {
            if (result)
            {
                return;
            }

            if (PrismActivitySources.activitySource.HasListeners())
            {
                Activity activity = Activity.Current;
                string eventName = string.Concat("Repeated", memberName, "Call");
                Tuple<string, object>[] tags = new Tuple<string, object>[2];
                if (initStage < 4)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                tags[0] = new Tuple<string, object>("owner_type", ownerTypeName);
                tags[1] = new Tuple<string, object>("instance_id", instanceId);
                OpenTelemetryExtensions.AddEventWithTags(activity, eventName, tags);
            }
        }

        /// <summary>
        /// Reached only after a successful exchange into state 2, which can happen once per
        /// instance, so dirtyCount drops once per instance.
        /// </summary>
        internal void HandleDisposed()
        {
            if (initStage < 3)
            {
                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }

            Interlocked.Decrement(ref dirtyCount);
        }

        public UsageState Value
        {
            get
            {
                return (UsageState) Volatile.Read(ref state);
            }
        }

        public bool TryStartDispose()
        {
            bool result = Interlocked.CompareExchange(ref state, 1, 0) == 0;
            DebugDisposeAttempt(result);
            return result;
        }

        /// <summary>
        /// Succeeds only from state 1, so it must follow a successful TryStartDispose; from 0 or 2
        /// it returns false.
        /// </summary>
        public bool TryCompleteDispose()
        {
            bool result = Interlocked.CompareExchange(ref state, 2, 1) == 1;
            DebugDisposeAttempt(result);
            if (result)
            {
                HandleDisposed();
            }

            return result;
        }

        /// <summary>
        /// Single-step disposal; it fails once disposal has started or finished.
        /// </summary>
        public bool TryDispose()
        {
            bool result = Interlocked.CompareExchange(ref state, 2, 0) == 0;
            DebugDisposeAttempt(result);
            if (result)
            {
                HandleDisposed();
            }

            return result;
        }

        /// <summary>
        /// Later calls do nothing. If action throws, TryCompleteDispose is never reached and the
        /// state stays at 1.
        /// </summary>
        public void DisposeSync(FSharpFunc<Unit, Unit> action)
        {
            if (TryStartDispose())
            {
                action.Invoke(null);
                bool __ = TryCompleteDispose();
            }
        }

        /// <summary>
        /// Wraps the F# function in an AsyncTaskAdapter and forwards it, with the optional logger,
        /// to another DisposeAsync overload.
        /// </summary>
        public ValueTask DisposeAsync(FSharpFunc<Unit, Task> action, [OptionalArgument] FSharpOption<ILogger> logger)
        {
            return DisposeAsync(new TaskHelpers.AsyncTaskAdapter(action), logger);
        }

        public bool IsUsing
        {
            get
            {
                return Volatile.Read(ref state) == 0;
            }
        }

        public bool IsDisposing
        {
            get
            {
                return Volatile.Read(ref state) == 1;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return Volatile.Read(ref state) == 2;
            }
        }

        /// <summary>
        /// Returns only in state 0, so it throws both while disposing and after disposal. The
        /// object name is objectName when given; otherwise it is the owner type name and instance
        /// id joined by '#', e.g. "Connection#7".
        /// </summary>
        public void Guard([OptionalArgument] FSharpOption<string> objectName)
        {
            if (Volatile.Read(ref state) == 0)
            {
                return;
            }

            if (initStage < 4)
            {
                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }

            string p1 = PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, int>>("%P()#%P()", new object[2]
            {
                ownerTypeName,
                instanceId
            }, null));
            string a;
            if (objectName is not null)
            {
                string value = objectName.Value;
                a = value;
            }
            else
            {
                a = p1;
            }

            throw new ObjectDisposedException(a);
        }

        public static int InstanceCount
        {
            get
            {
                if (initStage < 1)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return Volatile.Read(ref instanceCount);
            }
        }

        public static int AliveCount
        {
            get
            {
                if (initStage < 2)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return Volatile.Read(ref aliveCount);
            }
        }

        /// <summary>
        /// Read with Volatile.Read because HandleDisposed changes it with Interlocked.Decrement
        /// from any thread.
        /// </summary>
        public static int DirtyCount
        {
            get
            {
                if (initStage < 3)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return Volatile.Read(ref dirtyCount);
            }
        }

        public static string OwnerTypeName
        {
            get
            {
                if (initStage < 4)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return ownerTypeName;
            }
        }

        /// <summary>
        /// Adapters for C# delegates: each wraps the delegate in a TaskHelpers type and forwards it
        /// to DisposeSync or DisposeAsync.
        /// </summary>
        public void DisposeSyncAction(Action action)
        {
            this.DisposeSync(new TaskHelpers.UnitActionFunc(action));
        }

        public ValueTask DisposeAsyncFunc(Func<Task> action)
        {
            return this.DisposeAsync(new TaskHelpers.UnitTaskFunc(action), null);
        }

        /// <summary>
        /// Passes the logger as Some, whereas the overload above passes null, which F# treats as
        /// None.
        /// </summary>
        public ValueTask DisposeAsyncFunc(Func<Task> action, ILogger logger)
        {
            return this.DisposeAsync(new TaskHelpers.UnitTaskFuncWrapper(action), FSharpOption<ILogger>.Some(logger));
        }
    }
}
