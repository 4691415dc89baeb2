/*
 * Links reading the cancellation token to checking and reading a graph-server response. It runs
 * the token async, then passes the token to ResponseStreamGetter. HttpResponseStreamAsyncBody
 * builds it and wraps it with MakeAsync.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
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
    internal sealed class TokenStreamBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::System.Threading.CancellationToken> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<global::System.IO.Stream>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TokenStreamBinder(FSharpAsync<global::System.Threading.CancellationToken> computation, FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<global::System.IO.Stream>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::System.IO.Stream> ctxt)
        {
            // Bind obtains the token, calls binder and completes ctxt with the resulting stream.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::System.IO.Stream, global::System.Threading.CancellationToken>(ctxt, this.computation, this.binder);
        }
    }
}
