// Stands in for the FsLexYacc runtime's FSharp.Text.Parsing (not served here), written from its callers:
// the parser's reduction actions read their rule's values through IParseState.GetInput, and
// Parser.parse_error_rich names ParseErrorContext<tok>.
using FSharp.Text.Lexing;

namespace FSharp.Text.Parsing;

// What a reduction action sees of its rule: each symbol's value and place (1-based), and the parser's local store.
public interface IParseState
{
    object GetInput(int index);
    Position InputStartPosition(int index);
    Position InputEndPosition(int index);
    IDictionary<string, object> ParserLocalStore { get; }
}

// A syntax error as the parser reports it to its error function: the state at the error and the message.
public class ParseErrorContext<tok>
{
    /// <summary>
    /// The library's also has tokens and states; this doesn't.
    /// </summary>
    public IParseState ParseState { get; }
    public string Message { get; }
    public ParseErrorContext(IParseState parseState, string message) { ParseState = parseState; Message = message; }
}
