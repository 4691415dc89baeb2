/*
 * Constructors for the closures that carry a GraphHttpClient request. Each stores the client and,
 * where its request needs them, the request URI and the HTTP content to send.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.License;

namespace DispatchSupport;

// The constructors of the GET/POST closures that lost theirs: each takes its fields in the order its caller passes them.
internal static partial class AsyncClosures
{
    internal sealed partial class HttpGetAsyncBody
    {
        /// <summary>
        /// The GET body and HttpGetStream below capture the same client-and-URI pair.
        /// </summary>
        internal HttpGetAsyncBody(global::Vallavan.Graph.Server.GraphHttpClient @this, global::System.Uri requestUri)
        {
            this.@this = @this;
            this.requestUri = requestUri;
        }
    }

    internal sealed partial class HttpPostAsyncBody
    {
        /// <summary>
        /// content is stored by reference, not copied, so the closure holds the very HttpContent
        /// object the caller passed.
        /// </summary>
        internal HttpPostAsyncBody(global::Vallavan.Graph.Server.GraphHttpClient @this, global::System.Uri requestUri, global::System.Net.Http.HttpContent content)
        {
            this.@this = @this;
            this.requestUri = requestUri;
            this.content = content;
        }
    }

    internal sealed partial class ResponseStreamMapper
    {
        /// <summary>
        /// Response mappers keep only the client and no request data; PostResponseStreamMapper
        /// below does the same.
        /// </summary>
        internal ResponseStreamMapper(global::Vallavan.Graph.Server.GraphHttpClient @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class HttpGetStream
    {
        /// <summary>
        /// Same two fields as HttpGetAsyncBody.
        /// </summary>
        internal HttpGetStream(global::Vallavan.Graph.Server.GraphHttpClient @this, global::System.Uri requestUri)
        {
            this.@this = @this;
            this.requestUri = requestUri;
        }
    }

    internal sealed partial class PostResponseStreamMapper
    {
        internal PostResponseStreamMapper(global::Vallavan.Graph.Server.GraphHttpClient @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class HttpPostStream
    {
        /// <summary>
        /// Like HttpPostAsyncBody, holds the client, the URI and the same content instance the
        /// caller passed.
        /// </summary>
        internal HttpPostStream(global::Vallavan.Graph.Server.GraphHttpClient @this, global::System.Uri requestUri, global::System.Net.Http.HttpContent content)
        {
            this.@this = @this;
            this.requestUri = requestUri;
            this.content = content;
        }
    }
}
