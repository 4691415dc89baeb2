/*
 * Wraps an inner provider for logging. Address, comparison and disposal pass straight through.
 * Logging starts enabled, and whether it may be turned off is fixed at construction.
 */
using System;
using System.Threading.Tasks;
using Serilog;

namespace Vallavan.FileSystem;

public sealed partial class LoggingFileProvider
{
  public LoggingFileProvider(IFileProvider impl, bool canDisableLogging, ILogger logger)
  {
    this.impl = impl;
    this.canDisableLogging = canDisableLogging;
    this.logger = logger;
    isLoggingEnabled = true;
  }

  Uri IFileProvider.Address => impl.Address;

  PathComparison IFileProvider.Comparison => impl.Comparison;

  ValueTask IAsyncDisposable.DisposeAsync() => impl.DisposeAsync();
}
