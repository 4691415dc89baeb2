using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.ALParser.Common;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.ALParser;

// What parsing one AL source text gives: its namespace (global when none) and usings, the objects that parsed, the compiler
// directives (those given, then those met), and the syntax errors, as one AlParseException, if there were any.
public sealed class AlParseResult
{
    public NamespaceName Namespace { get; }
    public FSharpList<NamespaceName> Usings { get; }
    public FSharpList<AlObject> Objects { get; }
    public FSharpList<CompilerDirective> Directives { get; }
    public FSharpOption<AlParseException> Error { get; }

    public AlParseResult(NamespaceName @namespace, FSharpList<NamespaceName> usings, FSharpList<AlObject> objects, FSharpList<CompilerDirective> directives, FSharpOption<AlParseException> error)
    {
        Namespace = @namespace; Usings = usings; Objects = objects; Directives = directives; Error = error;
    }
}

// The AL parse entry that the workspace's parser function wraps.
public static class AlSourceParser
{
    // Lexes (under the preprocessor symbols) and parses one AL source text; a syntax error does not stop the file's other objects.
    public static AlParseResult parseText(string text, FSharpSet<PreprocessorSymbol> symbols, FSharpList<CompilerDirective> directives)
    {
        // The activity is disposed when the method returns, so the trace span covers lexing,
        // parsing and building the result.
        using var activity = AlParser.trace.Info("parseText");
        var stopwatch = Stopwatch.StartNew();
        var lexer = new Lexer(text, symbols);
        var parser = new SyntaxParser(lexer.Tokens);
        parser.ParseFile();
        // Lexer and parser errors are merged and sorted by start offset, so the combined message
        // lists them in source order. The sort is stable, so at equal offsets lexer errors come
        // first.
        var errors = lexer.Errors.Concat(parser.Errors).OrderBy(e => e.Position()).ToList();
        AlParserMetrics.AddAlParseDuration(stopwatch.Elapsed);
        // The directives passed in come before those the lexer met, in that order.
        return new AlParseResult(parser.Namespace, ListModule.OfSeq(parser.Usings), ListModule.OfSeq(parser.Objects),
            ListModule.OfSeq(directives.Concat(lexer.Directives)),
            errors.Count == 0 ? FSharpOption<AlParseException>.None : FSharpOption<AlParseException>.Some(new AlParseException(ListModule.OfSeq(errors))));
    }

    // The parser function of the workspace: one .al source file into its compilation unit file. Syntax errors stand beside the
    // objects that parsed; a failure to read or parse the file at all is the file's error result.
    public static CompilationUnitFile parse(SourceFileInfo source, FSharpSet<PreprocessorSymbol> symbols, FSharpList<CompilerDirective> directives)
    {
        FSharpResult<CompilationUnitInfo, Exception> result;
        try
        {
            var parsed = parseText(source.Content.ReadText(), symbols, directives);
            // An object's range runs from the first to the last position GetPositions gives. The
            // Select is lazy and ListModule.OfSeq runs it, still inside the try, so a throw there
            // becomes the file's error result.
            var objects = parsed.Objects.Select(o => Extensions.GetPositions(o) is var at
                ? new AlObjectInfo(o.IdReference, o.NameReference, source.Id, at[0], at[^1], FSharpOption<AlObject>.Some(o)) : null);
            // A file in the global namespace lists no namespace at all.
            var namespaces = parsed.Namespace.IsGlobal ? FSharpList<NamespaceName>.Empty : ListModule.Singleton(parsed.Namespace);
            // All syntax errors of the file travel together as the single AlParseException.
            var errors = parsed.Error is { } error ? ListModule.Singleton<Exception>(error.Value) : FSharpList<Exception>.Empty;
            result = FSharpResult<CompilationUnitInfo, Exception>.NewOk(new CompilationUnitInfo(source, ListModule.OfSeq(objects),
                parsed.Usings, namespaces, parsed.Directives, errors, FSharpList<Exception>.Empty));
        }
        catch (Exception ex)
        {
            // Any exception here, including one from reading the content, replaces the whole unit:
            // no objects are kept for the file.
            result = FSharpResult<CompilationUnitInfo, Exception>.NewError(ex);
        }
        return new CompilationUnitFile(source.Id, source.ModuleId, CompilationUnitType.Al, result);
    }
}
