/*
 * Sequences the Accept header loop ahead of the delayed RequestSender in QueryRequestBuilder, so
 * the request leaves with every requested format in its headers.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using PredicateWithin_ = System.Func<int, bool>;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke runs once per start of the async from MakeAsync.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RequestSequencer : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Microsoft.FSharp.Core.Unit> computation1;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> part2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RequestSequencer(FSharpAsync<Microsoft.FSharp.Core.Unit> computation1, FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::Vallavan.Graph.SparqlResultsStream> ctxt)
        {
            // Bind finishes the header loop before calling part2, so no send can start with the
            // header list half built.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Vallavan.Graph.SparqlResultsStream, global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation1, this.part2);
        }
    }
}
