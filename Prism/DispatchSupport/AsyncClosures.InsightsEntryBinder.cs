/*
 * Sequences a no-op unit step ahead of InitialInsightsSetup. RawInsightsHandler builds it so the
 * assembly of a deserialized reply runs as the continuation of that step.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke runs once per start of the async from MakeAsync.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsEntryBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> part2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsEntryBinder(FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1, FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights> ctxt)
        {
            // Bind runs the no-op first and then the setup, whose result completes ctxt.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Vallavan.Graph.ContextFreeImmediateInsights, global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation1, this.part2);
        }
    }
}
