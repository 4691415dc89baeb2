/*
 * Links the POST to the conversion of its response. It runs the async that yields the response
 * message, then passes the message to PostResponseStreamMapper. HttpPostStream builds it and wraps
 * it with MakeAsync.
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
    internal sealed class PostResponseBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::System.Net.Http.HttpResponseMessage> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<global::System.IO.Stream>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PostResponseBinder(FSharpAsync<global::System.Net.Http.HttpResponseMessage> computation, FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<global::System.IO.Stream>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::System.IO.Stream> ctxt)
        {
            // Bind waits for the response message before mapping it; a failed send skips the
            // mapper.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::System.IO.Stream, global::System.Net.Http.HttpResponseMessage>(ctxt, this.computation, this.binder);
        }
    }
}
