/*
 * Links deserializing the insights reply to assembling the result. It runs the async that yields
 * RawInitialInsights, then passes the value to RawInsightsHandler. InsightsStreamParser builds it
 * and wraps it with MakeAsync.
 */
using System.Collections.Frozen;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke runs once per start of the async from MakeAsync.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RawInsightsBinder : global::Microsoft.FSharp.Core.FSharpFunc<AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Vallavan.Graph.Server.RawInitialInsights> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Vallavan.Graph.Server.RawInitialInsights, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RawInsightsBinder(FSharpAsync<Vallavan.Graph.Server.RawInitialInsights> computation, FSharpFunc<Vallavan.Graph.Server.RawInitialInsights, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights> ctxt)
        {
            // Bind waits for deserialization to finish; malformed JSON fails here, and assembly
            // never runs.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Vallavan.Graph.ContextFreeImmediateInsights, Vallavan.Graph.Server.RawInitialInsights>(ctxt, this.computation, this.binder);
        }
    }
}
