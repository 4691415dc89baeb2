/*
 * Returns the stored, delayed InsightsTracerSetup async and ignores its unit argument, so
 * InsightsExecutionBinder can run it after InsightsTracer's tagging step.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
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
    /// Continuation of the unit step in InsightsTracer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsExecutionPassthrough : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights> computation2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsExecutionPassthrough(FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            // Invoke does no work of its own; it only returns the stored async.
            return this.computation2;
        }
    }
}
