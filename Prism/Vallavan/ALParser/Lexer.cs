/*
 * Turns AL source text into a token list in one pass, run from the constructor, while tracking
 * preprocessor state: a stack of #if branches decides whether each line is lexed or skipped, and
 * #define and #undef can change the symbol set partway through the text. Errors are collected
 * rather than thrown, so lexing always reaches the end. The fields line, lineStart and codeDepth
 * are shared by every scanning method, and any step that crosses a newline must advance line and
 * lineStart, or later columns drift.
 */
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Vallavan.ALParser.Common;
using Vallavan.Syntax;

namespace Vallavan.ALParser;

// The kinds of AL tokens; keywords are identifiers, told apart by the parser (case-insensitively).
internal enum TokenKind { Identifier, QuotedIdentifier, String, Integer, Decimal, Date, Time, DateTime, Symbol, End }

// A token: its kind, text (strings and quoted identifiers unquoted), absolute start and stop (exclusive) offsets, line and column (1-based).
internal readonly record struct Token(TokenKind Kind, string Text, int Start, int Stop, int Line, int Column)
{
    public bool Is(string keyword) => Kind == TokenKind.Identifier && string.Equals(Text, keyword, StringComparison.OrdinalIgnoreCase);
    public bool IsSymbol(string symbol) => Kind == TokenKind.Symbol && Text == symbol;
    public bool IsName => Kind is TokenKind.Identifier or TokenKind.QuotedIdentifier;
}

// Splits AL source into tokens under the preprocessor: #if/#elif/#else/#endif against the symbols (with #define/#undef),
// #region/#endregion/#pragma lines kept as compiler directives. Inside code (begin … end) { } is a comment.
internal sealed class Lexer
{
    static readonly string[] TwoCharSymbols = { ":=", "::", "..", "<>", "<=", ">=", "+=", "-=", "*=", "/=" };
    static readonly Regex DirectiveLine = new(@"^#\s*(\w+)\s*(.*?)\s*$");
    static readonly Regex ConditionToken = new(@"[A-Za-z_]\w*|&&|\|\||!|\(|\)|\S");

    readonly string text;
    readonly HashSet<string> symbols;
    /// <summary>
    /// One entry per open #if: Outer is whether the enclosing region is active, Taken is whether
    /// some branch of this #if has already been chosen, and Active is whether the current branch is
    /// lexed.
    /// </summary>
    readonly Stack<(bool Outer, bool Taken, bool Active)> conditions = new();
    /// <summary>
    /// codeDepth counts open begin/case nesting; above zero, a brace starts a comment instead of
    /// being a symbol.
    /// </summary>
    int pos, line = 1, lineStart, codeDepth;
    public readonly List<Token> Tokens = new();
    public readonly List<CompilerDirective> Directives = new();
    public readonly List<IParseError> Errors = new();

    public Lexer(string text, FSharpSet<PreprocessorSymbol> symbols)
    {
        this.text = text;
        // Copied into a mutable set so that #define and #undef change only this lexer's view;
        // names match case-sensitively.
        this.symbols = new HashSet<string>(symbols.Select(s => s.Item), StringComparer.Ordinal);
        Run();
    }

    bool Active => conditions.Count == 0 || conditions.Peek().Active;
    char At(int p) => p < text.Length ? text[p] : '\0';
    void Error(int start, string message) => Errors.Add(new ParseError(new Vallavan.Syntax.Position(start, start + 1, line, start - lineStart + 1), message));

