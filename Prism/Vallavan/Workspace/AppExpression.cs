/*
 * Models an expression as a literal string plus an ordered list of segments, where each segment is
 * either literal text or a variable, and renders it to text. AppExpressionSegment is a closed
 * two-case record hierarchy shaped like an F# union. AppExpression compares first by its Literal
 * string and then segment by segment. Rendering walks Segments only: known variables are
 * substituted and unknown ones are written as $(NAME). ToFullyEvaluatedString throws and
 * TryFullyEvaluatedString returns ValueNone when any variable reports IsUnbound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Cysharp.Text;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Workspace;

/// <summary>
/// A segment of an app expression: either literal text or a variable.
/// </summary>
[RequireQualifiedAccess]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "F# sum type cases require proper casing")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract record class AppExpressionSegment : IComparable<AppExpressionSegment>
{
    /// <summary>
    /// The field mapping's first index is the union case number, so Literal is case 0 here and Var
    /// is case 1 on the next line, matching Tag.
    /// </summary>
    public record class Literal([property: CompilationMapping(SourceConstructFlags.Field, 0, 0)] string Item) : AppExpressionSegment;
    public record class Var([property: CompilationMapping(SourceConstructFlags.Field, 1, 0)] AppVariable Item) : AppExpressionSegment;

    /// <summary>
    /// The static factories correspond to F# union case constructors, so F#-style callers can build
    /// segments without naming the nested records.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static AppExpressionSegment NewLiteral(string item) => new Literal(item);

    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static AppExpressionSegment NewVar(AppVariable item) => new Var(item);

    /// <summary>
    /// Tag integer that can be read as a branch condition.
    /// </summary>
    public int Tag => this is Var ? 1 : 0;

    /// <summary>
    /// Condition on whether the literal is `Var` and thus requires interpolation.
    /// </summary>
    public bool IsVar => this is Var;

    /// <summary>
    /// Condition on whether the segment is `Literal` text.
    /// </summary>
    public bool IsLiteral => this is Literal;

    /// <summary>
    /// This is true for every Literal and for any Var whose variable is not unbound.
    /// </summary>
    public bool IsBound => this is not Var { Item: { IsUnbound: true } };

    /// <summary>
    /// Because it is sealed, the derived Literal and Var records do not generate their own
    /// ToString, so both use the F# %+A structured format.
    /// </summary>
    public sealed override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<AppExpressionSegment, string>, Unit, string, string, AppExpressionSegment>("%+A")).Invoke(this); // repr

    /// <summary>
    /// Compares `this` (x) with `obj` (y).
    /// </summary>
    public int CompareTo(AppExpressionSegment? obj)
    {
        // A null segment sorts before any real segment.
        if (obj is null)
            return 1;

        // Tags give the order between cases: every Literal (0) sorts before every Var (1).
        var xtag = this is Var ? 1 : 0;
        var ytag = obj is Var ? 1 : 0;

        if (xtag == ytag)
        {
            if (this is Literal xlit)
            {
                // Equal tags with x a Literal mean y is a Literal too, since there are only two
                // cases.
                var ylit = (Literal)obj;

                // The ordinal comparison ignores culture, so "B" sorts before "a" because 66 is
                // less than 97.
                return string.CompareOrdinal(xlit.Item, ylit.Item);
            }
            else // (Var)
            {
                var xvar = (Var)this;
                var yvar = (Var)obj;

                return xvar.Item.CompareTo(yvar.Item);
            }
        }
        else
        {
            // For a Literal against a Var this gives 0 - 1 = -1, and the reverse gives 1.
            return xtag - ytag;
        }
    }
}

/// <summary>
/// Expression made of literal and variable segments; unresolved variables are written as <c>$(NAME)</c>.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed partial record class AppExpression
    ([property: CompilationMapping(SourceConstructFlags.Field, 0)] string Literal,
     [property: CompilationMapping(SourceConstructFlags.Field, 1)] ImmutableArray<AppExpressionSegment> Segments)
    : IComparable<AppExpression>
{
    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<AppExpression, string>, Unit, string, string, AppExpression>("%+A")).Invoke(this); // repr

    /// <summary>
    /// ImmutableArray's own equality compares the wrapped array reference, so a structural
    /// comparison is used to make separately built but equal segment lists compare equal.
    /// </summary>
    public bool Equals(AppExpression? other) =>
        other is not null
        && string.Equals(Literal, other.Literal)
        && ((IStructuralEquatable)Segments).Equals(other.Segments, EqualityComparer<AppExpressionSegment>.Default);

    /// <summary>
    /// The hash is built structurally so it agrees with the structural Equals above.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(Literal, ((IStructuralEquatable)Segments).GetHashCode(EqualityComparer<AppExpressionSegment>.Default));

    /// <summary>
    /// Compares `this` (x) with `obj` (y).
    /// </summary>
    public int CompareTo(AppExpression? obj)
    {
        // A null expression sorts before any real one.
        if (obj is null)
            return 1;

        int c;

        // Literal decides the order first, and Segments are only consulted when Literal ties.
        c = string.CompareOrdinal(Literal, obj.Literal);
        if (c != 0)
            return c;

        // Segments are compared pairwise using AppExpressionSegment.CompareTo through the default
        // comparer.
        return ((IStructuralComparable)Segments).CompareTo(obj.Segments, Comparer<AppExpressionSegment>.Default);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "F# casing distinct from .NET casing")]
    public bool IsBound => Block.forall(FSharpFunc<AppExpressionSegment, bool>.FromConverter(static c => c switch
    {
        AppExpressionSegment.Var { Item: { IsUnbound: true } } => false,
        _ => true,
    }), Segments);

    /// <summary>
    /// List of variables found in the expression (uninterpolated).
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "F# casing distinct from .NET casing")]
    public ImmutableArray<AppVariable> Variables => Block.choose(FSharpFunc<AppExpressionSegment, Microsoft.FSharp.Core.FSharpOption<AppVariable>>.FromConverter(static s => s switch
    {
        AppExpressionSegment.Var v => Microsoft.FSharp.Core.FSharpOption<AppVariable>.Some(v.Item),
        _ => null,
    }), Segments);

    /// <summary>
    /// Produces text from the segments alone. For example, Literal "bin/" followed by an unknown
    /// variable named CONFIG renders as "bin/$(CONFIG)".
    /// </summary>
    public string ToEvaluatedString()
    {
        using Utf8ValueStringBuilder builder = ZString.CreateUtf8StringBuilder();

        foreach (var segment in Segments)
        {
            if (segment is AppExpressionSegment.Var v)
            {
                // IsKnown supplies the value to substitute when the variable has one.
                if (v.Item.IsKnown(out var str))
                {
                    builder.Append(str);
                }
                else
                {
                    // An unknown variable is kept as a $(NAME) placeholder, so the partial result
                    // stays readable, as in AssertBound's message.
                    var name = v.Item.Name;
                    builder.Append("$(");
                    builder.Append(name);
                    builder.Append(')');
                }
            }
            else
            {
                // Any segment that is not a Var must be a Literal, the only other case.
                var lit = (AppExpressionSegment.Literal)segment;
                builder.Append(lit.Item);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Applies the same unbound test as IsBound, but fails loudly instead of returning false.
    /// </summary>
    public void AssertBound()
    {
        if (Block.forall(FSharpFunc<AppExpressionSegment, bool>.FromConverter(static c => c switch
        {
            AppExpressionSegment.Var { Item: { IsUnbound: true } } => false,
            _ => true,
        }), Segments))
        {
            // ok
        }
        else
        {
            // The message embeds the partially evaluated text, so the offending variables appear
            // as placeholders.
            throw new Exception($"App expression has one or more unresolved variables: {this.ToEvaluatedString()}");
        }
    }

    public string ToFullyEvaluatedString()
    {
        // The check runs before rendering, so an unbound variable raises an exception instead of
        // ending up in the returned text.
        this.AssertBound();
        return ToEvaluatedString();
    }

    /// <summary>
    /// Runs the same check as AssertBound but reports failure as ValueNone instead of throwing.
    /// </summary>
    public Microsoft.FSharp.Core.FSharpValueOption<string> TryFullyEvaluatedString()
    {
        return Block.forall(FSharpFunc<AppExpressionSegment, bool>.FromConverter(static (AppExpressionSegment seg) => seg switch
        {
            AppExpressionSegment.Var { Item: { IsUnbound: true } } => false,
            _ => true,
        }), Segments)
            ? Microsoft.FSharp.Core.FSharpValueOption<string>.NewValueSome(this.ToEvaluatedString())
            : Microsoft.FSharp.Core.FSharpValueOption<string>.ValueNone;
    }
}
