namespace Vallavan.Syntax;

using System;
using System.Collections.Immutable;
using Microsoft.FSharp.Core;


using Microsoft.FSharp.Collections;

public static partial class Parser {
  internal sealed partial class arh : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Microsoft.FSharp.Collections.FSharpList<Condition> _1 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(1));
      Microsoft.FSharp.Collections.FSharpList<Identifier> _2 = ((global::Microsoft.FSharp.Collections.FSharpList<Identifier>)parseState.GetInput(2));
      Microsoft.FSharp.Collections.FSharpList<Condition> _3 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(3));
      return (object)(new TableRelation(_1, new QualifiedName(ImmutableArray.CreateRange<Identifier>(_2)), _3));
    }
    internal static readonly Parser.arh dmw = new Parser.arh();
  }
  [System.Serializable]
  internal sealed class ari : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ari() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Microsoft.FSharp.Collections.FSharpList<Condition> _3 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(3));
      return (object)_3;
    }
    internal static readonly Parser.ari dmx = new Parser.ari();
  }
  [System.Serializable]
  internal sealed class arj : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arj() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(FSharpList<Condition>.Empty);
    }
    internal static readonly Parser.arj dmy = new Parser.arj();
  }
  [System.Serializable]
  internal sealed class ark : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ark() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Microsoft.FSharp.Collections.FSharpList<Condition> _1 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(1));
      return (object)_1;
    }
    internal static readonly Parser.ark dmz = new Parser.ark();
  }
  [System.Serializable]
  internal sealed class arl : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arl() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(FSharpList<Condition>.Empty);
    }
    internal static readonly Parser.arl dna = new Parser.arl();
  }
  [System.Serializable]
  internal sealed class arm : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arm() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Microsoft.FSharp.Collections.FSharpList<Condition> _1 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(1));
      return (object)_1;
    }
    internal static readonly Parser.arm dnb = new Parser.arm();
  }
  [System.Serializable]
  internal sealed class arn : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arn() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Microsoft.FSharp.Collections.FSharpList<Condition> _2 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(2));
      return (object)_2;
    }
    internal static readonly Parser.arn dnc = new Parser.arn();
  }
  [System.Serializable]
  internal sealed class aro : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal aro() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(FSharpList<Condition>.Empty);
    }
    internal static readonly Parser.aro dnd = new Parser.aro();
  }
  [System.Serializable]
  internal sealed class arp : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arp() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Condition _1 = ((Condition)(parseState.GetInput(1)));
      return (object)(FSharpList<Condition>.Cons(_1, FSharpList<Condition>.Empty));
    }
    internal static readonly Parser.arp dne = new Parser.arp();
  }
  [System.Serializable]
  internal sealed class arq : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arq() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Condition _1 = ((Condition)(parseState.GetInput(1)));
      Microsoft.FSharp.Collections.FSharpList<Condition> _3 = ((global::Microsoft.FSharp.Collections.FSharpList<Condition>)parseState.GetInput(3));
      return (object)(FSharpList<Condition>.Cons(_1, _3));
    }
    internal static readonly Parser.arq dnf = new Parser.arq();
  }
  [System.Serializable]
  internal sealed class arr : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arr() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Identifier _1 = ((Identifier)(parseState.GetInput(1)));
      ConditionExpression _3 = ((ConditionExpression)(parseState.GetInput(3)));
      return (object)(new Condition(_1, _3));
    }
    internal static readonly Parser.arr dng = new Parser.arr();
  }
  [System.Serializable]
  internal sealed class ars : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ars() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      return (object)(ConditionExpression.NewCONST(Expression.ExpressionEmpty));
    }
    internal static readonly Parser.ars dnh = new Parser.ars();
  }
  [System.Serializable]
  internal sealed class art : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal art() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewCONST(_3));
    }
    internal static readonly Parser.art dni = new Parser.art();
  }
  [System.Serializable]
  internal sealed class aru : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal aru() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewCONST(Expression.NewIdentifier(_3)));
    }
    internal static readonly Parser.aru dnj = new Parser.aru();
  }
  [System.Serializable]
  internal sealed class arv : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arv() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      FilterExpression _3 = ((FilterExpression)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewFILTER(_3));
    }
    internal static readonly Parser.arv dnk = new Parser.arv();
  }
  [System.Serializable]
  internal sealed class arw : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arw() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewFIELD(_3, FSharpOption<FieldFilterExpressionExtra>.None));
    }
    internal static readonly Parser.arw dnl = new Parser.arw();
  }
  [System.Serializable]
  internal sealed class arx : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arx() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      string _3 = ((string)(parseState.GetInput(3)));
      Identifier _5 = ((Identifier)(parseState.GetInput(5)));
      FieldFilterExpressionExtra extra = new FieldFilterExpressionExtra(true, false);
      return (object)(ConditionExpression.NewFIELD(_5, FSharpOption<FieldFilterExpressionExtra>.Some(extra)));
    }
    internal static readonly Parser.arx dnm = new Parser.arx();
  }
  [System.Serializable]
  internal sealed class ary : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ary() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      string _3 = ((string)(parseState.GetInput(3)));
      Identifier _5 = ((Identifier)(parseState.GetInput(5)));
      FieldFilterExpressionExtra extra = new FieldFilterExpressionExtra(false, true);
      return (object)(ConditionExpression.NewFIELD(_5, FSharpOption<FieldFilterExpressionExtra>.Some(extra)));
    }
    internal static readonly Parser.ary dnn = new Parser.ary();
  }
  [System.Serializable]
  internal sealed class arz : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal arz() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      string _3 = ((string)(parseState.GetInput(3)));
      string _5 = ((string)(parseState.GetInput(5)));
      Identifier _7 = ((Identifier)(parseState.GetInput(7)));
      FieldFilterExpressionExtra extra = new FieldFilterExpressionExtra(true, true);
      return (object)(ConditionExpression.NewFIELD(_7, FSharpOption<FieldFilterExpressionExtra>.Some(extra)));
    }
    internal static readonly Parser.arz dno = new Parser.arz();
  }
  [System.Serializable]
  internal sealed class asa : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asa() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Identifier _1 = ((Identifier)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      return (object)(ConditionExpression.NewDataItemField(_1, _3));
    }
    internal static readonly Parser.asa dnp = new Parser.asa();
  }
  [System.Serializable]
  internal sealed class asb : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asb() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Expression _2 = ((Expression)(parseState.GetInput(2)));
      return (object)(FilterExpression.NewUnaryFilterExpression(_1, _2));
    }
    internal static readonly Parser.asb dnq = new Parser.asb();
  }
  [System.Serializable]
  internal sealed class asc : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asc() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      string _1 = ((string)(parseState.GetInput(1)));
      Expression _2 = ((Expression)(parseState.GetInput(2)));
      return (object)(FilterExpression.NewUnaryFilterExpression(_1, _2));
    }
    internal static readonly Parser.asc dnr = new Parser.asc();
  }
  [System.Serializable]
  internal sealed class asd : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asd() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      FilterExpression _1 = ((FilterExpression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      FilterExpression _3 = ((FilterExpression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewCompositeBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.asd dns = new Parser.asd();
  }
  [System.Serializable]
  internal sealed class ase : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ase() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.ase dnt = new Parser.ase();
  }
  [System.Serializable]
  internal sealed class asf : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asf() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.asf dnu = new Parser.asf();
  }
  [System.Serializable]
  internal sealed class asg : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asg() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(FilterExpression.NewRangeFromFilterExpression(_1));
    }
    internal static readonly Parser.asg dnv = new Parser.asg();
  }
  [System.Serializable]
  internal sealed class ash : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ash() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(FilterExpression.NewAtomicFilterExpression(_1));
    }
    internal static readonly Parser.ash dnw = new Parser.ash();
  }
  [System.Serializable]
  internal sealed class asi : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asi() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      FilterExpression _2 = ((FilterExpression)(parseState.GetInput(2)));
      return (object)(FilterExpression.NewParenthesizedFilterExpression(_2));
    }
    internal static readonly Parser.asi dnx = new Parser.asi();
  }
  [System.Serializable]
  internal sealed class asj : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asj() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(FilterExpression.NewAtomicFilterExpression(_1));
    }
    internal static readonly Parser.asj dny = new Parser.asj();
  }
  [System.Serializable]
  internal sealed class ask : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ask() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.ask dnz = new Parser.ask();
  }
  [System.Serializable]
  internal sealed class asl : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asl() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      string _2 = ((string)(parseState.GetInput(2)));
      Expression _3 = ((Expression)(parseState.GetInput(3)));
      return (object)(FilterExpression.NewSimpleBinaryFilterExpression(_1, _2, _3));
    }
    internal static readonly Parser.asl doa = new Parser.asl();
  }
  [System.Serializable]
  internal sealed class asm : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asm() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(FilterExpression.NewRangeFromFilterExpression(_1));
    }
    internal static readonly Parser.asm dob = new Parser.asm();
  }
  [System.Serializable]
  internal sealed class asn : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asn() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Identifier _1 = ((Identifier)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      return (object)(Expression.NewBinaryOp(new ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>>(Expression.NewIdentifier(_1), BinaryOperator.Namespace, Expression.NewIdentifier(_3), global::ParserHelper.TokenPositions.Of(2, "T_COLONCOLON", parseState))));
    }
    internal static readonly Parser.asn doc = new Parser.asn();
  }
  [System.Serializable]
  internal sealed class aso : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal aso() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      Identifier _3 = ((Identifier)(parseState.GetInput(3)));
      return (object)(Expression.NewBinaryOp(new ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>>(_1, BinaryOperator.Member, Expression.NewIdentifier(_3), global::ParserHelper.TokenPositions.Of(2, "T_DOT", parseState))));
    }
    internal static readonly Parser.aso dod = new Parser.aso();
  }
  [System.Serializable]
  internal sealed class asp : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asp() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _2 = ((Expression)(parseState.GetInput(2)));
      return (object)(Expression.NewUnaryOp(new ValueTuple<UnaryOperator, Expression, ImmutableArray<Position>>(UnaryOperator.Negative, _2, global::ParserHelper.TokenPositions.Of(1, "T_MINUS", parseState))));
    }
    internal static readonly Parser.asp doe = new Parser.asp();
  }
  [System.Serializable]
  internal sealed class asq : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asq() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      Expression _1 = ((Expression)(parseState.GetInput(1)));
      return (object)(_1);
    }
    internal static readonly Parser.asq dof = new Parser.asq();
  }
  [System.Serializable]
  internal sealed class asr : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal asr() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)("<");
    }
    internal static readonly Parser.asr dog = new Parser.asr();
  }
  [System.Serializable]
  internal sealed class ass : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ass() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)(">");
    }
    internal static readonly Parser.ass doh = new Parser.ass();
  }
  [System.Serializable]
  internal sealed class ast : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState,object> {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal ast() {
    }
    public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
      return (object)("<=");
    }
    internal static readonly Parser.ast doi = new Parser.ast();
  }
}
