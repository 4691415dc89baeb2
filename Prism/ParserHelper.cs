using System.Collections.Immutable;
using FSharp.Text.Parsing;
using Vallavan.Syntax;

// Positions for the reduction actions. Each object header sets the compilation unit's offset (its first token);
// TokenPosition.Of gives offsets relative to it, so a member's position does not move when code above the
// object changes; OfAbsolute gives file offsets (the object's first and last token). Stop offsets are exclusive.
public static class ParserHelper
{
    /// <summary>
    /// Key of the compilation unit's offset in the parser's local store; only
    /// SetCompilationUnitOffset writes it.
    /// </summary>
    const string CompilationUnitOffset = "CompilationUnitOffset";

    // The position of one symbol of the rule.
    public static class TokenPosition
    {
        public static Position Of(int index, string tokenName, IParseState parseState)
        {
            // Before any object header has set the offset, it is 0, so offsets are file offsets.
            int offset = parseState.ParserLocalStore.TryGetValue(CompilationUnitOffset, out var o) ? (int)o : 0;
            var (start, stop) = (parseState.InputStartPosition(index), parseState.InputEndPosition(index));
            // Only the offsets are made relative; line and column stay those of the file. For
            // example, an object starting at offset 1200 with a token at 1250–1256 gives (50, 56).
            return new Position(start.AbsoluteOffset - offset, stop.AbsoluteOffset - offset, start.Line, start.Column);
        }

        public static Position OfAbsolute(int index, string tokenName, IParseState parseState)
        {
            var (start, stop) = (parseState.InputStartPosition(index), parseState.InputEndPosition(index));
            return new Position(start.AbsoluteOffset, stop.AbsoluteOffset, start.Line, start.Column);
        }
    }

    // The positions of one symbol of the rule, as the tree's position arrays hold them.
    public static class TokenPositions
    {
        /// <summary>
        /// A one-element array holding the symbol's relative position.
        /// </summary>
        public static ImmutableArray<Position> Of(int index, string tokenName, IParseState parseState) =>
            ImmutableArray.Create(TokenPosition.Of(index, tokenName, parseState));
    }

    // Starts a compilation unit (an object) at the rule's first symbol.
    public static void SetCompilationUnitOffset(IParseState parseState) =>
        parseState.ParserLocalStore[CompilationUnitOffset] = parseState.InputStartPosition(1).AbsoluteOffset;
}
