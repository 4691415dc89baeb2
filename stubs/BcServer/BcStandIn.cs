// Stand-in for an on-premises Business Central service, which can't be had here. It listens on a
// localhost port that its starter picks and serves the API's companies address of one server instance
// ({instance}/api/microsoft/automation/v2.0/companies) to one user, by HTTP Basic authentication:
// other credentials get 401, other addresses 404.
using System.Net;
using System.Text;
using System.Text.Json;

namespace BcServer;

public sealed class BcStandIn : IDisposable
{
  readonly HttpListener listener = new();
  readonly string companiesPath;
  readonly string authorization;
  readonly (Guid Id, string Name)[] companies;

  public BcStandIn(int port, string instance, string user, string password, params string[] companyNames)
  {
    listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    companiesPath = $"/{instance}/api/microsoft/automation/v2.0/companies";
    authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}"));
    // Company ids change with each start, unlike a real service, where a company keeps its id.
    companies = companyNames.Select(name => (Guid.NewGuid(), name)).ToArray();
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
        await AnswerAsync(context.Request, context.Response);
      }
      finally
      {
        context.Response.Close();
      }
    }
  }

  async Task AnswerAsync(HttpListenerRequest request, HttpListenerResponse response)
  {
    string reply;
    if (request.Url.AbsolutePath.TrimEnd('/') != companiesPath)
    {
      (response.StatusCode, reply) = (404, "not found");
    }
    else if (request.Headers["Authorization"] != authorization)
    {
      response.AddHeader("WWW-Authenticate", "Basic realm=\"BC\"");
      (response.StatusCode, reply) = (401, "unauthorized");
    }
    else
    {
      // $top limits the companies listed, as OData does.
      var top = int.TryParse(request.QueryString["$top"], out var n) ? n : companies.Length;
      var value = companies.Take(top).Select(c => new { id = c.Id, name = c.Name, displayName = c.Name });
      response.ContentType = "application/json";
      reply = JsonSerializer.Serialize(new { value });
    }
    await response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(reply));
  }

  public void Dispose() => listener.Close();
}

public static class Program
{
  /// Serves until stopped: port, server instance, user, password, then the company names.
  public static void Main(string[] args)
  {
    if (args.Length < 4)
    {
      Console.Error.WriteLine("usage: BcServer <port> <instance> <user> <password> [company ...]");
      Environment.Exit(2);
    }
    using var service = new BcStandIn(int.Parse(args[0]), args[1], args[2], args[3], args.Skip(4).DefaultIfEmpty("CRONUS").ToArray());
    service.Start();
    Console.WriteLine($"Business Central stand-in on http://127.0.0.1:{args[0]}/{args[1]}/");
    Thread.Sleep(Timeout.Infinite);
  }
}
