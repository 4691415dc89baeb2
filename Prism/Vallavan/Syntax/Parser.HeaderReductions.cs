/*
 * Semantic actions for an FsYacc-style LR parser, each a stateless FSharpFunc singleton that reads
 * right-hand-side values by 1-based index through IParseState.GetInput and returns a boxed result.
 * Header actions read a keyword, an optional ordinal, an Identifier and an optional base Reference
 * or implements list, call ParserHelper.SetCompilationUnitOffset, then pack these with the start
 * position of symbol 1 into a Tuple. Object actions unbox that tuple from their symbol 1 and a
 * body tuple from symbol 3, take an end position from symbol 4, and build an AlObject, so tuple
 * types must match exactly between producer and consumer.
 */
using System;
using System.Runtime.CompilerServices;
using FSharp.Text.Lexing;
using FSharp.Text.Parsing;
using Microsoft.FSharp.Core;
// using Syntax;
// using AlParser.Common;
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Quotations;
using System.Diagnostics;
using Microsoft.FSharp.Reflection;

#nullable enable

#pragma warning disable CS8618
namespace Vallavan.Syntax;

public static partial class Parser
{
    /// <summary>
    /// Maps one parsed Reference to an ObjectReference whose kind is ObjectType.Implicit;
    /// ImplementsReduction passes it to ListModule.Map so each entry of an implements list is
    /// wrapped the same way.
    /// </summary>
    [Serializable]
    internal sealed class ImplementsReferenceMapper : FSharpFunc<Reference, ObjectReference>
    {
        /// <summary>
        /// Internal parameterless constructor; the static constructor below creates the single
        /// instance, and DebuggerNonUserCode lets the debugger step over it.
        /// </summary>
        [DebuggerNonUserCode]
        internal ImplementsReferenceMapper() { }

        /// <summary>
        /// Allocates a new ObjectReference per call, pairing the fixed Implicit kind with r.
        /// </summary>
        public override ObjectReference Invoke(Reference r) { return new ObjectReference(ObjectType.Implicit, r); }

        /// <summary>
        /// Shared instance handed to ListModule.Map; being readonly, it is set once by the static
        /// constructor and reused for every implements list.
        /// </summary>
        internal static readonly Parser.ImplementsReferenceMapper Instance;

        /// <summary>
        /// The runtime runs this type initializer once, before Instance is first read, so callers
        /// never see Instance unset.
        /// </summary>
        static ImplementsReferenceMapper() =>
            Parser.ImplementsReferenceMapper.Instance = new Parser.ImplementsReferenceMapper();
    }

    /// <summary>
    /// Reduction for an implements clause: symbol 1 is the keyword and symbol 2 the list of
    /// References it names; the result is a boxed FSharpList&lt;ObjectReference&gt;, the same type
    /// NumberedImplementingHeaderReduction unboxes from its symbol 4.
    /// </summary>
    [Serializable]
    internal sealed class ImplementsReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal ImplementsReduction() { }

        /// <summary>
        /// Reads its inputs by 1-based right-hand-side index and returns the result boxed as
        /// object, the signature every action in this class shares.
        /// </summary>
        public override object Invoke(IParseState parseState)
        {
            // The keyword token arrives as a string; casting it checks the symbol type, but its
            // text does not enter the result.
            string str = (string)parseState.GetInput(1);
            // UnboxGeneric recovers the typed F# list from the boxed symbol value; a value of
            // another type makes this throw instead of yielding a wrong list.
            FSharpList<Reference> objectList = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<FSharpList<Reference>>(parseState.GetInput(2));
            // List.map keeps order and length: references [A; B] become [ObjectReference(Implicit,
            // A); ObjectReference(Implicit, B)], and an empty list stays empty.
            return (object)ListModule.Map<Reference, ObjectReference>((FSharpFunc<Reference, ObjectReference>)ImplementsReferenceMapper.Instance, objectList);
        }

