/*
 * Starts assembling the deserialized insights reply. It runs an empty unit step, then the delayed
 * InitialInsightsSetup, through InsightsEntryBinder. InitialInsightsSetup in turn collects the
 * synopsis, then the propagated entries, and finally freezes the result.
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
    /// Invoked by RawInsightsBinder with the deserialized value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RawInsightsHandler : global::Microsoft.FSharp.Core.FSharpFunc<Vallavan.Graph.Server.RawInitialInsights, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        /// <summary>
        /// Span passed on for the count tags.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RawInsightsHandler(global::System.Diagnostics.Activity span)
        {
            this.span = span;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(Vallavan.Graph.Server.RawInitialInsights rawInsights)
        {
            // A unit step that completes at once and does nothing else.
            FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();

            // Delay defers the tags and collection until the step above has completed.
            FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights> computation3 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>)new InitialInsightsSetup(this.span, rawInsights));
            // Passthrough so the delayed setup can follow the empty step.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> part2 = new InsightsEntryPassthrough(computation3);
            // InsightsEntryBinder runs the empty step, then the setup.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsEntryBinder(computation1, part2));
        }
    }
}
