/*
 * Builds a set of stateless function objects, each a subclass of FSharpFunc<string, Parser.token>,
 * that take a string and return it wrapped in one of the T_PROPERTYTYPE_ cases of the parser's
 * token union. Callers reach each one through its static Instance field and can pass it anywhere
 * an F# function from string to token is expected. Calling Invoke hands the string straight to the
 * matching New factory, with no parsing, trimming or checking. No class declares a field or shares
 * state, so calls may come in any order and any number of times. Many classes yield the same case:
 * eighteen yield T_PROPERTYTYPE_BOOLEAN, for example, and differ only in type identity.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
using Parser = Vallavan.Syntax.Parser;

public static partial class LexerHelper
{
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_BOOLEAN and is the first of eighteen classes here that yield
    /// that case. Serializable lets a serializer that honors the attribute persist an instance.
    /// Since the class declares no fields, only the type itself identifies what gets written.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        /// <summary>
        /// DebuggerNonUserCode tells a debugger with Just My Code enabled to step over this
        /// constructor rather than into it. The body is empty because there is no state to set up.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken1() { }
    
        /// <summary>
        /// Overrides the abstract Invoke of FSharpFunc, which runs when F# code applies this object
        /// as a function. For example, Invoke("x") returns a T_PROPERTYTYPE_BOOLEAN token whose
        /// payload is "x".
        /// </summary>
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            // Nothing is validated here, so whatever text the caller supplies, including an empty
            // string, becomes the token payload. Any check on the text must happen outside this
            // call.
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        /// <summary>
        /// One shared instance, created during type initialization and protected from reassignment
        /// by readonly. Invoke reads no state, so this one object can serve every call. The
        /// constructor is internal, so other code in the assembly could create more instances; they
        /// would behave the same but compare unequal by reference.
        /// </summary>
        internal static readonly global::LexerHelper.BooleanToken1 Instance = new global::LexerHelper.BooleanToken1();
    }
    
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_COMMASEPARATEDFIELDS, a case also produced by
    /// CommaSeparatedFieldsToken2. The comma-separated text stays one payload string and is not
    /// split at the commas here.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CommaSeparatedFieldsToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedFieldsToken1() { }
    
        /// <summary>
        /// Same pass-through as every other Invoke in this class set. Only the factory that is
        /// called differs, and it decides which union case the string lands in.
        /// </summary>
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDFIELDS(Item);
        }
    
        internal static readonly global::LexerHelper.CommaSeparatedFieldsToken1 Instance = new global::LexerHelper.CommaSeparatedFieldsToken1();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_COMMASEPARATEDREFERENCES. The whole list text
    /// is kept as one string rather than being broken into separate references.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CommaSeparatedReferencesToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedReferencesToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDREFERENCES(Item);
        }
    
        internal static readonly global::LexerHelper.CommaSeparatedReferencesToken Instance = new global::LexerHelper.CommaSeparatedReferencesToken();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_INTEGEREXPRESSION, a case separate from
    /// T_PROPERTYTYPE_INT32LITERAL. The expression text is not evaluated, so "1+2" stays as those
    /// three characters rather than becoming 3.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntegerExpressionToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntegerExpressionToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INTEGEREXPRESSION(Item);
        }
    
        internal static readonly global::LexerHelper.IntegerExpressionToken Instance = new global::LexerHelper.IntegerExpressionToken();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS. Unlike the
    /// T_PROPERTYTYPE_ENUMLITERAL producers, its payload can hold a whole list in one string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CommaSeparatedEnumLiteralsToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedEnumLiteralsToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS(Item);
        }
    
        internal static readonly global::LexerHelper.CommaSeparatedEnumLiteralsToken Instance = new global::LexerHelper.CommaSeparatedEnumLiteralsToken();
    }
    
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_ENUMLITERAL, the first of seven classes, numbered 1 through
    /// 7, that share that case.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken1() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken1 Instance = new global::LexerHelper.EnumLiteralToken1();
    }
    
    /// <summary>
    /// Has the same body as EnumLiteralToken1. Passing either Instance gives the same union case
    /// with the same payload for the same input; only the function objects differ.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken2 Instance = new global::LexerHelper.EnumLiteralToken2();
    }
    
    /// <summary>
    /// Yields its own T_PROPERTYTYPE_LITERALORENUMLITERAL case, not T_PROPERTYTYPE_LITERAL or
    /// T_PROPERTYTYPE_ENUMLITERAL. No choice between those two readings is made here; the string is
    /// carried unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LiteralOrEnumLiteralToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LiteralOrEnumLiteralToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_LITERALORENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.LiteralOrEnumLiteralToken Instance = new global::LexerHelper.LiteralOrEnumLiteralToken();
    }
    
    /// <summary>
    /// Second T_PROPERTYTYPE_BOOLEAN producer. It is interchangeable with BooleanToken1 in the
    /// tokens it returns, but it is a separate type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken2 Instance = new global::LexerHelper.BooleanToken2();
    }
    
    /// <summary>
    /// Third T_PROPERTYTYPE_BOOLEAN producer. Because each of these is its own sealed type, a type
    /// test or reference comparison tells them apart even though their output matches.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken3() { }
    
        /// <summary>
        /// For input "y", this returns the same T_PROPERTYTYPE_BOOLEAN token contents that
        /// BooleanToken1 and BooleanToken2 would return for "y".
        /// </summary>
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken3 Instance = new global::LexerHelper.BooleanToken3();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_LABEL. The label text passes through without
    /// trimming, so surrounding spaces in the input stay in the payload.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LabelToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LabelToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_LABEL(Item);
        }
    
        internal static readonly global::LexerHelper.LabelToken Instance = new global::LexerHelper.LabelToken();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_MULTILANGUAGE. The text is kept as one string
    /// and is not split into per-language parts by this code.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MultiLanguageToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal MultiLanguageToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_MULTILANGUAGE(Item);
        }
    
        internal static readonly global::LexerHelper.MultiLanguageToken Instance = new global::LexerHelper.MultiLanguageToken();
    }
    
    /// <summary>
    /// Fourth of the eighteen T_PROPERTYTYPE_BOOLEAN producers.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken4() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        /// <summary>
        /// A separate singleton from the other Boolean classes' Instance fields. Holding this
        /// reference rather than another one changes nothing about the tokens produced.
        /// </summary>
        internal static readonly global::LexerHelper.BooleanToken4 Instance = new global::LexerHelper.BooleanToken4();
    }
    
    /// <summary>
    /// Fifth T_PROPERTYTYPE_BOOLEAN producer, with a body identical to BooleanToken4.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken5() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken5 Instance = new global::LexerHelper.BooleanToken5();
    }
    
    /// <summary>
    /// Sixth T_PROPERTYTYPE_BOOLEAN producer. Its output cannot be told apart from the other
    /// Boolean classes by looking at the token alone.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken6() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken6 Instance = new global::LexerHelper.BooleanToken6();
    }
    
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_STRINGLITERAL, the first of six classes sharing that case.
    /// No unescaping or quote removal happens here, so the payload holds exactly the characters
    /// passed in.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringLiteralToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken1() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.StringLiteralToken1 Instance = new global::LexerHelper.StringLiteralToken1();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_DATAITEMLINK. The link text is stored as
    /// given and is not resolved against anything.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DataItemLinkToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DataItemLinkToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_DATAITEMLINK(Item);
        }
    
        internal static readonly global::LexerHelper.DataItemLinkToken Instance = new global::LexerHelper.DataItemLinkToken();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_MEMBERREFERENCE. This case is distinct from
    /// T_PROPERTYTYPE_REFERENCE, which ReferenceToken1 and ReferenceToken2 produce.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MemberReferenceToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal MemberReferenceToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_MEMBERREFERENCE(Item);
        }
    
        internal static readonly global::LexerHelper.MemberReferenceToken Instance = new global::LexerHelper.MemberReferenceToken();
    }
    
    /// <summary>
    /// Seventh T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken7 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken7() { }
    
        /// <summary>
        /// Returns a fresh token from the factory for each call. Since the class keeps no state,
        /// two calls with equal input give tokens with equal payloads.
        /// </summary>
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken7 Instance = new global::LexerHelper.BooleanToken7();
    }
    
    /// <summary>
    /// Eighth T_PROPERTYTYPE_BOOLEAN producer, behaving the same as BooleanToken7.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken8 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken8() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken8 Instance = new global::LexerHelper.BooleanToken8();
    }
    
    /// <summary>
    /// Ninth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken9 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken9() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken9 Instance = new global::LexerHelper.BooleanToken9();
    }
    
    /// <summary>
    /// Tenth T_PROPERTYTYPE_BOOLEAN producer. Swapping its Instance for any other Boolean class's
    /// Instance keeps every token the same.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken10 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken10() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken10 Instance = new global::LexerHelper.BooleanToken10();
    }
    
    /// <summary>
    /// Eleventh T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken11 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken11() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken11 Instance = new global::LexerHelper.BooleanToken11();
    }
    
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_REFERENCE, a case shared only with ReferenceToken2. The
    /// referenced name is not looked up here, so the payload is just the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReferenceToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ReferenceToken1() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_REFERENCE(Item);
        }
    
        internal static readonly global::LexerHelper.ReferenceToken1 Instance = new global::LexerHelper.ReferenceToken1();
    }
    
    /// <summary>
    /// Twelfth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken12 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken12() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken12 Instance = new global::LexerHelper.BooleanToken12();
    }
    
    /// <summary>
    /// Thirteenth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken13 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken13() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken13 Instance = new global::LexerHelper.BooleanToken13();
    }
    
    /// <summary>
    /// Third of the seven T_PROPERTYTYPE_ENUMLITERAL producers, with a body identical to
    /// EnumLiteralToken1 and EnumLiteralToken2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken3() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken3 Instance = new global::LexerHelper.EnumLiteralToken3();
    }
    
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_INT32LITERAL, the first of eight classes sharing that case.
    /// The text is not converted to an integer, so "2147483648", one past Int32.MaxValue, still
    /// becomes a token here without overflow.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken1() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            // Any range or format check on the number must happen outside this Invoke, since it
            // only wraps the string.
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken1 Instance = new global::LexerHelper.Int32LiteralToken1();
    }
    
    /// <summary>
    /// Second T_PROPERTYTYPE_INT32LITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken2 Instance = new global::LexerHelper.Int32LiteralToken2();
    }
    
    /// <summary>
    /// Fourth T_PROPERTYTYPE_ENUMLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken4() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken4 Instance = new global::LexerHelper.EnumLiteralToken4();
    }
    
    /// <summary>
    /// Maps a string to T_PROPERTYTYPE_LITERAL, a case shared only with LiteralToken2. It is
    /// separate from T_PROPERTYTYPE_STRINGLITERAL and T_PROPERTYTYPE_LITERALORENUMLITERAL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LiteralToken1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LiteralToken1() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.LiteralToken1 Instance = new global::LexerHelper.LiteralToken1();
    }
    
    /// <summary>
    /// Third T_PROPERTYTYPE_INT32LITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken3() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken3 Instance = new global::LexerHelper.Int32LiteralToken3();
    }
    
    /// <summary>
    /// Fourth T_PROPERTYTYPE_INT32LITERAL producer. A leading sign or leading zeros in the input
    /// stay in the payload because nothing is parsed.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken4() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken4 Instance = new global::LexerHelper.Int32LiteralToken4();
    }
    
    /// <summary>
    /// Fifth T_PROPERTYTYPE_INT32LITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken5() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken5 Instance = new global::LexerHelper.Int32LiteralToken5();
    }
    
    /// <summary>
    /// Sixth T_PROPERTYTYPE_INT32LITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken6() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken6 Instance = new global::LexerHelper.Int32LiteralToken6();
    }
    
    /// <summary>
    /// Fifth T_PROPERTYTYPE_ENUMLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken5() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken5 Instance = new global::LexerHelper.EnumLiteralToken5();
    }
    
    /// <summary>
    /// Second T_PROPERTYTYPE_STRINGLITERAL producer, matching StringLiteralToken1 in output.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringLiteralToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.StringLiteralToken2 Instance = new global::LexerHelper.StringLiteralToken2();
    }
    
    /// <summary>
    /// Sixth T_PROPERTYTYPE_ENUMLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken6() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken6 Instance = new global::LexerHelper.EnumLiteralToken6();
    }
    
    /// <summary>
    /// Second T_PROPERTYTYPE_LITERAL producer, interchangeable with LiteralToken1 in the tokens it
    /// returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LiteralToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LiteralToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.LiteralToken2 Instance = new global::LexerHelper.LiteralToken2();
    }
    
    /// <summary>
    /// Seventh T_PROPERTYTYPE_INT32LITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken7 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken7() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken7 Instance = new global::LexerHelper.Int32LiteralToken7();
    }
    
    /// <summary>
    /// Eighth and last T_PROPERTYTYPE_INT32LITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Int32LiteralToken8 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken8() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.Int32LiteralToken8 Instance = new global::LexerHelper.Int32LiteralToken8();
    }
    
    /// <summary>
    /// Fourteenth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken14 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken14() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken14 Instance = new global::LexerHelper.BooleanToken14();
    }
    
    /// <summary>
    /// Third T_PROPERTYTYPE_STRINGLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringLiteralToken3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken3() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.StringLiteralToken3 Instance = new global::LexerHelper.StringLiteralToken3();
    }
    
    /// <summary>
    /// Fourth T_PROPERTYTYPE_STRINGLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringLiteralToken4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken4() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.StringLiteralToken4 Instance = new global::LexerHelper.StringLiteralToken4();
    }
    
    /// <summary>
    /// Fifteenth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken15 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken15() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken15 Instance = new global::LexerHelper.BooleanToken15();
    }
    
    /// <summary>
    /// Sixteenth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken16 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken16() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken16 Instance = new global::LexerHelper.BooleanToken16();
    }
    
    /// <summary>
    /// Seventh and last T_PROPERTYTYPE_ENUMLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnumLiteralToken7 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken7() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.EnumLiteralToken7 Instance = new global::LexerHelper.EnumLiteralToken7();
    }
    
    /// <summary>
    /// Fifth T_PROPERTYTYPE_STRINGLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringLiteralToken5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken5() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.StringLiteralToken5 Instance = new global::LexerHelper.StringLiteralToken5();
    }
    
    /// <summary>
    /// The only class here that yields T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST. The
    /// whole list, with its separators, stays in one payload string and is not broken into pairs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CommaSeparatedIdentifierEqualsStringListToken : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedIdentifierEqualsStringListToken() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST(Item);
        }
    
        internal static readonly global::LexerHelper.CommaSeparatedIdentifierEqualsStringListToken Instance = new global::LexerHelper.CommaSeparatedIdentifierEqualsStringListToken();
    }
    
    /// <summary>
    /// Second T_PROPERTYTYPE_REFERENCE producer, matching ReferenceToken1 in output.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReferenceToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ReferenceToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_REFERENCE(Item);
        }
    
        internal static readonly global::LexerHelper.ReferenceToken2 Instance = new global::LexerHelper.ReferenceToken2();
    }
    
    /// <summary>
    /// Seventeenth T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken17 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken17() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken17 Instance = new global::LexerHelper.BooleanToken17();
    }
    
    /// <summary>
    /// Eighteenth and last T_PROPERTYTYPE_BOOLEAN producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BooleanToken18 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken18() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }
    
        internal static readonly global::LexerHelper.BooleanToken18 Instance = new global::LexerHelper.BooleanToken18();
    }
    
    /// <summary>
    /// Sixth and last T_PROPERTYTYPE_STRINGLITERAL producer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringLiteralToken6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken6() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }
    
        internal static readonly global::LexerHelper.StringLiteralToken6 Instance = new global::LexerHelper.StringLiteralToken6();
    }
    
    /// <summary>
    /// Second T_PROPERTYTYPE_COMMASEPARATEDFIELDS producer. It behaves like
    /// CommaSeparatedFieldsToken1 but is a separate type with its own Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CommaSeparatedFieldsToken2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Vallavan.Syntax.Parser.token>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedFieldsToken2() { }
    
        public override global::Vallavan.Syntax.Parser.token Invoke(string Item)
        {
            return global::Vallavan.Syntax.Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDFIELDS(Item);
        }
    
        /// <summary>
        /// Like every other Instance field here, this one is fixed after type initialization and
        /// holds no data, so it can be shared freely among callers.
        /// </summary>
        internal static readonly global::LexerHelper.CommaSeparatedFieldsToken2 Instance = new global::LexerHelper.CommaSeparatedFieldsToken2();
    }
}
