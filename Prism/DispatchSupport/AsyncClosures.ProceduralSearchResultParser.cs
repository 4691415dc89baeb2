/*
 * Classifies one streamed JSON element of an explore reply as an explored edge, an unexplored
 * object, or an unknown shape. An element with integer Source, Target and Depth becomes Explored.
 * Otherwise an element with integer Object and Count becomes Unexplored. Anything else is recorded
 * on the span as UnknownJsonShape and yields nothing.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Graph;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Applied by AsyncSeq.collect to each array element in ProceduralSearchStreamParser.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProceduralSearchResultParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonElement, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>>
    {
        /// <summary>
        /// Span that receives an UnknownJsonShape event for each element that matches neither
        /// shape.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ProceduralSearchResultParser(global::System.Diagnostics.Activity span)
        {
            this.span = span;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>
        Invoke(global::System.Text.Json.JsonElement elem)
        {
            // Tag 1 is the ValueSome case of FSharpValueOption; each nested check requires the
            // property to exist and hold a number that fits an Int32.
            global::Microsoft.FSharp.Core.FSharpValueOption<JsonElement> sourceElement = JsonActivePatterns.TryProperty("Source", elem);
            if (sourceElement.Tag == 1)
            {
                global::Microsoft.FSharp.Core.FSharpValueOption<int> sourceId = JsonActivePatterns.TryNumberAsInt32(sourceElement.Item);
                if (sourceId.Tag == 1)
                {
                    global::Microsoft.FSharp.Core.FSharpValueOption<JsonElement> targetElement = JsonActivePatterns.TryProperty("Target", elem);
                    if (targetElement.Tag == 1)
                    {
                        global::Microsoft.FSharp.Core.FSharpValueOption<int> targetId = JsonActivePatterns.TryNumberAsInt32(targetElement.Item);
                        if (targetId.Tag == 1)
                        {
                            global::Microsoft.FSharp.Core.FSharpValueOption<JsonElement> depthElement = JsonActivePatterns.TryProperty("Depth", elem);
                            if (depthElement.Tag == 1)
                            {
                                global::Microsoft.FSharp.Core.FSharpValueOption<int> depth = JsonActivePatterns.TryNumberAsInt32(depthElement.Item);
                                if (depth.Tag == 1)
                                {
                                    // Example: {"Source":1,"Target":2,"Depth":3} yields
                                    // Explored(1, 2, 3).
                                    return global::FSharp.Control.AsyncSeq.singleton<ProceduralGraphSearchResult>(ProceduralGraphSearchResult.NewExplored(sourceId.Item, targetId.Item, depth.Item));
                                }
                            }
                        }
                    }
                }
            }

            // Reached whenever any part of the first shape is missing or not an Int32. Example:
            // {"Source":1,"Object":5,"Count":2} lacks Target and falls through to this shape.
            global::Microsoft.FSharp.Core.FSharpValueOption<JsonElement> objectElement = JsonActivePatterns.TryProperty("Object", elem);
            if (objectElement.Tag == 1)
            {
                global::Microsoft.FSharp.Core.FSharpValueOption<int> objectNodeId = JsonActivePatterns.TryNumberAsInt32(objectElement.Item);
                if (objectNodeId.Tag == 1)
                {
                    global::Microsoft.FSharp.Core.FSharpValueOption<JsonElement> countElement = JsonActivePatterns.TryProperty("Count", elem);
                    if (countElement.Tag == 1)
                    {
                        global::Microsoft.FSharp.Core.FSharpValueOption<int> count = JsonActivePatterns.TryNumberAsInt32(countElement.Item);
                        if (count.Tag == 1)
                        {
                            // That example yields Unexplored(5, 2).
                            return global::FSharp.Control.AsyncSeq.singleton<ProceduralGraphSearchResult>(ProceduralGraphSearchResult.NewUnexplored(objectNodeId.Item, count.Item));
                        }
                    }
                }
            }

            // Elements matching neither shape, such as {"Depth":"x"}, add a span event and yield
            // nothing, so the sequence goes on with the next element instead of failing.
            OpenTelemetryExtensions.AddSpanEvent(this.span, "UnknownJsonShape");
            return global::FSharp.Control.AsyncSeq.empty<ProceduralGraphSearchResult>();
        }
    }
}
