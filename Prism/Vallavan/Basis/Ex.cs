using System;
using System.Linq;
using System.Reflection;
using Serilog;
using Serilog.Events;

namespace Vallavan.Basis
{
    public static class ExceptionChecks
    {
        /// <summary>
        /// Looked up by reflection on a non-public member, so this is null if the runtime has no
        /// such method.
        /// </summary>
        public static MethodInfo preserveStackTraceMethod { get; } =
            typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Nested aggregates are checked recursively. An AggregateException counts only if every
        /// inner exception is a cancellation, and an empty one counts as well, because All on an
        /// empty set is true.
        /// </summary>
        public static bool isCancel(Exception ex)
        {
            switch (ex)
            {
                case OperationCanceledException _:
                    return true;
                case AggregateException aggregate when aggregate.InnerExceptions.All(isCancel):
                    return true;
                default:
                    return false;
            }
        }

        /// The exception a task or async computation failed with, out of the AggregateExceptions that awaiting wraps it in.
        public static Exception unwrap(Exception ex) => ex is AggregateException { InnerExceptions.Count: 1 } aggregate ? unwrap(aggregate.InnerException) : ex;

        /// <summary>
        /// Same rule as isCancel: an aggregate counts only if all its inner exceptions do, and an
        /// empty one counts.
        /// </summary>
        public static bool isReturn(Exception ex)
        {
            switch (ex)
            {
                case ReturnException _:
                    return true;
                case AggregateException aggregate when aggregate.InnerExceptions.All(isReturn):
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks whether the specified `ex` is a WPF issue with VirtualizingStackPanel.SyncUniformSizeFlags.
        /// </summary>
        public static bool isKnownWpfIssue(Exception ex)
        {
            if (ex is ArgumentException)
            {
                return ex.StackTrace.Contains("VirtualizingStackPanel.SyncUniformSizeFlags");
            }
            return false;
        }

        public static bool isOutOfMemory(Exception ex)
        {
            return ex is OutOfMemoryException;
        }

        public static bool isInsufficientMemory(Exception ex)
        {
            return ex is InsufficientMemoryException;
        }

        /// <summary>
        /// Also true for InsufficientMemoryException, which derives from OutOfMemoryException.
        /// </summary>
        public static bool isMemoryCapacityIssue(Exception ex)
        {
            return ex is OutOfMemoryException;
        }
    }

    public static class IPrismExceptionExtensions
    {
        /// <summary>
        /// Logs the error as the object of the passed logging level to the specified logger.
        /// </summary>
        /// <param name="logger">Logger to write to.</param>
        /// <param name="level">Logging level.</param>
        public static void LogPrismException(this IPrismException @this, ILogger logger, LogEventLevel? level = null)
        {
            // With no level given, the entry is written at Error.
            var logLevel = level ?? LogEventLevel.Error;

            if (@this is Exception ex)
            {
                // The message itself is the template, so braces in it are read as Serilog
                // placeholders.
                logger.Write(logLevel, ex, ex.Message);
            }
            else
            {
                // This branch always logs at Error, whatever level was passed.
                logger.Error("Non-exception object implementing IPrismException interface:\n{object}", @this);
            }
        }
    }
}
