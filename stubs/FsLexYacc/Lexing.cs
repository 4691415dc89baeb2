// Stands in for the FsLexYacc runtime's FSharp.Text.Lexing (not served here), written from its callers:
// the parser's reduction files import the namespace, and the parse state hands out its positions.
namespace FSharp.Text.Lexing;

// A place in the source text: line (1-based), column (1-based) and absolute character offset.
public readonly struct Position
{
    public int Line { get; }
    public int Column { get; }
    public int AbsoluteOffset { get; }
    public Position(int line, int column, int absoluteOffset) { Line = line; Column = column; AbsoluteOffset = absoluteOffset; }
}