    void Run()
    {
        while (pos < text.Length)
        {
            char c = text[pos];
            if (c == '\n') { pos++; line++; lineStart = pos; }
            else if (char.IsWhiteSpace(c)) pos++;
            else if (c == '#' && text.AsSpan(lineStart, pos - lineStart).IsWhiteSpace()) Directive();
            else if (!Active) SkipToLineEnd();
            else if (c == '/' && At(pos + 1) == '/') SkipToLineEnd();
            else if (c == '/' && At(pos + 1) == '*') Comment(pos + 2, "*/");
            else if (c == '{' && codeDepth > 0) Comment(pos + 1, "}");
            else Next(c);
        }
        if (conditions.Count > 0) Error(pos, "#if without #endif");
        // The End token is appended even after errors, so the parser always has a final token to
        // stop on.
        Tokens.Add(new Token(TokenKind.End, "", pos, pos, line, pos - lineStart + 1));
    }

    void SkipToLineEnd() { while (pos < text.Length && text[pos] != '\n') pos++; }

    void Comment(int from, string close)
    {
        int start = pos, end = text.IndexOf(close, from, StringComparison.Ordinal);
        // With no closer, the comment runs to the end of the text: end is chosen so that pos lands
        // exactly on text.Length.
        if (end < 0) { Error(start, "unterminated comment"); end = text.Length - close.Length; }
        // The main loop never sees the newlines inside the comment, so they are counted here.
        for (int p = pos; p < end; p++) if (text[p] == '\n') { line++; lineStart = p + 1; }
        pos = end + close.Length;
    }

    void Add(TokenKind kind, string value, int start) => Tokens.Add(new Token(kind, value, start, pos, line, start - lineStart + 1));

    void Next(char c)
    {
        int start = pos;
        if (char.IsLetter(c) || c == '_')
        {
            while (char.IsLetterOrDigit(At(pos)) || At(pos) == '_') pos++;
            string word = text[start..pos];
            // case also closes with end, so it is counted like begin; otherwise its end would
            // close the enclosing begin early. For example, begin case x of 1: ; end; end goes 1,
            // 2, 1, 0. Outside code, case is not counted and end never drops below zero.
            if (word.Equals("begin", StringComparison.OrdinalIgnoreCase) || (codeDepth > 0 && word.Equals("case", StringComparison.OrdinalIgnoreCase))) codeDepth++;
            else if (codeDepth > 0 && word.Equals("end", StringComparison.OrdinalIgnoreCase)) codeDepth--;
            Add(TokenKind.Identifier, word, start);
        }
        else if (char.IsDigit(c)) Number(start);
        else if (c == '\'' || c == '"') Quoted(c, start);
        else
        {
            string two = pos + 1 < text.Length ? text.Substring(pos, 2) : "";
            pos += TwoCharSymbols.Contains(two) ? 2 : 1;
            Add(TokenKind.Symbol, text[start..pos], start);
        }
    }

    // Integers, decimals, and dates (20240131D), times (120000T) and datetimes (0DT).
    void Number(int start)
    {
        while (char.IsDigit(At(pos))) pos++;
        var kind = TokenKind.Integer;
        if (At(pos) == '.' && char.IsDigit(At(pos + 1))) { kind = TokenKind.Decimal; pos++; while (char.IsDigit(At(pos))) pos++; }
        string value = text[start..pos];
        // A suffix is left out of the token text but kept in its span, so 20240131D gives a Date
        // with text 20240131. DT is tested first, so 0DT is a DateTime, while 1Dx stays an Integer
        // followed by Dx. A decimal needs a digit after the dot, so 1..5 stays 1, .., 5.
        char s1 = char.ToUpperInvariant(At(pos)), s2 = char.ToUpperInvariant(At(pos + 1));
        if (s1 == 'D' && s2 == 'T' && !char.IsLetterOrDigit(At(pos + 2))) { kind = TokenKind.DateTime; pos += 2; }
        else if ((s1 == 'D' || s1 == 'T') && !char.IsLetterOrDigit(At(pos + 1))) { kind = s1 == 'D' ? TokenKind.Date : TokenKind.Time; pos++; }
        Add(kind, value, start);
    }

