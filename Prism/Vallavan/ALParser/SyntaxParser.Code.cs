/*
 * Parses AL statements by recursive descent over the lexer's tokens. Statement picks its form from
 * the leading keyword, which is lowercased and recognized only for plain identifiers, and it
 * recurses for nested bodies. Statements reads ';'-separated lists up to a closing keyword, which
 * the caller then consumes. Anything that does not start with a keyword is read as an expression
 * and becomes an assignment, a compound assignment or a call.
 */
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.ALParser;

// Code bodies: statements (expressions are in SyntaxParser.Properties.cs).
internal sealed partial class SyntaxParser
{
    /// <summary>
    /// One shared empty block with no positions stands for every empty statement.
    /// </summary>
    static readonly Statement Empty = Vallavan.Syntax.Statement.NewBlock(FSharpList<Statement>.Empty, ImmutableArray<Position>.Empty);

    // begin statements end [;]: a block with the positions of its begin and end.
    Statement CodeBody()
    {
        var body = Statement();
        AcceptSym(";");
        return body;
    }

    // Statements separated by ';' up to the closing keyword (end, until), which is left for the caller.
    FSharpList<Statement> Statements(params string[] closers)
    {
        var statements = new List<Statement>();
        // Closers match case-insensitively as plain identifiers; stray semicolons are skipped, and
        // reaching End throws an error naming the first closer.
        while (!closers.Any(Cur.Is))
        {
            if (AcceptSym(";")) continue;
            if (Cur.Kind == TokenKind.End) throw Fail($"'{closers[0]}' expected");
            statements.Add(Statement());
            // A separator is needed only between statements, so the last one before the closer may
            // omit it, as in begin a := 1; b := 2 end.
            if (!closers.Any(Cur.Is)) ExpectSym(";");
        }
        return L(statements);
    }

    // One statement; an empty one (before ; end else until) is an empty block.
    Statement Statement()
    {
        var first = Cur;
        ImmutableArray<Position> Here() => Span(first, Prev);
        Statement Body() { Expect("do"); return Statement(); }
        // An empty statement consumes nothing, so forms such as if x then else y, begin end, or an
        // empty case branch parse, and the caller then sees the ;, end, else or until.
        if (Cur.IsSymbol(";") || Cur.Is("end") || Cur.Is("else") || Cur.Is("until")) return Empty;
        switch (Cur.Kind == TokenKind.Identifier ? Cur.Text.ToLowerInvariant() : "")
        {
            case "begin": { Take(); var statements = Statements("end"); Take(); return Vallavan.Syntax.Statement.NewBlock(statements, Here()); }
            case "if":
            {
                Take(); var condition = Expr(); Expect("then");
                var then = Statement();
                // The innermost open if takes the else, because the then-branch's nested if tries
                // Accept first: in if a then if b then x else y, the else belongs to if b.
                var otherwise = Accept("else") ? FSharpOption<Statement>.Some(Statement()) : FSharpOption<Statement>.None;
                return Vallavan.Syntax.Statement.NewIf(condition, then, otherwise, Here());
            }
            case "case":
            {
                Take(); var value = Expr(); Expect("of");
                var branches = new List<CaseBranch>();
                while (!Cur.Is("end") && !Cur.Is("else"))
                {
                    if (AcceptSym(";")) continue;
                    var branchFirst = Cur; var values = Separated(Expr); ExpectSym(":");
                    branches.Add(new CaseBranch(values, Statement(), Span(branchFirst, Prev)));
                    // Branches need ';' between them except before end or else; a branch that is
                    // an if with no ';' after it takes a following else as its own, not as the
                    // case's else.
                    if (!Cur.Is("end") && !Cur.Is("else")) ExpectSym(";");
                }
                var otherwise = FSharpOption<Statement>.None;
                // The case else holds a statement list up to end without needing begin, and it is
                // wrapped in a block that spans from the else.
                if (Cur.Is("else")) { var elseFirst = Take(); var statements = Statements("end"); otherwise = FSharpOption<Statement>.Some(Vallavan.Syntax.Statement.NewBlock(statements, Span(elseFirst, Prev))); }
                Expect("end");
                return Vallavan.Syntax.Statement.NewCase(value, L(branches), otherwise, Here());
            }
            case "while": { Take(); var condition = Expr(); return Vallavan.Syntax.Statement.NewWhile(condition, Body(), Here()); }
            case "repeat": { Take(); var statements = Statements("until"); Take(); return Vallavan.Syntax.Statement.NewRepeat(statements, Expr(), Here()); }
            case "for":
            {
                Take(); var variable = Name(); ExpectSym(":="); var from = Expr();
                bool downTo = Accept("downto");
                if (!downTo) Expect("to");
                var to = Expr();
                return Vallavan.Syntax.Statement.NewFor(variable, from, downTo, to, Body(), Here());
            }
            case "foreach": { Take(); var variable = Name(); Expect("in"); var items = Expr(); return Vallavan.Syntax.Statement.NewForeach(variable, items, Body(), Here()); }
            case "with": { Take(); var record = Expr(); return Vallavan.Syntax.Statement.NewWith(record, Body(), Here()); }
            case "exit":
            {
                Take();
                var value = FSharpOption<Expression>.None;
                // A return value is read only inside parentheses; a bare exit has none.
                if (AcceptSym("(")) { value = FSharpOption<Expression>.Some(Expr()); ExpectSym(")"); }
                return Vallavan.Syntax.Statement.NewExit(value, Here());
            }
        }
        var target = Expr();
        if (AcceptSym(":=")) return Vallavan.Syntax.Statement.NewAssignment(target, Expr(), Here());
        // The compound operators are the lexer's two-character symbols +=, -=, *= and /=.
        var compound = Cur.Kind != TokenKind.Symbol ? null : Cur.Text switch
        {
            "+=" => BinaryOperator.Add, "-=" => BinaryOperator.Subtract, "*=" => BinaryOperator.Multiply, "/=" => BinaryOperator.Divide, _ => null,
        };
        if (compound != null) { Take(); return Vallavan.Syntax.Statement.NewCompoundAssignment(target, compound, Expr(), Here()); }
        // Any other expression becomes a call statement; its shape is not checked here.
        return Vallavan.Syntax.Statement.NewCall(target, Here());
    }
}
