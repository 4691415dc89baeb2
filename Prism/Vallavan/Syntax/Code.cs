// Part of the AL syntax tree; F# union/record shapes as the callers use them.
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax;

// An AL expression.
[Serializable]
public partial class Expression
{
    /// <summary>
    /// Each constant here is the number the matching case class below passes to base(...), and Tag
    /// returns it, so callers can switch on Tag against these names. If a constant and its
    /// constructor drift apart, such switches pick the wrong case without any error.
    /// </summary>
    public static class Tags
    {
        public const int Identifier = 0;
        public const int IntegerLiteral = 1;
        public const int DecimalLiteral = 2;
        public const int StringLiteral = 3;
        public const int BooleanLiteral = 4;
        public const int DateLiteral = 5;
        public const int TimeLiteral = 6;
        public const int DateTimeLiteral = 7;
        public const int ListLiteral = 8;
        public const int Call = 9;
        public const int Index = 10;
        public const int BinaryOp = 11;
        public const int UnaryOp = 12;
        public const int ExpressionEmpty = 13;
    }
    /// <summary>
    /// _tag is fixed when the node is built and is the first thing Equals compares. Two nodes of
    /// different kinds are therefore never equal, even when their payloads would compare equal.
    /// </summary>
    internal readonly int _tag;
    public int Tag => _tag;
    /// <summary>
    /// The constructor is internal, so code outside this assembly cannot derive new kinds from
    /// Expression. It builds nodes through the static New... factories and ExpressionEmpty instead.
    /// </summary>
    internal Expression(int tag) { _tag = tag; }
    /// <summary>
    /// Equality works in two steps: the tags must match, then this node's virtual FieldsEqual
    /// compares the payload. Two IntegerLiteral nodes, both tagged 1, go on to compare item1 and
    /// item2. An IntegerLiteral against a DecimalLiteral stops at 1 versus 2 and is false.
    /// </summary>
    public override bool Equals(object obj) => obj is Expression u && u._tag == _tag && FieldsEqual(u);
    /// <summary>
    /// The hash mixes the tag with FieldsHash, which keeps it consistent with Equals as long as
    /// each case hashes only fields it also compares. System.HashCode is seeded per process, so
    /// these values change between runs and must not be stored or serialized.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    /// <summary>
    /// This base version serves kinds with no payload, where equality rests on the tag alone. That
    /// is what makes any tag-13 Expression equal to ExpressionEmpty.
    /// </summary>
    internal virtual bool FieldsEqual(Expression o) => true;
    /// <summary>
    /// Kinds without a payload hash their fields to 0, so their GetHashCode reduces to
    /// HashCode.Combine(tag, 0).
    /// </summary>
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Every factory is typed to return the base Expression. The concrete case is reached by
    /// testing Tag or with a type pattern such as "is Expression.Call c".
    /// </summary>
    public static Expression NewIdentifier(global::Vallavan.Syntax.Identifier item) => new Identifier(item);
    /// <summary>
    /// Inside Expression, this nested class named Identifier hides the namespace-level Identifier
    /// type. That is why its field, property and constructor spell the wrapped type as
    /// global::Vallavan.Syntax.Identifier.
    /// </summary>
    [Serializable] public class Identifier : Expression
    {
        internal readonly global::Vallavan.Syntax.Identifier item;
        public global::Vallavan.Syntax.Identifier Item => this.item;
        internal Identifier(global::Vallavan.Syntax.Identifier item) : base(0) { this.item = item; }
        /// <summary>
        /// Each FieldsEqual override type-tests the other node before touching its fields. Equals
        /// has already matched the tags, so this test also keeps a pair unequal if the tags ever
        /// agree while the classes differ.
        /// </summary>
        internal override bool FieldsEqual(Expression o) => o is Identifier x && SyntaxEquality.Eq(item, x.item);
        /// <summary>
        /// Every FieldsHash in this file follows one pattern: feed each field's SyntaxEquality.H
        /// into a fresh HashCode in field order, then finish. A field added to a case must go into
        /// both FieldsEqual and FieldsHash. Hashing a field that equality ignores would give equal
        /// nodes different hashes and break dictionary lookups.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// IntegerLiteral pairs an int with a position array, and both take part in equality and
    /// hashing. Whatever SyntaxEquality.Eq decides for the positions therefore decides for the
    /// whole literal.
    /// </summary>
    public static Expression NewIntegerLiteral(int item1, ImmutableArray<Position> item2) => new IntegerLiteral(item1, item2);
    [Serializable] public class IntegerLiteral : Expression
    {
        /// <summary>
        /// ImmutableArray is a struct, and its default value (IsDefault) differs from
        /// ImmutableArray&lt;Position&gt;.Empty. Most member access on a default value throws, so
        /// pass Empty when a node has no positions.
        /// </summary>
        internal readonly int item1; internal readonly ImmutableArray<Position> item2;
        public int Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal IntegerLiteral(int item1, ImmutableArray<Position> item2) : base(1) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is IntegerLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// DecimalLiteral has the same layout as IntegerLiteral, with the value held as System.Decimal.
    /// It has its own tag, 2, so it never equals an IntegerLiteral carrying the same number.
    /// </summary>
    public static Expression NewDecimalLiteral(decimal item1, ImmutableArray<Position> item2) => new DecimalLiteral(item1, item2);
    [Serializable] public class DecimalLiteral : Expression
    {
        internal readonly decimal item1; internal readonly ImmutableArray<Position> item2;
        public decimal Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal DecimalLiteral(decimal item1, ImmutableArray<Position> item2) : base(2) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is DecimalLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// The factory does no check, so a null item1 is stored as given and passed on to
    /// SyntaxEquality.Eq and SyntaxEquality.H.
    /// </summary>
    public static Expression NewStringLiteral(string item1, ImmutableArray<Position> item2) => new StringLiteral(item1, item2);
    [Serializable] public class StringLiteral : Expression
    {
        internal readonly string item1; internal readonly ImmutableArray<Position> item2;
        public string Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal StringLiteral(string item1, ImmutableArray<Position> item2) : base(3) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is StringLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static Expression NewBooleanLiteral(bool item1, ImmutableArray<Position> item2) => new BooleanLiteral(item1, item2);
    [Serializable] public class BooleanLiteral : Expression
    {
        internal readonly bool item1; internal readonly ImmutableArray<Position> item2;
        public bool Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal BooleanLiteral(bool item1, ImmutableArray<Position> item2) : base(4) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is BooleanLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Date, time and datetime literals keep their text as strings, not as parsed values. Two
    /// different spellings of the same moment are different item1 strings, and whether they compare
    /// equal is decided on that text.
    /// </summary>
    public static Expression NewDateLiteral(string item1, ImmutableArray<Position> item2) => new DateLiteral(item1, item2);
    [Serializable] public class DateLiteral : Expression
    {
        internal readonly string item1; internal readonly ImmutableArray<Position> item2;
        public string Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal DateLiteral(string item1, ImmutableArray<Position> item2) : base(5) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is DateLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static Expression NewTimeLiteral(string item1, ImmutableArray<Position> item2) => new TimeLiteral(item1, item2);
    [Serializable] public class TimeLiteral : Expression
    {
        internal readonly string item1; internal readonly ImmutableArray<Position> item2;
        public string Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TimeLiteral(string item1, ImmutableArray<Position> item2) : base(6) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is TimeLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// DateTimeLiteral shares the string-plus-positions layout of DateLiteral and TimeLiteral. Only
    /// the tags 5, 6 and 7 tell the three apart, so the same text under two kinds still compares
    /// unequal.
    /// </summary>
    public static Expression NewDateTimeLiteral(string item1, ImmutableArray<Position> item2) => new DateTimeLiteral(item1, item2);
    [Serializable] public class DateTimeLiteral : Expression
    {
        internal readonly string item1; internal readonly ImmutableArray<Position> item2;
        public string Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal DateTimeLiteral(string item1, ImmutableArray<Position> item2) : base(7) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is DateTimeLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// The FSharpList of elements is handed to SyntaxEquality.Eq and SyntaxEquality.H as one value,
    /// not element by element. An empty F# list is a value here, not null.
    /// </summary>
    public static Expression NewListLiteral(FSharpList<Expression> item1, ImmutableArray<Position> item2) => new ListLiteral(item1, item2);
    [Serializable] public class ListLiteral : Expression
    {
        internal readonly FSharpList<Expression> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpList<Expression> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal ListLiteral(FSharpList<Expression> item1, ImmutableArray<Position> item2) : base(8) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Expression o) => o is ListLiteral x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Call holds an expression, a list of expressions and positions. Index below has exactly the
    /// same three field types; only the tags 9 and 10 keep a Call and an Index over the same
    /// operands from comparing equal.
    /// </summary>
    public static Expression NewCall(Expression item1, FSharpList<Expression> item2, ImmutableArray<Position> item3) => new Call(item1, item2, item3);
    [Serializable] public class Call : Expression
    {
        internal readonly Expression item1; internal readonly FSharpList<Expression> item2; internal readonly ImmutableArray<Position> item3;
        public Expression Item1 => this.item1; public FSharpList<Expression> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Call(Expression item1, FSharpList<Expression> item2, ImmutableArray<Position> item3) : base(9) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(Expression o) => o is Call x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// IsIndex tests the literal 10 rather than Tags.Index, so the two must be kept in step if the
    /// tags are ever renumbered.
    /// </summary>
    public bool IsIndex => Tag == 10;
    public static Expression NewIndex(Expression item1, FSharpList<Expression> item2, ImmutableArray<Position> item3) => new Index(item1, item2, item3);
    [Serializable] public class Index : Expression
    {
        internal readonly Expression item1; internal readonly FSharpList<Expression> item2; internal readonly ImmutableArray<Position> item3;
        public Expression Item1 => this.item1; public FSharpList<Expression> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Index(Expression item1, FSharpList<Expression> item2, ImmutableArray<Position> item3) : base(10) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(Expression o) => o is Index x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// BinaryOp keeps expression, operator, expression and positions in one ValueTuple, built as
    /// NewBinaryOp((a, BinaryOperator.Add, b, positions)). It compares and hashes that tuple with a
    /// single Eq and H call, unlike the cases above, which take each field separately.
    /// </summary>
    public static Expression NewBinaryOp(ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>> item) => new BinaryOp(item);
    [Serializable] public class BinaryOp : Expression
    {
        internal readonly ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>> item;
        public ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>> Item => this.item;
        internal BinaryOp(ValueTuple<Expression, BinaryOperator, Expression, ImmutableArray<Position>> item) : base(11) { this.item = item; }
        internal override bool FieldsEqual(Expression o) => o is BinaryOp x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// UnaryOp follows the same single-tuple layout, with the operator first, then the operand
    /// expression, then positions.
    /// </summary>
    public static Expression NewUnaryOp(ValueTuple<UnaryOperator, Expression, ImmutableArray<Position>> item) => new UnaryOp(item);
    [Serializable] public class UnaryOp : Expression
    {
        internal readonly ValueTuple<UnaryOperator, Expression, ImmutableArray<Position>> item;
        public ValueTuple<UnaryOperator, Expression, ImmutableArray<Position>> Item => this.item;
        internal UnaryOp(ValueTuple<UnaryOperator, Expression, ImmutableArray<Position>> item) : base(12) { this.item = item; }
        internal override bool FieldsEqual(Expression o) => o is UnaryOp x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// ExpressionEmpty is one shared instance of the base class with tag 13, no subclass and no
    /// payload. Its equality is the tag check plus the base FieldsEqual, which returns true.
    /// </summary>
    public static Expression ExpressionEmpty { get; } = new Expression(13);
}

// A binary operator; Namespace is ::, Member is the dot.
[Serializable]
public partial class BinaryOperator
{
    /// <summary>
    /// Each constant matches the tag given to the static instance of the same name below. Namespace
    /// and Member take tags 0 and 1, ahead of the arithmetic operators.
    /// </summary>
    public static class Tags
    {
        public const int Namespace = 0;
        public const int Member = 1;
        public const int Add = 2;
        public const int Subtract = 3;
        public const int Multiply = 4;
        public const int Divide = 5;
        public const int IntegerDivide = 6;
        public const int Modulo = 7;
        public const int Equal = 8;
        public const int NotEqual = 9;
        public const int Less = 10;
        public const int LessOrEqual = 11;
        public const int Greater = 12;
        public const int GreaterOrEqual = 13;
        public const int And = 14;
        public const int Or = 15;
        public const int Xor = 16;
        public const int In = 17;
        public const int Range = 18;
        public const int Is = 19;
        public const int As = 20;
    }
    internal readonly int _tag;
    public int Tag => _tag;
    /// <summary>
    /// With an internal constructor, outside code cannot make operators of its own and uses the
    /// static instances below.
    /// </summary>
    internal BinaryOperator(int tag) { _tag = tag; }
    /// <summary>
    /// None of the operators here carries a payload, so FieldsEqual stays the base version. Two
    /// BinaryOperator values are equal exactly when their tags match.
    /// </summary>
    public override bool Equals(object obj) => obj is BinaryOperator u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(BinaryOperator o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Each property initializer runs once, so every operator is a single shared instance and
    /// reference equality agrees with Equals for them. Comparing through Tag or Equals stays
    /// correct even if another instance with the same tag is built inside the assembly.
    /// </summary>
    public static BinaryOperator Namespace { get; } = new BinaryOperator(0);
    public static BinaryOperator Member { get; } = new BinaryOperator(1);
    public static BinaryOperator Add { get; } = new BinaryOperator(2);
    public static BinaryOperator Subtract { get; } = new BinaryOperator(3);
    public static BinaryOperator Multiply { get; } = new BinaryOperator(4);
    public static BinaryOperator Divide { get; } = new BinaryOperator(5);
    public static BinaryOperator IntegerDivide { get; } = new BinaryOperator(6);
    public static BinaryOperator Modulo { get; } = new BinaryOperator(7);
    public static BinaryOperator Equal { get; } = new BinaryOperator(8);
    public static BinaryOperator NotEqual { get; } = new BinaryOperator(9);
    public static BinaryOperator Less { get; } = new BinaryOperator(10);
    public static BinaryOperator LessOrEqual { get; } = new BinaryOperator(11);
    public static BinaryOperator Greater { get; } = new BinaryOperator(12);
    public static BinaryOperator GreaterOrEqual { get; } = new BinaryOperator(13);
    /// <summary>
    /// And, Or and Xor share this one class with the arithmetic, comparison and membership
    /// operators. Nothing in the type records precedence or which operand types an operator
    /// accepts; whoever builds and reads the tree decides that.
    /// </summary>
    public static BinaryOperator And { get; } = new BinaryOperator(14);
    public static BinaryOperator Or { get; } = new BinaryOperator(15);
    public static BinaryOperator Xor { get; } = new BinaryOperator(16);
    public static BinaryOperator In { get; } = new BinaryOperator(17);
    public static BinaryOperator Range { get; } = new BinaryOperator(18);
    public static BinaryOperator Is { get; } = new BinaryOperator(19);
    public static BinaryOperator As { get; } = new BinaryOperator(20);
}

// A unary operator.
[Serializable]
public partial class UnaryOperator
{
    /// <summary>
    /// Tags 0 to 2 match the three shared instances at the end of this class.
    /// </summary>
    public static class Tags { public const int Negative = 0; public const int Positive = 1; public const int Not = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal UnaryOperator(int tag) { _tag = tag; }
    /// <summary>
    /// As with BinaryOperator, no unary operator has a payload, so equality is the tag comparison
    /// alone.
    /// </summary>
    public override bool Equals(object obj) => obj is UnaryOperator u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(UnaryOperator o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Negative, Positive and Not are each created once by their initializers, so a UnaryOp node
    /// holds one of these three shared instances unless internal code builds another.
    /// </summary>
    public static UnaryOperator Negative { get; } = new UnaryOperator(0);
    public static UnaryOperator Positive { get; } = new UnaryOperator(1);
    public static UnaryOperator Not { get; } = new UnaryOperator(2);
}

// An AL statement.
[Serializable]
public partial class Statement
{
    /// <summary>
    /// These constants match the base(...) numbers of the statement classes below. Statement
    /// numbers its tags independently of Expression, so tag 9 means Exit here but Call in
    /// Expression.
    /// </summary>
    public static class Tags
    {
        public const int Assignment = 0;
        public const int CompoundAssignment = 1;
        public const int If = 2;
        public const int Case = 3;
        public const int While = 4;
        public const int Repeat = 5;
        public const int For = 6;
        public const int Foreach = 7;
        public const int With = 8;
        public const int Exit = 9;
        public const int Call = 10;
        public const int Block = 11;
    }
    internal readonly int _tag;
    public int Tag => _tag;
    internal Statement(int tag) { _tag = tag; }
    /// <summary>
    /// Equals first requires the other object to be a Statement, so a Statement never equals an
    /// Expression. This holds even for the two classes named Call.
    /// </summary>
    public override bool Equals(object obj) => obj is Statement u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(Statement o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Assignment holds two expressions and positions. The factory accepts any Expression shape in
    /// either place; nothing here checks that item1 is something that can be assigned to.
    /// </summary>
    public static Statement NewAssignment(Expression item1, Expression item2, ImmutableArray<Position> item3) => new Assignment(item1, item2, item3);
    [Serializable] public class Assignment : Statement
    {
        internal readonly Expression item1; internal readonly Expression item2; internal readonly ImmutableArray<Position> item3;
        public Expression Item1 => this.item1; public Expression Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Assignment(Expression item1, Expression item2, ImmutableArray<Position> item3) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(Statement o) => o is Assignment x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// CompoundAssignment reuses BinaryOperator for item2, and the factory accepts any of its
    /// instances, including Namespace or Is. Limiting it to the operators a compound assignment
    /// allows is left to the code that builds the node.
    /// </summary>
    public static Statement NewCompoundAssignment(Expression item1, BinaryOperator item2, Expression item3, ImmutableArray<Position> item4) => new CompoundAssignment(item1, item2, item3, item4);
    [Serializable] public class CompoundAssignment : Statement
    {
        internal readonly Expression item1; internal readonly BinaryOperator item2; internal readonly Expression item3; internal readonly ImmutableArray<Position> item4;
        public Expression Item1 => this.item1; public BinaryOperator Item2 => this.item2; public Expression Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal CompoundAssignment(Expression item1, BinaryOperator item2, Expression item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(Statement o) => o is CompoundAssignment x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// item3 is an FSharpOption&lt;Statement&gt;, and an F# None is null at runtime. Check item3
    /// for null before reading item3.Value; otherwise a node without the optional statement throws.
    /// </summary>
    public static Statement NewIf(Expression item1, Statement item2, FSharpOption<Statement> item3, ImmutableArray<Position> item4) => new If(item1, item2, item3, item4);
    [Serializable] public class If : Statement
    {
        internal readonly Expression item1; internal readonly Statement item2; internal readonly FSharpOption<Statement> item3; internal readonly ImmutableArray<Position> item4;
        public Expression Item1 => this.item1; public Statement Item2 => this.item2; public FSharpOption<Statement> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal If(Expression item1, Statement item2, FSharpOption<Statement> item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(Statement o) => o is If x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Case holds an expression, a list of CaseBranch values and an optional statement, which is
    /// null when absent, as in If. The branch list is compared as one value through
    /// SyntaxEquality.Eq.
    /// </summary>
    public static Statement NewCase(Expression item1, FSharpList<CaseBranch> item2, FSharpOption<Statement> item3, ImmutableArray<Position> item4) => new Case(item1, item2, item3, item4);
    [Serializable] public class Case : Statement
    {
        internal readonly Expression item1; internal readonly FSharpList<CaseBranch> item2; internal readonly FSharpOption<Statement> item3; internal readonly ImmutableArray<Position> item4;
        public Expression Item1 => this.item1; public FSharpList<CaseBranch> Item2 => this.item2; public FSharpOption<Statement> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Case(Expression item1, FSharpList<CaseBranch> item2, FSharpOption<Statement> item3, ImmutableArray<Position> item4) : base(3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(Statement o) => o is Case x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// While has an expression and a single Statement. A body of several statements has to arrive
    /// wrapped in a Block.
    /// </summary>
    public static Statement NewWhile(Expression item1, Statement item2, ImmutableArray<Position> item3) => new While(item1, item2, item3);
    [Serializable] public class While : Statement
    {
        internal readonly Expression item1; internal readonly Statement item2; internal readonly ImmutableArray<Position> item3;
        public Expression Item1 => this.item1; public Statement Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal While(Expression item1, Statement item2, ImmutableArray<Position> item3) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(Statement o) => o is While x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Repeat stores a statement list directly rather than one Statement, and puts its expression
    /// after that list. Its statements therefore need no Block wrapper, and reordering them makes a
    /// different list value.
    /// </summary>
    public static Statement NewRepeat(FSharpList<Statement> item1, Expression item2, ImmutableArray<Position> item3) => new Repeat(item1, item2, item3);
    [Serializable] public class Repeat : Statement
    {
        internal readonly FSharpList<Statement> item1; internal readonly Expression item2; internal readonly ImmutableArray<Position> item3;
        public FSharpList<Statement> Item1 => this.item1; public Expression Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Repeat(FSharpList<Statement> item1, Expression item2, ImmutableArray<Position> item3) : base(5) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(Statement o) => o is Repeat x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Statement has no nested Identifier class, so Identifier in For is the namespace-level type.
    /// For has six fields: an identifier, two expressions around a bool, a body statement and
    /// positions. The bool is compared and hashed like every other field.
    /// </summary>
    public static Statement NewFor(Identifier item1, Expression item2, bool item3, Expression item4, Statement item5, ImmutableArray<Position> item6) => new For(item1, item2, item3, item4, item5, item6);
    [Serializable] public class For : Statement
    {
        internal readonly Identifier item1; internal readonly Expression item2; internal readonly bool item3; internal readonly Expression item4; internal readonly Statement item5; internal readonly ImmutableArray<Position> item6;
        public Identifier Item1 => this.item1; public Expression Item2 => this.item2; public bool Item3 => this.item3; public Expression Item4 => this.item4; public Statement Item5 => this.item5; public ImmutableArray<Position> Item6 => this.item6;
        internal For(Identifier item1, Expression item2, bool item3, Expression item4, Statement item5, ImmutableArray<Position> item6) : base(6) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; this.item6 = item6; }
        internal override bool FieldsEqual(Statement o) => o is For x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5) && SyntaxEquality.Eq(item6, x.item6);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); h.Add(SyntaxEquality.H(item6)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Foreach has an Identifier, one expression, a body statement and positions: four fields,
    /// where For has six.
    /// </summary>
    public static Statement NewForeach(Identifier item1, Expression item2, Statement item3, ImmutableArray<Position> item4) => new Foreach(item1, item2, item3, item4);
    [Serializable] public class Foreach : Statement
    {
        internal readonly Identifier item1; internal readonly Expression item2; internal readonly Statement item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Expression Item2 => this.item2; public Statement Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Foreach(Identifier item1, Expression item2, Statement item3, ImmutableArray<Position> item4) : base(7) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(Statement o) => o is Foreach x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// With has the same field types as While, an expression, a statement and positions; tags 8 and
    /// 4 keep the two apart.
    /// </summary>
    public static Statement NewWith(Expression item1, Statement item2, ImmutableArray<Position> item3) => new With(item1, item2, item3);
    [Serializable] public class With : Statement
    {
        internal readonly Expression item1; internal readonly Statement item2; internal readonly ImmutableArray<Position> item3;
        public Expression Item1 => this.item1; public Statement Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal With(Expression item1, Statement item2, ImmutableArray<Position> item3) : base(8) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(Statement o) => o is With x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// item1 is an FSharpOption and is null when the Exit carries no expression, so readers must
    /// test it before using .Value.
    /// </summary>
    public static Statement NewExit(FSharpOption<Expression> item1, ImmutableArray<Position> item2) => new Exit(item1, item2);
    [Serializable] public class Exit : Statement
    {
        internal readonly FSharpOption<Expression> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpOption<Expression> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal Exit(FSharpOption<Expression> item1, ImmutableArray<Position> item2) : base(9) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Statement o) => o is Exit x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Statement.Call wraps an Expression with tag 10 and is a separate class from Expression.Call
    /// with tag 9. Inside Statement, the name Call refers to this class.
    /// </summary>
    public static Statement NewCall(Expression item1, ImmutableArray<Position> item2) => new Call(item1, item2);
    [Serializable] public class Call : Statement
    {
        internal readonly Expression item1; internal readonly ImmutableArray<Position> item2;
        public Expression Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal Call(Expression item1, ImmutableArray<Position> item2) : base(10) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Statement o) => o is Call x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Block keeps its statements in an FSharpList in order. An empty list still makes a valid
    /// Block, and it is distinct from ExpressionEmpty, which is an Expression.
    /// </summary>
    public static Statement NewBlock(FSharpList<Statement> item1, ImmutableArray<Position> item2) => new Block(item1, item2);
    [Serializable] public class Block : Statement
    {
        internal readonly FSharpList<Statement> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpList<Statement> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal Block(FSharpList<Statement> item1, ImmutableArray<Position> item2) : base(11) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(Statement o) => o is Block x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
}

// One branch of a case statement: its values and statement.
[Serializable]
public sealed class CaseBranch : IEquatable<CaseBranch>
{
    /// <summary>
    /// CaseBranch is a sealed record-like class with a public constructor and no tag. Its identity
    /// is its three fields alone.
    /// </summary>
    internal readonly FSharpList<Expression> values; internal readonly Statement statement; internal readonly ImmutableArray<Position> positions;
    public FSharpList<Expression> Values => this.values; public Statement Statement => this.statement; public ImmutableArray<Position> Positions => this.positions;
    public CaseBranch(FSharpList<Expression> values, Statement statement, ImmutableArray<Position> positions) { this.values = values; this.statement = statement; this.positions = positions; }
    /// <summary>
    /// Equals(CaseBranch) returns false for null and otherwise compares all three fields in order.
    /// Equals(object) routes through it, so both overloads always agree.
    /// </summary>
    public bool Equals(CaseBranch o) => o is not null && SyntaxEquality.Eq(values, o.values) && SyntaxEquality.Eq(statement, o.statement) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is CaseBranch o && Equals(o);
    /// <summary>
    /// The hash feeds the same three fields in the same order Equals compares them, which keeps
    /// equal branches on equal hashes within one process.
    /// </summary>
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(values)); h.Add(SyntaxEquality.H(statement)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A field condition of a table relation, filter or link: Field = CONST/FILTER/FIELD(...).
[Serializable]
public sealed class Condition : IEquatable<Condition>
{
    /// <summary>
    /// The property named Expression, of type ConditionExpression, hides the Expression type by
    /// simple name inside Condition. Code added to this class that needs the syntax type must
    /// qualify it.
    /// </summary>
    internal readonly Identifier field; internal readonly ConditionExpression expression;
    public Identifier Field => this.field; public ConditionExpression Expression => this.expression;
    public Condition(Identifier field, ConditionExpression expression) { this.field = field; this.expression = expression; }
    /// <summary>
    /// A Condition equals another only when both the field identifier and the right-hand side
    /// match; null gives false.
    /// </summary>
    public bool Equals(Condition o) => o is not null && SyntaxEquality.Eq(field, o.field) && SyntaxEquality.Eq(expression, o.expression);
    public override bool Equals(object obj) => obj is Condition o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(field)); h.Add(SyntaxEquality.H(expression)); return h.ToHashCode(); }
}

// The right-hand side of a condition.
[Serializable]
public partial class ConditionExpression
{
    /// <summary>
    /// CONST, FILTER, FIELD and DataItemField take tags 0 to 3, matching their constructors below.
    /// </summary>
    public static class Tags { public const int CONST = 0; public const int FILTER = 1; public const int FIELD = 2; public const int DataItemField = 3; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal ConditionExpression(int tag) { _tag = tag; }
    public override bool Equals(object obj) => obj is ConditionExpression u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(ConditionExpression o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// CONST wraps one Expression, so any expression shape is accepted as a constant by this
    /// factory.
    /// </summary>
    public static ConditionExpression NewCONST(Expression item) => new CONST(item);
    [Serializable] public class CONST : ConditionExpression
    {
        internal readonly Expression item;
        public Expression Item => this.item;
        internal CONST(Expression item) : base(0) { this.item = item; }
        internal override bool FieldsEqual(ConditionExpression o) => o is CONST x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// FILTER wraps a FilterExpression tree rather than a plain Expression, so the comparisons
    /// inside the filter stay structured.
    /// </summary>
    public static ConditionExpression NewFILTER(FilterExpression item) => new FILTER(item);
    [Serializable] public class FILTER : ConditionExpression
    {
        internal readonly FilterExpression item;
        public FilterExpression Item => this.item;
        internal FILTER(FilterExpression item) : base(1) { this.item = item; }
        internal override bool FieldsEqual(ConditionExpression o) => o is FILTER x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// item2 is an FSharpOption&lt;FieldFilterExpressionExtra&gt;, and it is null when there is no
    /// extra. That null is a different value from an extra whose two flags are both false.
    /// </summary>
    public static ConditionExpression NewFIELD(Identifier item1, FSharpOption<FieldFilterExpressionExtra> item2) => new FIELD(item1, item2);
    [Serializable] public class FIELD : ConditionExpression
    {
        internal readonly Identifier item1; internal readonly FSharpOption<FieldFilterExpressionExtra> item2;
        public Identifier Item1 => this.item1; public FSharpOption<FieldFilterExpressionExtra> Item2 => this.item2;
        internal FIELD(Identifier item1, FSharpOption<FieldFilterExpressionExtra> item2) : base(2) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(ConditionExpression o) => o is FIELD x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// DataItemField stores two identifiers in order, so swapping them gives a different, unequal
    /// condition.
    /// </summary>
    public static ConditionExpression NewDataItemField(Identifier item1, Identifier item2) => new DataItemField(item1, item2);
    [Serializable] public class DataItemField : ConditionExpression
    {
        internal readonly Identifier item1; internal readonly Identifier item2;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2;
        internal DataItemField(Identifier item1, Identifier item2) : base(3) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(ConditionExpression o) => o is DataItemField x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
}

// A filter expression inside FILTER(...).
[Serializable]
public partial class FilterExpression
{
    /// <summary>
    /// The six filter kinds take tags 0 to 5 in the order they are declared below.
    /// </summary>
    public static class Tags { public const int UnaryFilterExpression = 0; public const int CompositeBinaryFilterExpression = 1; public const int SimpleBinaryFilterExpression = 2; public const int RangeFromFilterExpression = 3; public const int AtomicFilterExpression = 4; public const int ParenthesizedFilterExpression = 5; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal FilterExpression(int tag) { _tag = tag; }
    public override bool Equals(object obj) => obj is FilterExpression u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(FilterExpression o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// The unary operator is kept as a string, not as a UnaryOperator, so its spelling is whatever
    /// the producer stored. Equality compares that string as it stands.
    /// </summary>
    public static FilterExpression NewUnaryFilterExpression(string item1, Expression item2) => new UnaryFilterExpression(item1, item2);
    [Serializable] public class UnaryFilterExpression : FilterExpression
    {
        internal readonly string item1; internal readonly Expression item2;
        public string Item1 => this.item1; public Expression Item2 => this.item2;
        internal UnaryFilterExpression(string item1, Expression item2) : base(0) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(FilterExpression o) => o is UnaryFilterExpression x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// The composite form joins two FilterExpression subtrees with an operator string, so it nests.
    /// The simple form below joins two plain Expressions.
    /// </summary>
    public static FilterExpression NewCompositeBinaryFilterExpression(FilterExpression item1, string item2, FilterExpression item3) => new CompositeBinaryFilterExpression(item1, item2, item3);
    [Serializable] public class CompositeBinaryFilterExpression : FilterExpression
    {
        internal readonly FilterExpression item1; internal readonly string item2; internal readonly FilterExpression item3;
        public FilterExpression Item1 => this.item1; public string Item2 => this.item2; public FilterExpression Item3 => this.item3;
        internal CompositeBinaryFilterExpression(FilterExpression item1, string item2, FilterExpression item3) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(FilterExpression o) => o is CompositeBinaryFilterExpression x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// SimpleBinaryFilterExpression has an expression, an operator string and an expression. Its
    /// leaves are Expressions, so it cannot hold nested filters.
    /// </summary>
    public static FilterExpression NewSimpleBinaryFilterExpression(Expression item1, string item2, Expression item3) => new SimpleBinaryFilterExpression(item1, item2, item3);
    [Serializable] public class SimpleBinaryFilterExpression : FilterExpression
    {
        internal readonly Expression item1; internal readonly string item2; internal readonly Expression item3;
        public Expression Item1 => this.item1; public string Item2 => this.item2; public Expression Item3 => this.item3;
        internal SimpleBinaryFilterExpression(Expression item1, string item2, Expression item3) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(FilterExpression o) => o is SimpleBinaryFilterExpression x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// RangeFromFilterExpression has a single expression and tag 3. It cannot equal an
    /// AtomicFilterExpression over the same expression, whose tag is 4.
    /// </summary>
    public static FilterExpression NewRangeFromFilterExpression(Expression item) => new RangeFromFilterExpression(item);
    [Serializable] public class RangeFromFilterExpression : FilterExpression
    {
        internal readonly Expression item;
        public Expression Item => this.item;
        internal RangeFromFilterExpression(Expression item) : base(3) { this.item = item; }
        internal override bool FieldsEqual(FilterExpression o) => o is RangeFromFilterExpression x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static FilterExpression NewAtomicFilterExpression(Expression item) => new AtomicFilterExpression(item);
    [Serializable] public class AtomicFilterExpression : FilterExpression
    {
        internal readonly Expression item;
        public Expression Item => this.item;
        internal AtomicFilterExpression(Expression item) : base(4) { this.item = item; }
        internal override bool FieldsEqual(FilterExpression o) => o is AtomicFilterExpression x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Parentheses are kept as a node of their own. Wrapping an atomic X gives tag 5 around tag 4,
    /// so (X) and X are different trees and compare unequal.
    /// </summary>
    public static FilterExpression NewParenthesizedFilterExpression(FilterExpression item) => new ParenthesizedFilterExpression(item);
    [Serializable] public class ParenthesizedFilterExpression : FilterExpression
    {
        internal readonly FilterExpression item;
        public FilterExpression Item => this.item;
        internal ParenthesizedFilterExpression(FilterExpression item) : base(5) { this.item = item; }
        internal override bool FieldsEqual(FilterExpression o) => o is ParenthesizedFilterExpression x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
}

// The UPPERLIMIT / FILTER wrappers of a FIELD(...) condition.
[Serializable]
public sealed class FieldFilterExpressionExtra : IEquatable<FieldFilterExpressionExtra>
{
    /// <summary>
    /// The two flags give four combinations, and each one takes part in equality and hashing.
    /// </summary>
    internal readonly bool upperLimit; internal readonly bool filter;
    public bool UpperLimit => this.upperLimit; public bool Filter => this.filter;
    public FieldFilterExpressionExtra(bool upperLimit, bool filter) { this.upperLimit = upperLimit; this.filter = filter; }
    public bool Equals(FieldFilterExpressionExtra o) => o is not null && SyntaxEquality.Eq(upperLimit, o.upperLimit) && SyntaxEquality.Eq(filter, o.filter);
    public override bool Equals(object obj) => obj is FieldFilterExpressionExtra o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(upperLimit)); h.Add(SyntaxEquality.H(filter)); return h.ToHashCode(); }
}

// One table relation clause: conditions, related table(.field), where-conditions.
[Serializable]
public sealed class TableRelation : IEquatable<TableRelation>
{
    /// <summary>
    /// Both condition lists and the name go into equality and hashing in field order. Two relations
    /// with their if and where lists swapped compare unequal, and they generally hash differently.
    /// </summary>
    internal readonly FSharpList<Condition> ifConditions; internal readonly QualifiedName name; internal readonly FSharpList<Condition> whereConditions;
    public FSharpList<Condition> IfConditions => this.ifConditions; public QualifiedName Name => this.name; public FSharpList<Condition> WhereConditions => this.whereConditions;
    public TableRelation(FSharpList<Condition> ifConditions, QualifiedName name, FSharpList<Condition> whereConditions) { this.ifConditions = ifConditions; this.name = name; this.whereConditions = whereConditions; }
    public bool Equals(TableRelation o) => o is not null && SyntaxEquality.Eq(ifConditions, o.ifConditions) && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(whereConditions, o.whereConditions);
    public override bool Equals(object obj) => obj is TableRelation o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(ifConditions)); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(whereConditions)); return h.ToHashCode(); }
}
