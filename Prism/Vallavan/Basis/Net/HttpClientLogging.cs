/*
 * Wraps an HttpClient's message handler so that each request is logged at a chosen Serilog level
 * with its method, URI, status code and elapsed milliseconds, or with the exception when sending
 * fails. CreateHttpHandler puts the wrapper around the given inner handler, or around a new
 * HttpClientHandler when that is null.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Serilog.Events;

namespace Vallavan.Basis.Net;

/// Logs each request an <see cref="HttpClient"/> sends and the status or error it gets back.
public sealed class HttpClientLogging
{
  internal readonly ILogger logger;
  internal readonly LogEventLevel level;
  internal string descriptor = "HttpClient";

  public HttpClientLogging(ILogger logger, LogEventLevel level) => (this.logger, this.level) = (logger, level);

  /// <summary>
  /// The handler reads this field at each send, so a change also affects handlers created earlier.
  /// </summary>
  public void SetDescriptors(string descriptor) => this.descriptor = descriptor;

  public HttpMessageHandler CreateHttpHandler(HttpMessageHandler inner) =>
    new LoggingHandler(this) { InnerHandler = inner ?? new HttpClientHandler() };

  sealed class LoggingHandler(HttpClientLogging logging) : DelegatingHandler
  {
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      var watch = Stopwatch.StartNew();
      try
      {
        var response = await base.SendAsync(request, cancellationToken);
        logging.logger.Write(logging.level, "{Descriptor:l} {Method} {Uri} -> {Status} in {Elapsed} ms",
          logging.descriptor, request.Method, request.RequestUri, (int)response.StatusCode, watch.ElapsedMilliseconds);
        return response;
      }
      catch (Exception ex)
      {
        logging.logger.Write(logging.level, ex, "{Descriptor:l} {Method} {Uri} failed", logging.descriptor, request.Method, request.RequestUri);
        // Rethrows the same exception after logging, so the caller still sees the failure.
        throw;
      }
    }
  }
}
