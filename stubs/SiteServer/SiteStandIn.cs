// Stand-in for the product's web site, which can't be had here. It answers on the localhost
// addresses of the site's Development environment: the licence check always refuses (Blacklisted),
// the trial request always refuses, feedback and telemetry posts are accepted and kept (in memory,
// and as files when a folder is given); the telemetry check answers whether telemetry is taken, and
// the collection interval, as set.
using System.Collections.Concurrent;
using System.Net;
using System.Text;

namespace SiteServer;

public sealed class SiteStandIn : IDisposable
{
  /// The Development roots: the site, its integration services, and the licence service.
  public static readonly string[] Prefixes = { "http://localhost:8000/", "http://localhost:6001/", "http://localhost:22988/" };

  readonly HttpListener listener = new();
  readonly string storeFolder;
  int received;

  /// Whether the telemetry check answers that telemetry is taken, and the collection interval it asks for.
  public bool TelemetryEnabled { get; set; } = true;
  public TimeSpan TelemetryInterval { get; set; } = TimeSpan.FromMinutes(10);

  /// What was posted to the feedback and telemetry addresses, by path.
  public ConcurrentQueue<(string Path, string Body)> Kept { get; } = new();

  public SiteStandIn(string storeFolder = null)
  {
    this.storeFolder = storeFolder;
    foreach (var prefix in Prefixes)
      listener.Prefixes.Add(prefix);
  }

  public void Start()
  {
    listener.Start();
    _ = Task.Run(ServeAsync);
  }

  async Task ServeAsync()
  {
    while (listener.IsListening)
    {
      HttpListenerContext context;
      try
      {
        context = await listener.GetContextAsync();
      }
      catch (Exception) when (!listener.IsListening)
      {
        return;
      }
      try
      {
        await AnswerAsync(context);
      }
      finally
      {
        context.Response.Close();
      }
    }
  }

  async Task AnswerAsync(HttpListenerContext context)
  {
    var path = context.Request.Url.AbsolutePath.TrimStart('/');
    string body;
    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
      body = await reader.ReadToEndAsync();

    var (status, type, reply) = path switch
    {
      "api/license/check" =>
        (200, "application/json", "{\"success\":true,\"body\":{\"status\":2,\"message\":\"refused by the site stand-in\"}}"),
      "api/license/trial-request/create" or "api/integration/license/trial-request/create" =>
        (200, "application/json", "{\"rejectReason\":1}"),
      "feedback/post.cshtml" =>
        Keep(path, body, "application/xml", "<response><status>ok</status><message>stored</message></response>"),
      "api/telemetry/check" or "api/integration/telemetry/check" =>
        Keep(path, body, "application/json", $"{{\"enabled\":{(TelemetryEnabled ? "true" : "false")},\"interval\":\"{TelemetryInterval:c}\"}}"),
      "api/telemetry/create" or "api/integration/telemetry/create" =>
        Keep(path, body, "application/json", "{}"),
      "" => (200, "text/plain", "Prism site stand-in"),
      _ => (404, "text/plain", "not found"),
    };
    context.Response.StatusCode = status;
    context.Response.ContentType = type;
    var bytes = Encoding.UTF8.GetBytes(reply);
    await context.Response.OutputStream.WriteAsync(bytes);
  }

  (int, string, string) Keep(string path, string body, string type, string reply)
  {
    Kept.Enqueue((path, body));
    if (storeFolder != null)
    {
      Directory.CreateDirectory(storeFolder);
      var name = $"{Interlocked.Increment(ref received):D4}-{path.Replace('/', '_')}.txt";
      File.WriteAllText(Path.Combine(storeFolder, name), body);
    }
    return (200, type, reply);
  }

  public void Dispose() => listener.Close();
}

public static class Program
{
  /// Serves until stopped; the posts it keeps go to the folder given as the first argument.
  public static void Main(string[] args)
  {
    using var site = new SiteStandIn(args.Length > 0 ? args[0] : null);
    site.Start();
    Console.WriteLine($"Prism site stand-in on {string.Join(", ", SiteStandIn.Prefixes)}");
    Thread.Sleep(Timeout.Infinite);
  }
}
