using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
  // Progress of a countable job: items done and, when known, the total (F# struct record).
  [Serializable]
  public readonly struct ProgressIndex : IEquatable<ProgressIndex>, IStructuralEquatable
  {
    internal readonly uint index;
    internal readonly FSharpValueOption<uint> total;
    public ProgressIndex(uint index, FSharpValueOption<uint> total) => (this.index, this.total) = (index, total);
    public static ProgressIndex Zero => new(0u, FSharpValueOption<uint>.ValueNone);
    public uint Index => index;
    public FSharpValueOption<uint> Total => total;
    public uint TotalOrZero => total.IsSome ? total.Item : 0u;
    public ProgressIndex Increment => new(index + 1, total);
    /// The progress of all: the indexes added up, and the totals when every one is known.
    public static ProgressIndex Sum(IEnumerable<ProgressIndex> progresses)
    {
      // uint sums wrap on overflow in unchecked code. Example: 2/5 and 3/4 give 5/9, 2/5 and 3
      // with no total give 5, and no items give 0/0.
      uint index = 0, total = 0;
      var known = true;
      foreach (var p in progresses) { index += p.index; known &= p.total.IsSome; total += p.TotalOrZero; }
      return new(index, known ? FSharpValueOption<uint>.NewValueSome(total) : FSharpValueOption<uint>.ValueNone);
    }
    /// <summary>
    /// Example: 3/10 becomes 10/10, and 3 with no total becomes 3/3.
    /// </summary>
    public ProgressIndex Completed => new(total.IsSome ? total.Item : index, FSharpValueOption<uint>.NewValueSome(total.IsSome ? total.Item : index));
    public bool HasCompleted => total.IsSome && index >= total.Item;
    /// <summary>
    /// Example: 1/3 gives "33%", formatted in the current culture; an unknown or zero total gives
    /// "?%".
    /// </summary>
    public string PercentageString => total.IsSome && total.Item > 0 ? ((double)index / total.Item * 100d).ToString("n0") + "%" : "?%";
    public bool Equals(ProgressIndex obj) => index == obj.index && total.Equals(obj.total);
    public bool Equals(object obj, IEqualityComparer comp) => obj is ProgressIndex p && Equals(p);
    public override bool Equals(object obj) => obj is ProgressIndex p && Equals(p);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    /// <summary>
    /// None hashes like a total of uint.MaxValue; Equals still tells the two apart.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(index, total.IsSome ? total.Item : uint.MaxValue);
    public override string ToString() => total.IsSome ? $"{index}/{total.Item}" : $"{index}";
  }

  // A JSON text that could not be parsed.
  [Serializable]
  public sealed class JsonParseException(string message, Exception inner) : Exception(message, inner);

  // Zip archives inside other files.
  public static class ZipCompression
  {
    /// The stream from the first zip local-file header at or after the start (searched up to searchLimit bytes), or None.
    public static FSharpOption<Stream> tryFindZipSubstream(Stream stream, FSharpOption<long> searchLimit)
    {
      // The stream must support Length and Position; it is searched from its start, whatever its
      // position was.
      var limit = searchLimit is null ? stream.Length : Math.Min(stream.Length, searchLimit.Value);
      stream.Position = 0;
      // The whole search window is held in memory at once.
      var head = new byte[limit];
      var read = stream.ReadAtLeast(head, (int)limit, false);
      // These four bytes are the local-file header signature; the first match wins.
      for (var i = 0; i + 4 <= read; i++)
        if (head[i] == 0x50 && head[i + 1] == 0x4B && head[i + 2] == 0x03 && head[i + 3] == 0x04)
        {
          var zip = new MemoryStream();
          // Everything from the header to the end is copied, which leaves the source at its end;
          // the copy is rewound to position 0.
          stream.Position = i;
          stream.CopyTo(zip);
          zip.Position = 0;
          return FSharpOption<Stream>.Some(zip);
        }
      return null;
    }
  }

  // Reading XML attributes and elements into values, with the name of what is missing in the error.
  public static class XmlHelpers
  {
    // A looked-up value: found, or the name of what was not found (F# Result).
    public readonly struct Lookup<T>(FSharpValueOption<T> value, string name)
    {
      public FSharpValueOption<T> Value => value;
      public string Name => name;
    }

    public static FSharpOption<Guid> tryParseGuid(string s) => Guid.TryParse(s, out var v) ? FSharpOption<Guid>.Some(v) : null;
    /// <summary>
    /// Relative URIs are accepted; null or whitespace gives None.
    /// </summary>
    public static FSharpOption<Uri> tryParseUri(string s) => !string.IsNullOrWhiteSpace(s) && Uri.TryCreate(s, UriKind.RelativeOrAbsolute, out var v) ? FSharpOption<Uri>.Some(v) : null;
    public static FSharpOption<bool> tryParseBool(string s) => bool.TryParse(s, out var v) ? FSharpOption<bool>.Some(v) : null;
    /// <summary>
    /// Parses with the current culture.
    /// </summary>
    public static FSharpOption<int> tryParseInt(string s) => int.TryParse(s, out var v) ? FSharpOption<int>.Some(v) : null;

    /// The attribute's value.
    public static Lookup<string> xattr(XElement element, string name) =>
      new(name is not null && element?.Attribute(name) is { } a ? FSharpValueOption<string>.NewValueSome(a.Value) : FSharpValueOption<string>.ValueNone, name);

    /// The attribute's value, else the child element's text.
    public static Lookup<string> xstr(XElement element, string name) =>
      xattr(element, name) is { Value.IsSome: true } a ? a
      : new(name is not null && element?.Element(element.Name.Namespace + name) is { } e ? FSharpValueOption<string>.NewValueSome(e.Value) : FSharpValueOption<string>.ValueNone, name);

    /// The looked-up text parsed; not found when it does not parse.
    public static Lookup<T> xparse<T>(Lookup<string> lookup, FSharpFunc<string, FSharpOption<T>> parse) =>
      new(lookup.Value.IsSome && parse.Invoke(lookup.Value.Item) is { } v ? FSharpValueOption<T>.NewValueSome(v.Value) : FSharpValueOption<T>.ValueNone, lookup.Name);

    /// The value; throws when it was not found.
    public static T get<T>(Lookup<T> lookup) => lookup.Value.IsSome ? lookup.Value.Item : throw new FormatException($"Missing or invalid XML value '{lookup.Name}'");

    /// <summary>
    /// A value not found becomes None, and the name is dropped.
    /// </summary>
    public static FSharpOption<T> optional<T>(Lookup<T> lookup) => lookup.Value.IsSome ? FSharpOption<T>.Some(lookup.Value.Item) : null;

    /// The first value found of the two.
    public static T either<T>(Lookup<T> first, Lookup<T> second) => first.Value.IsSome ? first.Value.Item : get(second);
  }

  // Spans' tags and exceptions (OpenTelemetryExtensions members the workspace calls).
  public static partial class OpenTelemetryExtensions
  {
    public static void SetTag(Activity span, string name, object value) => span?.SetTag(name, value);
    /// <summary>
    /// Does nothing on a null span; with Activity.SetTag, a null value removes the tag.
    /// </summary>
    public static void SetTagValue<T>(Activity span, string name, T value) => span?.SetTag(name, value);
    public static void recordExceptionEx(Activity span, Exception ex) => RecordException(span, ex);
    public static void RecordSpanException(Activity span, Exception ex) => RecordException(span, ex);
  }
}

