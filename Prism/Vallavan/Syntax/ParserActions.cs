using System;
using System.Collections.Immutable;
using FSharp.Text.Parsing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.ALParser.Common;

namespace Vallavan.Syntax;

// The parser's error function (parse_error_rich): raises the syntax error at the context's first symbol.
internal static class ParseErrorHandler<tok, a>
{
    /// <summary>
    /// Never returns, because the lambda always throws, so the result type a only fits the parser's
    /// signature. The exception carries a one-element error list.
    /// </summary>
    internal static readonly FSharpFunc<ParseErrorContext<tok>, a> Raise = FuncConvert.FromFunc<ParseErrorContext<tok>, a>(context =>
        throw new AlParseException(FSharpList<IParseError>.Cons(
            new ParseError(ParserHelper.TokenPosition.OfAbsolute(1, "ErrorToken", context.ParseState), context.Message), FSharpList<IParseError>.Empty)));
}

// The halves of reduction actions whose other halves were cut off with their windows of the closure list.
public static partial class Parser
{
    // `if` used as an identifier (its name says the token).
    internal sealed partial class IfKeywordIdentifier
    {
        /// <summary>
        /// Trim('"') strips every leading and trailing double quote, so a quoted spelling yields
        /// the same name as a bare one.
        /// </summary>
        public override object Invoke(IParseState parseState) =>
            new Identifier(((string)parseState.GetInput(1)).Trim('"'), ParserHelper.TokenPosition.Of(1, "T_IF", parseState));
    }

    // Ends Parser.KeywordIdentifierActions.cs with its constructor only; Parser.Fsharp.cs begins with the Invoke-only half `XmlportAsIdentifier3`: `xmlport` as an identifier.
    internal sealed partial class KeywordIdentifierAction
    {
        /// <summary>
        /// Same quote stripping. The position comes from the T_XMLPORT token at symbol 1.
        /// </summary>
        public override object Invoke(IParseState parseState) =>
            new Identifier(((string)parseState.GetInput(1)).Trim('"'), ParserHelper.TokenPosition.Of(1, "T_XMLPORT", parseState));
    }

    // Ends Parser.HeaderReductions.cs with its constructor only; Parser.Reductions.cs begins with the Invoke-only half `TableRelationReduction`:
    // a table relation clause (if-conditions, table.field, where-conditions).
    internal sealed partial class ElseTableRelationReduction
    {
        /// <summary>
        /// Same construction as TableRelationReduction, symbol for symbol.
        /// </summary>
        public override object Invoke(IParseState parseState) =>
            new TableRelation((FSharpList<Condition>)parseState.GetInput(1),
                new QualifiedName(ImmutableArray.CreateRange((FSharpList<Identifier>)parseState.GetInput(2))), (FSharpList<Condition>)parseState.GetInput(3));
    }
}
