using Microsoft.FSharp.Collections;
using Vallavan.Syntax;

namespace Vallavan.ALParser.Common;

// A syntax error of a compilation unit, as the index logs it.
public interface IParseError
{
    int Position();
    string ShortMessage();
    string LongMessage(string heading);
}

// A syntax error at a place (absolute offset, line, column) with its message.
public sealed class ParseError : IParseError
{
    public Vallavan.Syntax.Position Place { get; }
    public string Message { get; }
    public ParseError(Vallavan.Syntax.Position place, string message) { Place = place; Message = message; }
    /// <summary>
    /// The start offset, which AlSourceParser sorts the errors by.
    /// </summary>
    public int Position() => Place.StartIndex;
    public string ShortMessage() => $"line {Place.Line}, column {Place.Column}: {Message}";
    public string LongMessage(string heading) => $"{heading} Syntax error at line {Place.Line}, column {Place.Column} (offset {Place.StartIndex}): {Message}";
    public override string ToString() => ShortMessage();
}

// The syntax errors of a compilation unit.
public sealed class AlParseException : Exception
{
    public FSharpList<IParseError> ParseErrors { get; }
    public AlParseException(FSharpList<IParseError> parseErrors) : base(string.Join("; ", parseErrors.Select(e => e.ShortMessage()))) { ParseErrors = parseErrors; }
}