    // 'strings' with '' for a quote, and "quoted identifiers"; neither spans lines.
    void Quoted(char quote, int start)
    {
        var sb = new System.Text.StringBuilder();
        pos++;
        while (true)
        {
            char c = At(pos);
            // An unterminated literal is reported but still yields a token with the text read so
            // far; the newline is left for the main loop to count.
            if (c == '\0' || c == '\n') { Error(start, quote == '\'' ? "unterminated string" : "unterminated quoted identifier"); break; }
            pos++;
            if (c != quote) sb.Append(c);
            else if (quote == '\'' && At(pos) == '\'') { sb.Append('\''); pos++; }
            else break;
        }
        Add(quote == '\'' ? TokenKind.String : TokenKind.QuotedIdentifier, sb.ToString(), start);
    }

    void Directive()
    {
        int start = pos;
        SkipToLineEnd();
        string lineText = text[start..pos].TrimEnd('\r');
        var m = DirectiveLine.Match(lineText);
        string name = m.Success ? m.Groups[1].Value.ToLowerInvariant() : "", argument = m.Success ? m.Groups[2].Value : "";
        switch (name)
        {
            // Active is read before the push, so it records the enclosing state; Evaluate is
            // skipped when that state is inactive, so conditions in skipped regions raise no
            // errors.
            case "if": { bool v = Active && Evaluate(argument, start); conditions.Push((Active, v, v)); break; }
            // This guard comes before the elif, else and endif cases, so an unmatched directive is
            // reported instead of popping an empty stack.
            case "elif" or "else" or "endif" when conditions.Count == 0: Error(start, $"#{name} without #if"); break;
            // For example, #if A, #elif B, #else with A undefined and B defined push
            // (true,false,false), then (true,true,true), then (true,true,false).
            case "elif": { var (outer, taken, _) = conditions.Pop(); bool v = outer && !taken && Evaluate(argument, start); conditions.Push((outer, taken || v, v)); break; }
            case "else": { var (outer, taken, _) = conditions.Pop(); conditions.Push((outer, true, outer && !taken)); break; }
            case "endif": conditions.Pop(); break;
            case "define" when Active: symbols.Add(argument); break;
            case "undef" when Active: symbols.Remove(argument); break;
            case "region" or "endregion" or "pragma" when Active: Directives.Add(CompilerDirective.NewPragma(lineText.Trim())); break;
            case "define" or "undef" or "region" or "endregion" or "pragma": break;
            default: if (Active) Error(start, $"unknown preprocessor directive '{lineText.Trim()}'"); break;
        }
    }

    // A #if condition: symbols with not/!, and/&&, or/|| and parentheses.
    bool Evaluate(string condition, int start)
    {
        var parts = ConditionToken.Matches(condition).Select(m => m.Value).ToList();
        int i = 0;
        string Peek() => i < parts.Count ? parts[i] : "";
        bool Is(params string[] words) => words.Any(w => string.Equals(Peek(), w, StringComparison.OrdinalIgnoreCase));
        // Non-short-circuit | and & are needed because every operand must be parsed to consume its
        // tokens, even once the result is known.
        bool Or() { bool v = And(); while (Is("or", "||")) { i++; v = And() | v; } return v; }
        bool And() { bool v = Unary(); while (Is("and", "&&")) { i++; v = Unary() & v; } return v; }
        bool Unary()
        {
            if (Is("not", "!")) { i++; return !Unary(); }
            if (Is("(")) { i++; bool v = Or(); if (Is(")")) i++; else Error(start, "')' expected in #if condition"); return v; }
            string symbol = Peek(); i++;
            // A non-symbol, or running out of tokens as in an empty condition, is reported and
            // counts as an undefined symbol, that is, false.
            if (!Regex.IsMatch(symbol, @"^[A-Za-z_]\w*$")) Error(start, "symbol expected in #if condition");
            return symbols.Contains(symbol);
        }
        bool result = Or();
        // Leftover tokens, such as the B in "A B", are reported; every error in a condition points
        // at the directive's start.
        if (i < parts.Count) Error(start, "unexpected text in #if condition");
        return result;
    }
}
