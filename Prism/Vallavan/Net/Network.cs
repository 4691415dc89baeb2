/*
 * Checks how far the network reaches by sending every request at once and counting which ones get
 * an answer: all answering is Online, some is Limited, none is Offline.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

namespace Vallavan.Net;

/// A request that tells whether a host answers.
public abstract class InternetRequest
{
  public static InternetRequest NewHttp(HttpMethod method, Uri uri) => new Http(method, uri);

  public static InternetRequest NewPing(Uri uri) => new Ping(uri);



  public sealed class Http(HttpMethod method, Uri uri) : InternetRequest
  {
    public HttpMethod Method { get; } = method;
    public Uri Uri { get; } = uri;
  }

  public sealed class Ping(Uri uri) : InternetRequest
  {
    public Uri Uri { get; } = uri;
  }
}

/// How far the connection reaches: none of the requests answered, some, or all.
public enum ConnectionKind
{
  Offline = 0,
  Limited = 1,
  Online = 2,
}

public static partial class Network
{
  /// <summary>
  /// Wraps the task-based check as an F# async for F# callers.
  /// </summary>
  public static FSharpAsync<ConnectionKind> checkConnectionAsync(FSharpList<InternetRequest> requests) =>
    FSharpAsync.AwaitTask(CheckAsync(requests));

  static async Task<ConnectionKind> CheckAsync(FSharpList<InternetRequest> requests)
  {
    var answers = await Task.WhenAll(requests.Select(AnswersAsync));
    // An empty list counts as Online, since All holds over no answers.
    return answers.All(a => a) ? ConnectionKind.Online : answers.Any(a => a) ? ConnectionKind.Limited : ConnectionKind.Offline;
  }

  static async Task<bool> AnswersAsync(InternetRequest request)
  {
    try
    {
      switch (request)
      {
        case InternetRequest.Http http:
          // Any HTTP response counts as an answer, whatever its status; a request with no response
          // within ten seconds throws and counts as none.
          using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
          using (var response = await client.SendAsync(new HttpRequestMessage(http.Method, http.Uri)))
            return true;
        case InternetRequest.Ping ping:
          using (var pinger = new System.Net.NetworkInformation.Ping())
            return (await pinger.SendPingAsync(ping.Uri.Host, 5000)).Status == IPStatus.Success;
        default:
          return false;
      }
    }
    catch (Exception)
    {
      // Any exception means the host did not answer, so one failing request never fails the whole
      // check.
      return false;
    }
  }
}
