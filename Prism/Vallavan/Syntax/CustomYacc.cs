/*
 * Supplies the parser's rich error hook as an F# option holding ParseErrorHandler's Raise.
 */
namespace Vallavan.Syntax;

using Microsoft.FSharp.Core;
using FSharp.Text.Parsing;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Parser
{
    /// <summary>
    /// Always returns Some, so a rich error handler is present for every tok and a.
    /// </summary>
    public static FSharpOption<FSharpFunc<ParseErrorContext<tok>, a>> parse_error_rich<tok, a>() => FSharpOption<FSharpFunc<ParseErrorContext<tok>, a>>.Some(ParseErrorHandler<tok, a>.Raise);
}
