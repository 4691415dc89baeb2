using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
  /// `sb +/ line`: appends a line (the F# operator the graph's printers write with).
  public static class StringBuilderOperators
  {
    public static System.Text.StringBuilder op_PlusDivideEquals(System.Text.StringBuilder sb, string line) => sb.AppendLine(line);
  }

  /// A step of a long operation: what it does, and how far along it is.
  public sealed class ProgressInfo(string title, ProgressIndex progressIndex)
  {
    public string Title => title;
    public ProgressIndex Progress => progressIndex;
    /// <summary>
    /// Example: "Build 3/10", or "Build 3" when the total is unknown.
    /// </summary>
    public override string ToString() => $"{title} {progressIndex.Index}{(progressIndex.Total.IsSome ? "/" + progressIndex.Total.Item : "")}";
  }

  /// Progress that is reported each time its title or index changes.
  public sealed class ObservableProgressInfo
  {
    string title = "";
    ProgressIndex progressIndex = ProgressIndex.Zero;

    public IProgress<ProgressInfo> Progress { get; set; }

    /// Whether the operation is still under way (set while it starts).
    public bool AssertIncomplete { get; set; }

    /// <summary>
    /// Every set reports, even when the value is unchanged; with no Progress set, nothing is
    /// reported.
    /// </summary>
    public string Title { get => title; set { title = value; Report(); } }

    public ProgressIndex ProgressIndex { get => progressIndex; set { progressIndex = value; Report(); } }

    void Report() => Progress?.Report(new ProgressInfo(title, progressIndex));
  }

  /// A TCP port number (F# single-case union `PortNumber of uint`); prints as the bare number.
  public readonly struct PortNumber : IEquatable<PortNumber>
  {
    public readonly uint Item;
    PortNumber(uint item) => Item = item;
    public static PortNumber NewPortNumber(uint item) => new(item);
    public bool Equals(PortNumber other) => other.Item == Item;
    public override bool Equals(object obj) => obj is PortNumber other && Equals(other);
    public override int GetHashCode() => (int)Item;
    public override string ToString() => Item.ToString();
  }

  /// Query parameters appended to a URI: `uri &= (name, value)` and, for each of a list, `uri &&= (name, values)`.
  public static class UrisModule
  {
    public static Uri op_AmpEquals<T>(Uri uri, string name, T value)
    {
      var text = uri.ToString();
      // Any '?' in the URI text counts, so a URI that already has a query gets '&'.
      var separator = text.Contains('?') ? "&" : "?";
      return new Uri(text + separator + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Adds one pair per value under the same name; an empty list leaves the URI as it was.
    /// </summary>
    public static Uri op_AmpAmpEquals<T>(Uri uri, string name, FSharpList<T> values) =>
      values.Aggregate(uri, (u, value) => op_AmpEquals(u, name, value));
  }

  /// Marks a property shown among a component's diagnostics.
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class DiagnosticAttribute : Attribute { }

  // F# modules opened by the graph's HTTP closures; none of their members are kept there.
  public static class IoPath { }

  /// <summary>
  /// MoveToImmutable throws unless Count equals Capacity, hence the check; moving leaves the
  /// builder empty, while copying leaves it as it was.
  /// </summary>
  public static class BlockBuilder
  {
    /// The builder's items as an immutable array: moved when the builder is full, else copied.
    public static ImmutableArray<T> moveOrCopyToImmutable<T>(ImmutableArray<T>.Builder builder) =>
      builder.Count == builder.Capacity ? builder.MoveToImmutable() : builder.ToImmutable();
  }
}

namespace Vallavan.Basis.TreeTrace
{
  /// Collects the steps of walks down trees: each step with the step it came from.
  public sealed class TopologyTreeTracer<TNode, TKey>
  {
    /// <summary>
    /// Steps keep the order they were traced in; a root step has None as its parent.
    /// </summary>
    internal readonly List<(FSharpOption<TNode> Parent, TNode Step)> steps = new();

    public void TraceStep(FSharpOption<TNode> parent, TNode step) => steps.Add((parent, step));
  }
}

namespace Vallavan.Net
{
  public static partial class Network
  {
    static bool isFree(int port)
    {
      try
      {
        // Binds loopback only; disposing stops the listener, so the port is released before the
        // method returns.
        using var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        return true;
      }
      catch (SocketException)
      {
        return false;
      }
    }

    /// The first port of the range that no one listens on.
    public static FSharpOption<int> tryFindFreePortInRange(IEnumerable<int> ports, FSharpOption<int> _attempts)
    {
      // A null range yields None, as does a range with no free port.
      foreach (var port in ports ?? [])
        if (isFree(port)) return FSharpOption<int>.Some(port);
      return null;
    }

    /// A port the system hands out as free.
    public static FSharpOption<int> tryFindRandomFreePort(Random _random)
    {
      try
      {
        // Port 0 lets the system pick an unused port, which is read back from the bound endpoint.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return FSharpOption<int>.Some(((IPEndPoint)listener.LocalEndpoint).Port);
      }
      catch (SocketException)
      {
        return null;
      }
    }
  }
}

namespace Vallavan.Basis
{
  using System.Diagnostics;
  using System.Text.Json;

  // Span tags and events under the names the graph service calls them.
  public static partial class OpenTelemetryExtensions
  {
    /// Sets the tag.
    public static void SetSpanTag<T>(Activity span, string name, T value) => SetTagValue(span, name, value);
    /// <summary>
    /// Every form here does nothing when the span is null.
    /// </summary>
    public static void setTag<T>(Activity span, string name, T value) => SetTagValue(span, name, value);
    public static void SetTagSafe<T>(Activity span, string name, T value) => SetTagValue(span, name, value);
    /// <summary>
    /// AddTag appends another value even when the name already has one; the SetTag forms replace
    /// it.
    /// </summary>
    public static void AddTag<T>(Activity span, string name, T value) => span?.AddTag(name, value);
    public static void SetTagSafe<T>(Activity span, string name, FSharpOption<T> value)
    {
      // None sets no tag and leaves any earlier value in place.
      if (value is not null) SetTagValue(span, name, value.Value);
    }

    /// Sets the tag when the value is there.
    public static void SetSpanTagIfSome<T>(Activity span, string name, FSharpOption<T> value) => SetTagSafe<T>(span, name, value);

    /// Adds the event.
    public static void AddSpanEvent(Activity span, string name) => span?.AddEvent(new ActivityEvent(name));

    public static void Tag<T>(this Activity span, string name, T value) => SetTagValue(span, name, value);
    public static void addTag<T>(this Activity span, string name, T value) => AddTag(span, name, value);
    public static void Event(this Activity span, string name) => AddSpanEvent(span, name);
    public static void Event<T>(this Activity span, string name, IEnumerable<Tuple<string, T>> tags) => span?.AddEventWithTags(name, tags);
    public static void TagException(this Activity span, Exception ex) => RecordException(span, ex);
  }

  public static partial class JsonActivePatterns
  {
    /// The named property of an object.
    public static FSharpValueOption<JsonElement> TryProperty(string name, JsonElement element) =>
      Vallavan.Basis.Json.JsonExtensions.tryProperty(element, name);

    /// The int value of a number.
    public static FSharpValueOption<int> TryNumberAsInt32(JsonElement element) => Vallavan.Basis.Json.JsonExtensions.tryInt32(element);
  }

  public abstract partial class ProcessDataLine
  {
    /// Shows what the process writes as the progress title.
    public static void writeProcessDataToIProgress_Programming(ObservableProgressInfo progress, ProcessDataLine line)
    {
      switch (line)
      {
        // Both streams become the title, and each assignment reports progress; other line kinds
        // are ignored.
        case StandardOutput output: progress.Title = output.Item; break;
        case StandardError error: progress.Title = error.Item; break;
      }
    }
  }
}