        /// <summary>
        /// Single shared action; the parser can invoke this one object for every reduction of the
        /// rule, since Invoke keeps no state of its own.
        /// </summary>
        internal static readonly Parser.ImplementsReduction Instance;

        static ImplementsReduction() =>
            Parser.ImplementsReduction.Instance = new Parser.ImplementsReduction();
    }

    /// <summary>
    /// Reduction for an absent implements clause: it reads no symbols and returns the empty
    /// FSharpList&lt;ObjectReference&gt;, so a consumer unboxing that list type gets the same type
    /// whether or not a clause was written.
    /// </summary>
    [Serializable]
    internal sealed class EmptyImplementsReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal EmptyImplementsReduction() { }

        /// <summary>
        /// No symbol value is touched, so this works for an empty right-hand side.
        /// </summary>
        public override object Invoke(IParseState parseState) => (object)FSharpList<ObjectReference>.Empty;

        internal static readonly Parser.EmptyImplementsReduction Instance;

        static EmptyImplementsReduction() =>
            Parser.EmptyImplementsReduction.Instance = new Parser.EmptyImplementsReduction();
    }

    /// <summary>
    /// Twin of ImplementsReferenceMapper: each extends Reference is also tagged
    /// ObjectType.Implicit, not a specific object kind.
    /// </summary>
    [Serializable]
    internal sealed class ExtendsReferenceMapper : FSharpFunc<Reference, ObjectReference>
    {
        [DebuggerNonUserCode]
        internal ExtendsReferenceMapper() { }

        public override ObjectReference Invoke(Reference r) { return new ObjectReference(ObjectType.Implicit, r); }

        internal static readonly Parser.ExtendsReferenceMapper Instance;

        static ExtendsReferenceMapper() =>
            Parser.ExtendsReferenceMapper.Instance = new Parser.ExtendsReferenceMapper();
    }

    /// <summary>
    /// Reduction for an extends clause with the same layout as ImplementsReduction: symbol 1 is the
    /// keyword, symbol 2 the Reference list, and the result is a boxed
    /// FSharpList&lt;ObjectReference&gt; mapped through ExtendsReferenceMapper.
    /// </summary>
    [Serializable]
    internal sealed class ExtendsReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal ExtendsReduction() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            FSharpList<Reference> objectList = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<FSharpList<Reference>>(parseState.GetInput(2));
            // The boxed result's static type is FSharpList<ObjectReference>; any rule that unboxes
            // this value must ask for exactly that type.
            return (object)ListModule.Map<Reference, ObjectReference>((FSharpFunc<Reference, ObjectReference>)ExtendsReferenceMapper.Instance, objectList);
        }

        internal static readonly Parser.ExtendsReduction Instance;

        static ExtendsReduction() =>
            Parser.ExtendsReduction.Instance = new Parser.ExtendsReduction();
    }

    /// <summary>
    /// Header reduction for a numbered object: symbols are keyword, ordinal and Identifier; the
    /// result Tuple&lt;int, Identifier, Position&gt; is what TableReduction and PageReduction unbox
    /// from their symbol 1, so its element order and types must stay in step with them.
    /// </summary>
    [Serializable]
    internal sealed class NumberedHeaderReduction1 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedHeaderReduction1() { }

        /// <summary>
        /// The same three steps run in every header action here: read the symbols, set the
        /// compilation unit offset, take the start position of symbol 1.
        /// </summary>
        public override object Invoke(IParseState parseState)
        {
            // Symbol 1 is the keyword; only its position, not its text, goes into the result.
            string str = (string)parseState.GetInput(1);
            // Unboxing to int requires the symbol to hold a boxed int; a boxed long throws
            // InvalidCastException and a null throws NullReferenceException.
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            // Kept ahead of TokenPosition.OfAbsolute, the same order used in every header
            // reduction here, so the position below is taken after this call has run on the parse
            // state.
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            // Symbol 1 with the FirstTokenAbsolute selector gives the start position; object
            // reductions later pair it with an end position to form the object's span.
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            // Ordinal first, then identifier, then start position: TableReduction and
            // PageReduction read them back as Item1, Item2 and Item3.
            return (object)new Tuple<int, Identifier, Position>(ordinal, identifier, next);
        }

        /// <summary>
        /// Stateless, so one instance serves every parse; all per-reduction data comes from the
        /// IParseState argument.
        /// </summary>
        internal static readonly Parser.NumberedHeaderReduction1 Instance;

        static NumberedHeaderReduction1() =>
            Parser.NumberedHeaderReduction1.Instance = new Parser.NumberedHeaderReduction1();
    }

    /// <summary>
    /// Header reduction for a numbered extension: keyword, ordinal, Identifier, a second keyword
    /// and the extended Reference at symbols 1 to 5; it returns Tuple&lt;int, Identifier,
    /// Reference, Position&gt;, the shape TableExtensionReduction and PageExtensionReduction unbox.
    /// </summary>
    [Serializable]
    internal sealed class NumberedExtensionHeaderReduction1 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedExtensionHeaderReduction1() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            string str1 = (string)parseState.GetInput(4);
            // The base object's Reference sits at symbol 5, after the second keyword at symbol 4;
            // only the Reference enters the result.
            Reference reference = (Reference)parseState.GetInput(5);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            // The Reference sits between identifier and position, so consumers read the start
            // position as Item4, not Item3.
            return (object)new Tuple<int, Identifier, Reference, Position>(ordinal, identifier, reference, next);
        }

        internal static readonly Parser.NumberedExtensionHeaderReduction1 Instance;

        static NumberedExtensionHeaderReduction1() =>
            Parser.NumberedExtensionHeaderReduction1.Instance = new Parser.NumberedExtensionHeaderReduction1();
    }

    /// <summary>
    /// Header reduction for an extension without an ordinal: symbols are keyword, Identifier,
    /// second keyword and Reference, each one place earlier than in the numbered form, and the
    /// result is Tuple&lt;Identifier, Reference, Position&gt;.
    /// </summary>
    [Serializable]
    internal sealed class UnnumberedExtensionHeaderReduction1 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal UnnumberedExtensionHeaderReduction1() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            Identifier identifier = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(2));
            string str2 = (string)parseState.GetInput(3);
            // With no ordinal, the Reference is at symbol 4 rather than 5.
            Reference reference = (Reference)parseState.GetInput(4);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<Identifier, Reference, Position>(identifier, reference, next);
        }

        internal static readonly Parser.UnnumberedExtensionHeaderReduction1 Instance;

        static UnnumberedExtensionHeaderReduction1() =>
            Parser.UnnumberedExtensionHeaderReduction1.Instance = new Parser.UnnumberedExtensionHeaderReduction1();
    }

    /// <summary>
    /// Same body and result shape as NumberedHeaderReduction1; a change to one tuple layout has to
    /// be repeated in each copy that feeds the same consumers.
    /// </summary>
    [Serializable]
    internal sealed class NumberedHeaderReduction2 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedHeaderReduction2() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Position>(ordinal, identifier, next);
        }

        internal static readonly Parser.NumberedHeaderReduction2 Instance;

        static NumberedHeaderReduction2() =>
            Parser.NumberedHeaderReduction2.Instance = new Parser.NumberedHeaderReduction2();
    }

    /// <summary>
    /// Same body as NumberedExtensionHeaderReduction1, producing Tuple&lt;int, Identifier,
    /// Reference, Position&gt; from symbols 1 to 5.
    /// </summary>
    [Serializable]
    internal sealed class NumberedExtensionHeaderReduction2 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedExtensionHeaderReduction2() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            string str2 = (string)parseState.GetInput(4);
            Reference reference = (Reference)parseState.GetInput(5);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Reference, Position>(ordinal, identifier, reference, next);
        }

        internal static readonly Parser.NumberedExtensionHeaderReduction2 Instance;

        static NumberedExtensionHeaderReduction2() =>
            Parser.NumberedExtensionHeaderReduction2.Instance = new Parser.NumberedExtensionHeaderReduction2();
    }

    /// <summary>
    /// Another copy of the numbered header action: keyword, ordinal and Identifier in,
    /// Tuple&lt;int, Identifier, Position&gt; out.
    /// </summary>
    [Serializable]
    internal sealed class NumberedHeaderReduction3 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedHeaderReduction3() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Position>(ordinal, identifier, next);
        }

        internal static readonly Parser.NumberedHeaderReduction3 Instance;

        static NumberedHeaderReduction3() =>
            Parser.NumberedHeaderReduction3.Instance = new Parser.NumberedHeaderReduction3();
    }

    /// <summary>
    /// Identical to NumberedHeaderReduction1 in inputs, call order and result type.
    /// </summary>
    [Serializable]
    internal sealed class NumberedHeaderReduction4 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedHeaderReduction4() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Position>(ordinal, identifier, next);
        }

        internal static readonly Parser.NumberedHeaderReduction4 Instance;

        static NumberedHeaderReduction4() =>
            Parser.NumberedHeaderReduction4.Instance = new Parser.NumberedHeaderReduction4();
    }

    /// <summary>
    /// Header reduction for a numbered object with an implements list at symbol 4; the result
    /// Tuple&lt;int, Identifier, FSharpList&lt;ObjectReference&gt;, Position&gt; is the shape
    /// CodeunitReduction unboxes.
    /// </summary>
    [Serializable]
    internal sealed class NumberedImplementingHeaderReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedImplementingHeaderReduction() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            // Symbol 4 must already hold an FSharpList<ObjectReference>, the type both
            // ImplementsReduction and EmptyImplementsReduction box.
            FSharpList<ObjectReference> implements = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<FSharpList<ObjectReference>>(parseState.GetInput(4));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            // The list is placed third, so CodeunitReduction takes the start position from Item4.
            return (object)new Tuple<int, Identifier, FSharpList<ObjectReference>, Position>(ordinal, identifier, implements, next);
        }

        internal static readonly Parser.NumberedImplementingHeaderReduction Instance;

        static NumberedImplementingHeaderReduction() =>
            Parser.NumberedImplementingHeaderReduction.Instance = new Parser.NumberedImplementingHeaderReduction();
    }

    /// <summary>
    /// Same inputs and output as NumberedExtensionHeaderReduction1.
    /// </summary>
    [Serializable]
    internal sealed class NumberedExtensionHeaderReduction3 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedExtensionHeaderReduction3() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            string str2 = (string)parseState.GetInput(4);
            Reference reference = (Reference)parseState.GetInput(5);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Reference, Position>(ordinal, identifier, reference, next);
        }

        internal static readonly Parser.NumberedExtensionHeaderReduction3 Instance;

        static NumberedExtensionHeaderReduction3() =>
            Parser.NumberedExtensionHeaderReduction3.Instance = new Parser.NumberedExtensionHeaderReduction3();
    }

    /// <summary>
    /// Header reduction for an object without an ordinal: keyword at symbol 1, Identifier at symbol
    /// 2, returning Tuple&lt;Identifier, Position&gt;.
    /// </summary>
    [Serializable]
    internal sealed class UnnumberedHeaderReduction1 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal UnnumberedHeaderReduction1() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(2));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            // No ordinal is stored, so a consumer of this tuple finds the start position at Item2.
            return (object)new Tuple<Identifier, Position>(identifier, next);
        }

        internal static readonly Parser.UnnumberedHeaderReduction1 Instance;

        static UnnumberedHeaderReduction1() =>
            Parser.UnnumberedHeaderReduction1.Instance = new Parser.UnnumberedHeaderReduction1();
    }

    /// <summary>
    /// Same as UnnumberedExtensionHeaderReduction1: keyword, Identifier, keyword and Reference in,
    /// Tuple&lt;Identifier, Reference, Position&gt; out.
    /// </summary>
    [Serializable]
    internal sealed class UnnumberedExtensionHeaderReduction2 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal UnnumberedExtensionHeaderReduction2() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(2));
            string str2 = (string)parseState.GetInput(3);
            Reference reference = (Reference)parseState.GetInput(4);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<Identifier, Reference, Position>(identifier, reference, next);
        }

        internal static readonly Parser.UnnumberedExtensionHeaderReduction2 Instance;

        static UnnumberedExtensionHeaderReduction2() =>
            Parser.UnnumberedExtensionHeaderReduction2.Instance = new Parser.UnnumberedExtensionHeaderReduction2();
    }

    /// <summary>
    /// Same body as NumberedHeaderReduction1.
    /// </summary>
    [Serializable]
    internal sealed class NumberedHeaderReduction5 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedHeaderReduction5() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Position>(ordinal, identifier, next);
        }

        internal static readonly Parser.NumberedHeaderReduction5 Instance;

        static NumberedHeaderReduction5() =>
            Parser.NumberedHeaderReduction5.Instance = new Parser.NumberedHeaderReduction5();
    }

    /// <summary>
    /// Same body as NumberedExtensionHeaderReduction1.
    /// </summary>
    [Serializable]
    internal sealed class NumberedExtensionHeaderReduction4 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal NumberedExtensionHeaderReduction4() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            int ordinal = (int)parseState.GetInput(2);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(3));
            string str2 = (string)parseState.GetInput(4);
            Reference reference = (Reference)parseState.GetInput(5);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<int, Identifier, Reference, Position>(ordinal, identifier, reference, next);
        }

        internal static readonly Parser.NumberedExtensionHeaderReduction4 Instance;

        static NumberedExtensionHeaderReduction4() =>
            Parser.NumberedExtensionHeaderReduction4.Instance = new Parser.NumberedExtensionHeaderReduction4();
    }

    /// <summary>
    /// Same body as UnnumberedHeaderReduction1.
    /// </summary>
    [Serializable]
    internal sealed class UnnumberedHeaderReduction2 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal UnnumberedHeaderReduction2() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(2));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<Identifier, Position>(identifier, next);
        }

        internal static readonly Parser.UnnumberedHeaderReduction2 Instance;

        static UnnumberedHeaderReduction2() =>
            Parser.UnnumberedHeaderReduction2.Instance = new Parser.UnnumberedHeaderReduction2();
    }

    /// <summary>
    /// Same body as UnnumberedHeaderReduction1.
    /// </summary>
    [Serializable]
    internal sealed class UnnumberedHeaderReduction3 : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal UnnumberedHeaderReduction3() { }

        public override object Invoke(IParseState parseState)
        {
            string str1 = (string)parseState.GetInput(1);
            Identifier identifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Identifier>(parseState.GetInput(2));
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
            return (object)new Tuple<Identifier, Position>(identifier, next);
        }

        internal static readonly Parser.UnnumberedHeaderReduction3 Instance;

        static UnnumberedHeaderReduction3() =>
            Parser.UnnumberedHeaderReduction3.Instance = new Parser.UnnumberedHeaderReduction3();
    }

    /// <summary>
    /// Reduction that keeps only where its single keyword symbol starts: it sets the compilation
    /// unit offset, then returns the Position of symbol 1 boxed on its own, with no tuple around
    /// it.
    /// </summary>
    [Serializable]
    internal sealed class KeywordPositionReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal KeywordPositionReduction() { }

        public override object Invoke(IParseState parseState)
        {
            string str = (string)parseState.GetInput(1);
            global::ParserHelper.SetCompilationUnitOffset(parseState);
            // Uses the same FirstTokenAbsolute selector as the header reductions, so the value is
            // a start position.
            return (object)global::ParserHelper.TokenPosition.OfAbsolute(1, "FirstTokenAbsolute", parseState);
        }

        internal static readonly Parser.KeywordPositionReduction Instance;

        static KeywordPositionReduction() =>
            Parser.KeywordPositionReduction.Instance = new Parser.KeywordPositionReduction();
    }

    /// <summary>
    /// Builds a table object from a numbered header tuple at symbol 1 and a body tuple at symbol 3;
    /// symbol 4 only supplies the end position, and symbol 2 is not read.
    /// </summary>
    [Serializable]
    internal sealed class TableReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal TableReduction() { }

        public override object Invoke(IParseState parseState)
        {
            // Must match the Tuple<int, Identifier, Position> boxed by the numbered header
            // reductions; a header of any other shape at symbol 1 makes UnboxGeneric throw.
            var t1 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<int, Identifier, Position>>(parseState.GetInput(1));
            // The body tuple is passed to AlObject.NewTable whole; its last element groups
            // variable, procedure and event declarations with an ImmutableArray of positions.
            Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> t3 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>>>(parseState.GetInput(3));
            Position item3 = t1.Item3;
            int ordinal = t1.Item1;
            Identifier identifier = t1.Item2;
            // No SetCompilationUnitOffset call here: the LR parser reduces the header at symbol 1
            // before this rule, so that header's call has already run when this end position is
            // taken.
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(4, "LastTokenAbsolute", parseState);
            // Only identifier.Name is kept, and the span runs from the header's start position to
            // the LastTokenAbsolute position of symbol 4.
            return (object)AlObject.NewTable(ordinal, identifier.Name, t3, AlPositions.Of(item3, next));
        }

        internal static readonly Parser.TableReduction Instance;

        static TableReduction() =>
            Parser.TableReduction.Instance = new Parser.TableReduction();
    }

    /// <summary>
    /// Builds a table extension from a numbered extension header at symbol 1 and a body tuple at
    /// symbol 3, with the same body shape TableReduction uses.
    /// </summary>
    [Serializable]
    internal sealed class TableExtensionReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal TableExtensionReduction() { }

        public override object Invoke(IParseState parseState)
        {
            var t1 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<int, Identifier, Reference, Position>>(parseState.GetInput(1));
            Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> t3 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>>>(parseState.GetInput(3));
            Reference item3 = t1.Item3;
            Position item4 = t1.Item4;
            int ordinal = t1.Item1;
            Identifier identifier = t1.Item2;
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(4, "LastTokenAbsolute", parseState);
            // The extended Reference is wrapped as ObjectType.Record here, while
            // PageExtensionReduction uses ObjectType.Page; the start position comes from Item4
            // because Item3 holds the Reference.
            return (object)AlObject.NewTableExtension(ordinal, identifier.Name, new ObjectReference(ObjectType.Record, item3), t3, AlPositions.Of(item4, next));
        }

        internal static readonly Parser.TableExtensionReduction Instance;

        static TableExtensionReduction() =>
            Parser.TableExtensionReduction.Instance = new Parser.TableExtensionReduction();
    }

    /// <summary>
    /// Builds a codeunit from a numbered header carrying an implements list; its body tuple at
    /// symbol 3 holds a Property and the declarations tuple, without fields or keys.
    /// </summary>
    [Serializable]
    internal sealed class CodeunitReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal CodeunitReduction() { }

        public override object Invoke(IParseState parseState)
        {
            var t1 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<int, Identifier, FSharpList<ObjectReference>, Position>>(parseState.GetInput(1));
            Tuple<Property, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> t3 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Property, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>>>(parseState.GetInput(3));
            // Item4, not Item3, is the start position in this header shape, since Item3 is the
            // implements list.
            Position item3 = t1.Item4;
            int ordinal = t1.Item1;
            FSharpList<ObjectReference> implements = t1.Item3;
            Identifier identifier = t1.Item2;
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(4, "LastTokenAbsolute", parseState);
            // The implements list goes through unchanged, so an empty list yields a codeunit with
            // no implemented references.
            return (object)AlObject.NewCodeunit(ordinal, identifier.Name, implements, t3, AlPositions.Of(item3, next));
        }

        internal static readonly Parser.CodeunitReduction Instance;

        static CodeunitReduction() =>
            Parser.CodeunitReduction.Instance = new Parser.CodeunitReduction();
    }

    /// <summary>
    /// Builds an interface from an unnumbered header whose Item2 is an ObjectReference list, and a
    /// body of a Property plus a ProcedureDeclaration; no ordinal is passed to NewInterface.
    /// </summary>
    [Serializable]
    internal sealed class InterfaceReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal InterfaceReduction() { }

        public override object Invoke(IParseState parseState)
        {
            var t1 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Identifier, FSharpList<ObjectReference>, Position>>(parseState.GetInput(1));
            Tuple<Property, ProcedureDeclaration> t3 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Property, ProcedureDeclaration>>(parseState.GetInput(3));
            // In this header shape Item3 is the start position, Item1 the Identifier and Item2 the
            // reference list.
            Position item3 = t1.Item3;
            Identifier item1 = t1.Item1;
            FSharpList<ObjectReference> item2 = t1.Item2;
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(4, "LastTokenAbsolute", parseState);
            return (object)AlObject.NewInterface(item1.Name, item2, t3, AlPositions.Of(item3, next));
        }

        internal static readonly Parser.InterfaceReduction Instance;

        static InterfaceReduction() =>
            Parser.InterfaceReduction.Instance = new Parser.InterfaceReduction();
    }

    /// <summary>
    /// Builds a page from a numbered header and a body whose layout, actions and views sections
    /// each arrive as an FSharpOption.
    /// </summary>
    [Serializable]
    internal sealed class PageReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal PageReduction() { }

        public override object Invoke(IParseState parseState)
        {
            var t1 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<int, Identifier, Position>>(parseState.GetInput(1));
            Tuple<Property, FSharpOption<PageLayout>, FSharpOption<PageActions>, FSharpOption<PageViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> t3 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Property, FSharpOption<PageLayout>, FSharpOption<PageActions>, FSharpOption<PageViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>>>(parseState.GetInput(3));
            Position item3 = t1.Item3;
            int ordinal = t1.Item1;
            Identifier identifier = t1.Item2;
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(4, "LastTokenAbsolute", parseState);
            return (object)AlObject.NewPage(ordinal, identifier.Name, t3, AlPositions.Of(item3, next));
        }

        internal static readonly Parser.PageReduction Instance;

        static PageReduction() =>
            Parser.PageReduction.Instance = new Parser.PageReduction();
    }

    /// <summary>
    /// Builds a page extension from a numbered extension header and a body that uses the
    /// PageExtension variants of layout, actions and views.
    /// </summary>
    [Serializable]
    internal sealed class PageExtensionReduction : FSharpFunc<IParseState, object>
    {
        [DebuggerNonUserCode]
        internal PageExtensionReduction() { }

        public override object Invoke(IParseState parseState)
        {
            var t1 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<int, Identifier, Reference, Position>>(parseState.GetInput(1));
            Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> t3 = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>>>(parseState.GetInput(3));
            Reference item3 = t1.Item3;
            Position item4 = t1.Item4;
            int ordinal = t1.Item1;
            Identifier identifier = t1.Item2;
            Position next = global::ParserHelper.TokenPosition.OfAbsolute(4, "LastTokenAbsolute", parseState);
            // Tagging the base Reference as ObjectType.Page marks the extended object's kind; the
            // span starts at Item4 of the header.
            return (object)AlObject.NewPageExtension(ordinal, identifier.Name, new ObjectReference(ObjectType.Page, item3), t3, AlPositions.Of(item4, next));
        }

        internal static readonly Parser.PageExtensionReduction Instance;

        static PageExtensionReduction() =>
            Parser.PageExtensionReduction.Instance = new Parser.PageExtensionReduction();
    }

    [Serializable]
    internal sealed partial class ElseTableRelationReduction : FSharpFunc<IParseState, object>
    {
        /// <summary>
        /// Only the constructor sits in this class declaration; like the others it is internal,
        /// parameterless and stepped over by the debugger.
        /// </summary>
        [DebuggerNonUserCode]
        internal ElseTableRelationReduction() { }
    }
}
