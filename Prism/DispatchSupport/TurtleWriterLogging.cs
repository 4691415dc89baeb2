/*
 * Logs at Debug level the writer chain of a newly created writer held in a ref cell, tagged with
 * the TurtleWriterPoolPolicy name.
 */
using System;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Graph;

namespace DispatchSupport;

internal static class TurtleWriterLogging
{
    [Serializable]
    internal sealed class LogPoolCreation : FSharpFunc<ILogger, Unit>
    {
        public FSharpRef<ICodeGraphWriter> result;

        internal LogPoolCreation(FSharpRef<ICodeGraphWriter> result)
        {
            this.result = result;
        }

        /// <summary>
        /// The IsEnabled check stops DescribeWriterChain from running when Debug is off.
        /// result.Value is read when logging runs, not when the closure is built. Returns null,
        /// which is F#'s unit.
        /// </summary>
        public override Unit Invoke(ILogger logger)
        {
            if (logger.IsEnabled(LogEventLevel.Debug))
            {
                logger.Debug(
                    "{policy} create: {writerTypeNameStack}",
                    "TurtleWriterPoolPolicy",
                    ICodeGraphWriterStackExtensions.DescribeWriterChain(result.Value));
                return null;
            }
            return null;
        }
    }
}
