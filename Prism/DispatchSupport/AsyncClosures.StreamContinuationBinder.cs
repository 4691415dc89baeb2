/*
 * Sequences the graph-server status check in ResponseStreamGetter ahead of the delayed stream
 * read, so a failed response throws before its stream is requested.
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

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke runs once per start of the async from MakeAsync.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StreamContinuationBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<global::System.IO.Stream>> part2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StreamContinuationBinder(FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1, FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<global::System.IO.Stream>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::System.IO.Stream> ctxt)
        {
            // part2 runs only if the check completes normally; an exception completes ctxt
            // instead.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::System.IO.Stream, global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation1, this.part2);
        }
    }
}
