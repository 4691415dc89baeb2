/*
 * Turns grammar matches into syntax-tree values for table relations, condition lists, condition
 * expressions, filter expressions, a few expression forms and comparison operators. Each nested
 * class is one reduction action. The parser calls Invoke with its parse state, and the action
 * reads the values of the matched right-hand-side symbols with GetInput, counting from 1. It casts
 * them to their expected types and returns the new node boxed as object, which the parser later
 * hands to an enclosing rule. Lists are built bottom-up from an empty or one-element start by
 * consing at the front, and filter trees wrap Expression values. No action keeps state between
 * calls, so every class exposes one shared Instance.
 */
namespace Vallavan.Syntax;

using System;
using System.Collections.Immutable;
using Microsoft.FSharp.Core;


using Microsoft.FSharp.Collections;

public static partial class Parser {
  internal sealed partial class TableRelationReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    /// <summary>
    /// Reads a condition list at position 1, a list of identifiers at position 2 and another
    /// condition list at position 3, and passes them to TableRelation in that order. The
    /// identifiers are copied in list order into an ImmutableArray for QualifiedName, so the list
    /// [A; B] becomes the array [A, B] and an empty list gives an empty name array. A value of
    /// another type at any of these positions makes its cast throw InvalidCastException, so
    /// positions and types here must change together with the grammar rule.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Microsoft.FSharp.Collections.FSharpList<Condition> _1 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(1));
      Microsoft.FSharp.Collections.FSharpList<Identifier> _2 = ((global::Microsoft.FSharp.Collections.FSharpList<Identifier>)parseState.GetInput(2));
      Microsoft.FSharp.Collections.FSharpList<Condition> _3 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(3));
      return (object)(new TableRelation(_1, new QualifiedName(ImmutableArray.CreateRange<Identifier>(_2)), _3));
    }
    /// <summary>
    /// Shared action object. Invoke uses only its argument and locals, so this one instance can
    /// serve every reduction of the rule, across parses.
    /// </summary>
    internal static readonly Parser.TableRelationReduction Instance = new Parser.TableRelationReduction();
  }
  /// <summary>
  /// Yields the condition list found at position 3 of the matched rule unchanged, so the enclosing
  /// rule gets the very list that the condition-list reductions built.
  /// </summary>
  [System.Serializable]
  internal sealed class WhereConditionsReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    /// <summary>
    /// The constructor is internal, so only this assembly creates instances, and the attribute
    /// makes the debugger step over it. The same pattern repeats for every class below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal WhereConditionsReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Microsoft.FSharp.Collections.FSharpList<Condition> _3 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(3));
      return (object)_3;
    }
    internal static readonly Parser.WhereConditionsReduction Instance = new Parser.WhereConditionsReduction();
  }
  /// <summary>
  /// Supplies the empty condition list when the rule matched without conditions. Every branch
  /// therefore yields a list and never null, so code reading the result can iterate it without a
  /// null check.
  /// </summary>
  [System.Serializable]
  internal sealed class NoWhereConditionsReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal NoWhereConditionsReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(FSharpList<Condition>.Empty);
    }
    internal static readonly Parser.NoWhereConditionsReduction Instance = new Parser.NoWhereConditionsReduction();
  }
  /// <summary>
  /// Passes the condition list at position 1 through unchanged. It adds no node of its own, so no
  /// wrapper sits between the list and the rule that uses it.
  /// </summary>
  [System.Serializable]
  internal sealed class ConditionsReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ConditionsReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Microsoft.FSharp.Collections.FSharpList<Condition> _1 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(1));
      return (object)_1;
    }
    internal static readonly Parser.ConditionsReduction Instance = new Parser.ConditionsReduction();
  }
  /// <summary>
  /// Produces the same empty list as NoWhereConditionsReduction and NoIfConditionsReduction, so an
  /// empty result does not reveal which of these rules produced it.
  /// </summary>
  [System.Serializable]
  internal sealed class NoConditionsReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal NoConditionsReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(FSharpList<Condition>.Empty);
    }
    internal static readonly Parser.NoConditionsReduction Instance = new Parser.NoConditionsReduction();
  }
  /// <summary>
  /// Another pass-through of the condition list at position 1, kept as its own action so its rule
  /// can be changed on its own.
  /// </summary>
  [System.Serializable]
  internal sealed class ConditionListReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ConditionListReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Microsoft.FSharp.Collections.FSharpList<Condition> _1 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(1));
      return (object)_1;
    }
    internal static readonly Parser.ConditionListReduction Instance = new Parser.ConditionListReduction();
  }
  /// <summary>
  /// Returns the condition list at position 2. Unlike WhereConditionsReduction, the list here sits
  /// directly after the first symbol, so the index is 2 rather than 3.
  /// </summary>
  [System.Serializable]
  internal sealed class IfConditionsReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal IfConditionsReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Microsoft.FSharp.Collections.FSharpList<Condition> _2 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(2));
      return (object)_2;
    }
    internal static readonly Parser.IfConditionsReduction Instance = new Parser.IfConditionsReduction();
  }
  /// <summary>
  /// Empty-list counterpart of IfConditionsReduction, giving a list even when no conditions were
  /// written.
  /// </summary>
  [System.Serializable]
  internal sealed class NoIfConditionsReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal NoIfConditionsReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(FSharpList<Condition>.Empty);
    }
    internal static readonly Parser.NoIfConditionsReduction Instance = new Parser.NoIfConditionsReduction();
  }
  [System.Serializable]
  internal sealed class LastConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal LastConditionReduction() {
    }
    /// <summary>
    /// Starts a condition list by turning the single Condition at position 1 into a one-element
    /// list. This is the base case that ConditionAndMoreReduction extends.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Condition _1 = ((Condition)(parseState.GetInput(1)));
      return (object)(FSharpList<Condition>.Cons(_1, FSharpList<Condition>.Empty));
    }
    internal static readonly Parser.LastConditionReduction Instance = new Parser.LastConditionReduction();
  }
  [System.Serializable]
  internal sealed class ConditionAndMoreReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ConditionAndMoreReduction() {
    }
    /// <summary>
    /// Prepends the Condition at position 1 to the list at position 3, and the symbol at position 2
    /// is not read. Because each step conses at the front, source order is kept when the tail comes
    /// from these reductions. For c1, c2, c3, LastConditionReduction gives [c3], then this action
    /// gives [c2; c3], then [c1; c2; c3].
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Condition _1 = ((Condition)(parseState.GetInput(1)));
      Microsoft.FSharp.Collections.FSharpList<Condition> _3 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(3));
      return (object)(FSharpList<Condition>.Cons(_1, _3));
    }
    internal static readonly Parser.ConditionAndMoreReduction Instance = new Parser.ConditionAndMoreReduction();
  }
  [System.Serializable]
  internal sealed class ConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ConditionReduction() {
    }
    /// <summary>
    /// Pairs the Identifier at position 1 with the ConditionExpression at position 3 into one
    /// Condition. The symbol between them is not read.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Identifier _1 = ((Identifier)(parseState.GetInput(1)));
      ConditionExpression _3 = ((ConditionExpression)(parseState.GetInput(3)));
      return (object)(new Condition(_1, _3));
    }
    internal static readonly Parser.ConditionReduction Instance = new Parser.ConditionReduction();
  }
  [System.Serializable]
  internal sealed class EmptyConstConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal EmptyConstConditionReduction() {
    }
    /// <summary>
    /// Builds a CONST condition whose value is Expression.ExpressionEmpty. This way the CONST case
    /// still holds an Expression when no value follows, instead of a null.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      return (object)(ConditionExpression.NewCONST(Expression.ExpressionEmpty));
    }
    internal static readonly Parser.EmptyConstConditionReduction Instance = new Parser.EmptyConstConditionReduction();
  }
  [System.Serializable]
  internal sealed class ConstConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ConstConditionReduction() {
    }
    /// <summary>
    /// Wraps the Expression at position 3 in the CONST case. The symbols before it are only used
    /// for matching.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewCONST(_3));
    }
    internal static readonly Parser.ConstConditionReduction Instance = new Parser.ConstConditionReduction();
  }
  [System.Serializable]
  internal sealed class ConstIdentifierConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ConstIdentifierConditionReduction() {
    }
    /// <summary>
    /// Turns the Identifier at position 3 into an identifier Expression first. The result has the
    /// same CONST-of-Expression shape as ConstConditionReduction, so consumers see one form for
    /// both spellings.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewCONST(Expression.NewIdentifier(_3)));
    }
    internal static readonly Parser.ConstIdentifierConditionReduction Instance = new Parser.ConstIdentifierConditionReduction();
  }
  [System.Serializable]
  internal sealed class FilterConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal FilterConditionReduction() {
    }
    /// <summary>
    /// Wraps the filter tree at position 3, built by the filter reductions below, in the FILTER
    /// case of the condition expression.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      FilterExpression _3 = ((FilterExpression)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewFILTER(_3));
    }
    internal static readonly Parser.FilterConditionReduction Instance = new Parser.FilterConditionReduction();
  }
  [System.Serializable]
  internal sealed class FieldConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal FieldConditionReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      // Builds a FIELD condition with no extra flags. The option is None rather than Some with
      // both flags false, so code matching on the option sees this plain form as a case of its
      // own.
      return (object)(ConditionExpression.NewFIELD(_3, FSharpOption<FieldFilterExpressionExtra>.None));
    }
    internal static readonly Parser.FieldConditionReduction Instance = new Parser.FieldConditionReduction();
  }
  [System.Serializable]
  internal sealed class UpperLimitFieldConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal UpperLimitFieldConditionReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      string _3 = ((string)(parseState.GetInput(3)));
      // Same FIELD node as FieldConditionReduction, but the rule is longer, so the identifier sits
      // at position 5.
      Identifier _5 = ((Identifier)(parseState.GetInput(5)));
      // The first flag is set and the second cleared. This pairing is what separates this variant
      // from FilterFieldConditionReduction, which uses the same positions.
      FieldFilterExpressionExtra extra = new FieldFilterExpressionExtra(true, false);
      return (object)(ConditionExpression.NewFIELD(_5, FSharpOption<FieldFilterExpressionExtra>.Some(extra)));
    }
    internal static readonly Parser.UpperLimitFieldConditionReduction Instance = new Parser.UpperLimitFieldConditionReduction();
  }
  [System.Serializable]
  internal sealed class FilterFieldConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal FilterFieldConditionReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      string _3 = ((string)(parseState.GetInput(3)));
      // The identifier is again at position 5, as in UpperLimitFieldConditionReduction. Only the
      // flag pair below tells the two results apart.
      Identifier _5 = ((Identifier)(parseState.GetInput(5)));
      // The flags are reversed here: the first is cleared and the second set.
      FieldFilterExpressionExtra extra = new FieldFilterExpressionExtra(false, true);
      return (object)(ConditionExpression.NewFIELD(_5, FSharpOption<FieldFilterExpressionExtra>.Some(extra)));
    }
    internal static readonly Parser.FilterFieldConditionReduction Instance = new Parser.FilterFieldConditionReduction();
  }
  [System.Serializable]
  internal sealed class UpperLimitFilterFieldConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal UpperLimitFilterFieldConditionReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      string _3 = ((string)(parseState.GetInput(3)));
      string _5 = ((string)(parseState.GetInput(5)));
      // The rule is two symbols longer than the single-flag variants, so the identifier moves to
      // position 7.
      Identifier _7 = ((Identifier)(parseState.GetInput(7)));
      // Both flags are set. Across the three variants the pairs are (true, false), (false, true)
      // and (true, true), while the plain form uses None instead of (false, false).
      FieldFilterExpressionExtra extra = new FieldFilterExpressionExtra(true, true);
      return (object)(ConditionExpression.NewFIELD(_7, FSharpOption<FieldFilterExpressionExtra>.Some(extra)));
    }
    internal static readonly Parser.UpperLimitFilterFieldConditionReduction Instance = new Parser.UpperLimitFilterFieldConditionReduction();
  }
  [System.Serializable]
  internal sealed class DataItemFieldConditionReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal DataItemFieldConditionReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Identifier _1 = ((Identifier)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      // Keeps the Identifier at position 1 and the one at position 3 as two separate fields of
      // DataItemField, rather than joining them into a member-access Expression.
      return (object)(ConditionExpression.NewDataItemField(_1, _3));
    }
    internal static readonly Parser.DataItemFieldConditionReduction Instance = new Parser.DataItemFieldConditionReduction();
  }
  [System.Serializable]
  internal sealed class UnaryFilterReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal UnaryFilterReduction() {
    }
    /// <summary>
    /// Reads the operator text at position 1 and the operand Expression at position 2. The operator
    /// stays a raw string in the node, and this code does not check its value.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Expression _2 = ((Expression)(parseState.GetInput(2)));
      return (object)(FilterExpression.NewUnaryFilterExpression(_1, _2));
    }
    internal static readonly Parser.UnaryFilterReduction Instance = new Parser.UnaryFilterReduction();
  }
  [System.Serializable]
  internal sealed class UnaryFilterReduction2 : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal UnaryFilterReduction2() {
    }
    /// <summary>
    /// Builds exactly the same node as UnaryFilterReduction from the same positions. Because it is
    /// a separate class, either one can change without affecting the other.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Expression _2 = ((Expression)(parseState.GetInput(2)));
      return (object)(FilterExpression.NewUnaryFilterExpression(_1, _2));
    }
    internal static readonly Parser.UnaryFilterReduction2 Instance = new Parser.UnaryFilterReduction2();
  }
  [System.Serializable]
  internal sealed class CompositeFilterReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal CompositeFilterReduction() {
    }
    /// <summary>
    /// Joins two filter trees, at positions 1 and 3, with the operator text at position 2. The
    /// action only combines the two subtrees it receives, so how chains such as f1 op f2 op f3 nest
    /// depends on the grammar rules and their precedence.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      FilterExpression _1 = ((FilterExpression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      FilterExpression _3 = ((FilterExpression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewCompositeBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.CompositeFilterReduction Instance = new Parser.CompositeFilterReduction();
  }
  [System.Serializable]
  internal sealed class BinaryFilterReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal BinaryFilterReduction() {
    }
    /// <summary>
    /// Builds a simple binary filter whose operands are plain Expressions, unlike
    /// CompositeFilterReduction, whose operands are whole filter trees. The operator text comes
    /// from position 2.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.BinaryFilterReduction Instance = new Parser.BinaryFilterReduction();
  }
  [System.Serializable]
  internal sealed class BinaryFilterReduction2 : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal BinaryFilterReduction2() {
    }
    /// <summary>
    /// Same simple binary node and positions as BinaryFilterReduction, kept as a distinct action.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.BinaryFilterReduction2 Instance = new Parser.BinaryFilterReduction2();
  }
  [System.Serializable]
  internal sealed class RangeFromFilterReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal RangeFromFilterReduction() {
    }
    /// <summary>
    /// Builds a range filter from the single Expression at position 1. The node holds only that one
    /// Expression.
    /// </summary>
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(FilterExpression.NewRangeFromFilterExpression(_1));
    }
    internal static readonly Parser.RangeFromFilterReduction Instance = new Parser.RangeFromFilterReduction();
  }
  [System.Serializable]
  internal sealed class AtomicFilterReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal AtomicFilterReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      // Wraps a lone Expression as an atomic filter, the leaf case of a filter tree.
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(FilterExpression.NewAtomicFilterExpression(_1));
    }
    internal static readonly Parser.AtomicFilterReduction Instance = new Parser.AtomicFilterReduction();
  }
  [System.Serializable]
  internal sealed class ParenthesizedFilterReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ParenthesizedFilterReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      // Reads the inner filter at position 2, and the symbol at position 1 is not read. The
      // grouping is kept as its own node instead of returning the inner tree, so the tree still
      // records where the parentheses stood.
      FilterExpression _2 = ((FilterExpression)(parseState.GetInput(2)));
      return (object)(FilterExpression.NewParenthesizedFilterExpression(_2));
    }
    internal static readonly Parser.ParenthesizedFilterReduction Instance = new Parser.ParenthesizedFilterReduction();
  }
  [System.Serializable]
  internal sealed class AtomicFilterReduction2 : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal AtomicFilterReduction2() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      // Same atomic leaf as AtomicFilterReduction, from position 1.
      return (object)(FilterExpression.NewAtomicFilterExpression(_1));
    }
    internal static readonly Parser.AtomicFilterReduction2 Instance = new Parser.AtomicFilterReduction2();
  }
  [System.Serializable]
  internal sealed class BinaryFilterReduction3 : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal BinaryFilterReduction3() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      // Same simple binary node as BinaryFilterReduction, with operands at positions 1 and 3 and
      // operator text at position 2.
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.BinaryFilterReduction3 Instance = new Parser.BinaryFilterReduction3();
  }
  [System.Serializable]
  internal sealed class BinaryFilterReduction4 : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal BinaryFilterReduction4() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      // Identical in shape to BinaryFilterReduction3: Expression, operator text, Expression.
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.BinaryFilterReduction4 Instance = new Parser.BinaryFilterReduction4();
  }
  [System.Serializable]
  internal sealed class RangeFromFilterReduction2 : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal RangeFromFilterReduction2() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      // Same single-Expression range node as RangeFromFilterReduction.
      return (object)(FilterExpression.NewRangeFromFilterExpression(_1));
    }
    internal static readonly Parser.RangeFromFilterReduction2 Instance = new Parser.RangeFromFilterReduction2();
  }
  [System.Serializable]
  internal sealed class NamespaceQualifiedIdentifierReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal NamespaceQualifiedIdentifierReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Identifier _1 = ((Identifier)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      // Builds a BinaryOp whose tuple order is left operand, operator, right operand, positions.
      // Both identifiers become identifier Expressions joined by BinaryOperator.Namespace. The
      // positions come from ParserHelper.TokenPositions.Of for the symbol at index 2 under the
      // token name T_COLONCOLON, so the index and name must match the rule.
      return (object)(Expression.NewBinaryOp(new ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>>(Expression.NewIdentifier(_1), BinaryOperator.Namespace, Expression.NewIdentifier(_3), global::ParserHelper.TokenPositions.Of(2, "T_COLONCOLON", parseState))));
    }
    internal static readonly Parser.NamespaceQualifiedIdentifierReduction Instance = new Parser.NamespaceQualifiedIdentifierReduction();
  }
  [System.Serializable]
  internal sealed class MemberAccessReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal MemberAccessReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      // The left side is a whole Expression, so access chains can nest. Reducing a.b first and
      // then .c gives BinaryOp(BinaryOp(a, Member, b), Member, c). The positions are those of the
      // T_DOT symbol at index 2.
      return (object)(Expression.NewBinaryOp(new ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>>(_1, BinaryOperator.Member, Expression.NewIdentifier(_3), global::ParserHelper.TokenPositions.Of(2, "T_DOT", parseState))));
    }
    internal static readonly Parser.MemberAccessReduction Instance = new Parser.MemberAccessReduction();
  }
  [System.Serializable]
  internal sealed class NegationReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal NegationReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _2 = ((Expression)(parseState.GetInput(2)));
      // Wraps the operand at position 2 in a UnaryOp with UnaryOperator.Negative. The recorded
      // positions are those of the T_MINUS symbol at index 1, so the node points at the minus sign
      // rather than at the operand.
      return (object)(Expression.NewUnaryOp(new ValueTuple<UnaryOperator, Expression, ImmutableArray<Position>>(UnaryOperator.Negative, _2, global::ParserHelper.TokenPositions.Of(1, "T_MINUS", parseState))));
    }
    internal static readonly Parser.NegationReduction Instance = new Parser.NegationReduction();
  }
  [System.Serializable]
  internal sealed class FilterValueReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal FilterValueReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      // Passes the Expression at position 1 through as a filter value, without wrapping it in a
      // node.
      return (object)(_1);
    }
    internal static readonly Parser.FilterValueReduction Instance = new Parser.FilterValueReduction();
  }
  [System.Serializable]
  internal sealed class LessThanOperatorReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal LessThanOperatorReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      // Returns the fixed text "<" without reading the parse state. This is a string like the ones
      // the filter reductions above read into their operator slot.
      return (object)("<");
    }
    internal static readonly Parser.LessThanOperatorReduction Instance = new Parser.LessThanOperatorReduction();
  }
  [System.Serializable]
  internal sealed class GreaterThanOperatorReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal GreaterThanOperatorReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      // Returns the fixed text ">", with no input read.
      return (object)(">");
    }
    internal static readonly Parser.GreaterThanOperatorReduction Instance = new Parser.GreaterThanOperatorReduction();
  }
  [System.Serializable]
  internal sealed class LessOrEqualOperatorReduction : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal LessOrEqualOperatorReduction() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      // Returns the two-character text "<=", again independent of the matched input.
      return (object)("<=");
    }
    internal static readonly Parser.LessOrEqualOperatorReduction Instance = new Parser.LessOrEqualOperatorReduction();
  }
}