namespace Vallavan.Basis.Json
{
  // Reading typed values out of JSON elements (names as the decompiled callers spell them).
  public static class JsonExtensions
  {
    /// <summary>
    /// Accepts only JSON strings; a JSON null or a number gives none.
    /// </summary>
    public static FSharpValueOption<string> tryString(JsonElement e) => e.ValueKind == JsonValueKind.String ? FSharpValueOption<string>.NewValueSome(e.GetString()) : FSharpValueOption<string>.ValueNone;
    /// <summary>
    /// A GUID must be a JSON string in a form that TryGetGuid accepts.
    /// </summary>
    public static FSharpValueOption<Guid> tryGuid(JsonElement e) => e.ValueKind == JsonValueKind.String && e.TryGetGuid(out var v) ? FSharpValueOption<Guid>.NewValueSome(v) : FSharpValueOption<Guid>.ValueNone;
    public static FSharpValueOption<Uri> tryUri(JsonElement e) => tryString(e) is { IsSome: true } s ? PrimitiveTypeParsers.tryNonEmptyUri(s.Item) : FSharpValueOption<Uri>.ValueNone;

    /// The named property's value.
    public static FSharpValueOption<JsonElement> tryProperty(JsonElement e, string name) =>
      e.ValueKind == JsonValueKind.Object && name is not null && e.TryGetProperty(name, out var v) ? FSharpValueOption<JsonElement>.NewValueSome(v) : FSharpValueOption<JsonElement>.ValueNone;
    /// The string value.
    public static FSharpValueOption<string> tryStringValue(JsonElement e) => tryString(e);
    /// The int value.
    public static FSharpValueOption<int> tryInt32(JsonElement e) => e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out var v) ? FSharpValueOption<int>.NewValueSome(v) : FSharpValueOption<int>.ValueNone;
    /// The boolean value.
    public static FSharpValueOption<bool> tryBool(JsonElement e) => e.ValueKind is JsonValueKind.True or JsonValueKind.False ? FSharpValueOption<bool>.NewValueSome(e.GetBoolean()) : FSharpValueOption<bool>.ValueNone;
    /// The Guid value.
    public static FSharpValueOption<Guid> tryGuidValue(JsonElement e) => tryGuid(e);
    /// The array's items mapped.
    public static ImmutableArray<T> mapArray<T>(JsonElement e, FSharpFunc<JsonElement, T> map) => [.. e.EnumerateArray().Select(map.Invoke)];
  }
}

