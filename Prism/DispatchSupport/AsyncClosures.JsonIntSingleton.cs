/*
 * Turns one JSON element into a one-item sequence holding its Int32 value; ShortestPathIntStream
 * applies it to each element of the path array.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Stateless, so the single instance below is shared.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonIntSingleton : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonElement, global::FSharp.Control.IAsyncEnumerable<int>>
    {
        /// <summary>
        /// Used through AsyncSeq.collect, once per streamed element.
        /// </summary>
        internal static readonly JsonIntSingleton JsonIntSingletonInstance = new JsonIntSingleton();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal JsonIntSingleton()
        {
        }

        public override global::FSharp.Control.IAsyncEnumerable<int>
        Invoke(global::System.Text.Json.JsonElement elem)
        {
            // GetInt32 throws when the element is not a number or the number does not fit an
            // Int32. Such an element ends the whole sequence with that exception.
            return global::FSharp.Control.AsyncSeq.singleton<int>(elem.GetInt32());
        }
    }
}
