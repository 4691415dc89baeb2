/*
 * Links reading the cancellation token to sending the insights request. It runs the token async
 * and passes the token to InsightsRequest. InsightsTracerSetup builds it and wraps it with
 * MakeAsync.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading;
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
    internal sealed class InsightsTokenBinder : global::Microsoft.FSharp.Core.FSharpFunc<AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::System.Threading.CancellationToken> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsTokenBinder(FSharpAsync<global::System.Threading.CancellationToken> computation, FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights> ctxt)
        {
            // Bind obtains the token, calls binder and completes ctxt with the resulting insights.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Vallavan.Graph.ContextFreeImmediateInsights, global::System.Threading.CancellationToken>(ctxt, this.computation, this.binder);
        }
    }
}