// F# Json.Decode module: opened by AppPropertyValue.cs, none of its members kept.
namespace Vallavan.Basis.Json.Decode { }

namespace Vallavan.Basis
{
  // Collects what is written into one text and logs it at one level when committed or disposed.
  public sealed class LogEventCommitter(Serilog.ILogger logger, Serilog.Events.LogEventLevel level) : ILogCommitter
  {
    readonly System.Text.StringBuilder text = new();
    readonly List<LogInstr> program = [];
    int indent;
    bool committed;
    public bool IsEnabled(Serilog.Events.LogEventLevel e) => logger.IsEnabled(e);
    /// <summary>
    /// Every instruction is recorded in the program, but only Text instructions reach the logged
    /// text.
    /// </summary>
    public void Write(params LogInstr[] args) { foreach (var a in args) { program.Add(a); if (a is LogInstr.Text t) Text(t.Item); } }
    /// <summary>
    /// Indentation, two spaces per level, is added only at the start of a line; e.g. after one
    /// Indent, Text("a") writes "  a".
    /// </summary>
    public void Text(string s) { if (text.Length == 0 || text[^1] == '\n') text.Append(' ', indent * 2); text.Append(s); }
    public void Var(string s, object o) => Text($"{s}={o}");
    public void Eq(string s, object o) { Text($"{s} = {o}"); Newline(); }
    public void Newline() => text.Append('\n');
    public void EnsureNewline() { if (text.Length > 0 && text[^1] != '\n') Newline(); }
    /// <summary>
    /// A pending line is ended first, so the new level applies from the next line.
    /// </summary>
    public void Indent() { EnsureNewline(); indent++; }
    /// <summary>
    /// The level never goes below zero.
    /// </summary>
    public void Unindent() { EnsureNewline(); indent = Math.Max(0, indent - 1); }
    public void Noindent() => indent = 0;
    public void Space() => text.Append(' ');
    public void Tab() => text.Append('\t');
    /// <summary>
    /// Returns a copy, so callers cannot change the recorded program.
    /// </summary>
    public LogInstr[] Program => [.. program];
    /// <summary>
    /// Only the first call logs, so a Dispose after WriteToLog adds nothing.
    /// </summary>
    public void WriteToLog() { if (!committed) logger.Write(level, "{text}", text.ToString()); committed = true; }
    public void Dispose() => WriteToLog();
  }

  // A trace span named with the thing it is about.
  public static class ATraceExtensions
  {
    /// <summary>
    /// A null span sets nothing; a null subject gives a null tag value.
    /// </summary>
    public static Activity Info(this ATrace trace, string name, object subject) { var span = trace.Info(name); span?.SetTag("subject", subject?.ToString()); return span; }
  }
}
