/*
 * Writes values as JSON Lines. Each Write serializes one value onto the stream with the stored
 * options, then appends the stored newline bytes so that records stay on separate lines.
 */
using System.Text.Json.Serialization.Metadata;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

#nullable enable

[Sealed]
public sealed class JsonLineWriter
{
  internal System.IO.Stream stream;
  internal System.ReadOnlyMemory<byte> newLineBytes;
  internal JsonSerializerOptions serializerOptions;

  public void Write<T>(T value)
  {
    System.Text.Json.JsonSerializer.Serialize(stream, value, serializerOptions);
    stream.Write(newLineBytes.Span);
  }
}
