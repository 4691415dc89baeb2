/*
 * Turns raw lexeme text into typed parser tokens for property values, through small function
 * objects that F# code can call as ordinary string -> token functions. Each nested class extends
 * FSharpFunc<string, Parser.token>, overrides Invoke to wrap the incoming text in exactly one
 * T_PROPERTYTYPE_* union case, and exposes a single shared Instance. A caller picks the Instance
 * whose case fits the value being lexed and applies it to the matched text. The resulting token
 * keeps the text as given, and any check or conversion is left to whoever consumes it. Many
 * classes build the same case under different numbered names and behave identically apart from
 * their type identity.
 */
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
using System;
// using LanguageServer = Vallavan.Syntax.LanguageServer;
using static Vallavan.Syntax.Parser;
// using Range = Basis.Total.Range;
// using Position = Basis.Total.Position;

public static partial class LexerHelper
{
    /// <summary>
    /// Makes the function object serializable along with anything that holds it. It has no fields,
    /// so only its type is recorded. Every class below follows this same shape.
    /// </summary>
    [Serializable]
    internal sealed class CommaSeparatedReferencesToken : FSharpFunc<string, Parser.token>
    {
        /// <summary>
        /// Internal, so code outside the assembly cannot create more instances and uses Instance
        /// instead. The attribute makes the debugger step over this constructor, which does
        /// nothing.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedReferencesToken() { }
        /// <summary>
        /// Wraps the text unchanged in the CommaSeparatedReferences case; nothing is split on
        /// commas here. For example, Instance.Invoke("a,b") yields that case carrying "a,b", and a
        /// consumer must do any splitting itself.
        /// </summary>
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDREFERENCES(item);
        /// <summary>
        /// Built once by the type initializer the first time the class is used. The class holds no
        /// state, so one shared object serves every caller and concurrent calls share nothing that
        /// could change.
        /// </summary>
        internal static readonly CommaSeparatedReferencesToken Instance = new CommaSeparatedReferencesToken();
    }

    /// <summary>
    /// Builds the StringLiteral case. Six classes here do the same (1 to 6), so tokens from any of
    /// them look alike to the parser.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralToken1 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken1() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(item);
        internal static readonly StringLiteralToken1 Instance = new StringLiteralToken1();
    }

    /// <summary>
    /// Builds the combined LiteralOrEnumLiteral case, a separate case from both Literal and
    /// EnumLiteral. Switching a caller to one of those would change which parser rule can accept
    /// the token.
    /// </summary>
    [Serializable]
    internal sealed class LiteralOrEnumLiteralToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LiteralOrEnumLiteralToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_LITERALORENUMLITERAL(item);
        internal static readonly LiteralOrEnumLiteralToken Instance = new LiteralOrEnumLiteralToken();
    }

    /// <summary>
    /// Same StringLiteral case as StringLiteralToken1. Only the type differs, so its Instance is
    /// not reference-equal to that one.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralToken2 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken2() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(item);
        internal static readonly StringLiteralToken2 Instance = new StringLiteralToken2();
    }

    /// <summary>
    /// First of thirteen classes that build the EnumLiteral case. The text is passed through as is
    /// and is not checked against any set of enum members here.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken1 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken1() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken1 Instance = new EnumLiteralToken1();
    }

    /// <summary>
    /// First of twelve classes that build the Boolean case. The text is not parsed, so "yes" and
    /// "true" both become Boolean tokens, and judging the value is left to the consumer.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken1 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken1() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken1 Instance = new BooleanToken1();
    }

    /// <summary>
    /// Builds the Label case. Each of the four Label classes sits directly before a MultiLanguage
    /// class, so changing one kind of token usually means looking at its neighbor as well.
    /// </summary>
    [Serializable]
    internal sealed class LabelToken1 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelToken1() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_LABEL(item);
        internal static readonly LabelToken1 Instance = new LabelToken1();
    }

    /// <summary>
    /// Builds the MultiLanguage case and passes the text through whole. Any per-language parts are
    /// not separated here.
    /// </summary>
    [Serializable]
    internal sealed class MultiLanguageToken1 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal MultiLanguageToken1() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_MULTILANGUAGE(item);
        internal static readonly MultiLanguageToken1 Instance = new MultiLanguageToken1();
    }

    /// <summary>
    /// Builds the OptionValues case. It is the only class here that produces it.
    /// </summary>
    [Serializable]
    internal sealed class OptionValuesToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal OptionValuesToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_OPTIONVALUES(item);
        internal static readonly OptionValuesToken Instance = new OptionValuesToken();
    }

    /// <summary>
    /// Builds the CommaSeparatedIdentifierOrLiteral case as one token over the whole text. That
    /// case is distinct from CommaSeparatedStrings and CommaSeparatedFields.
    /// </summary>
    [Serializable]
    internal sealed class CommaSeparatedIdentifierOrLiteralToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedIdentifierOrLiteralToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL(item);
        internal static readonly CommaSeparatedIdentifierOrLiteralToken Instance = new CommaSeparatedIdentifierOrLiteralToken();
    }

    /// <summary>
    /// Builds the OrderBy case and keeps the text whole. Any sort keys or directions inside it stay
    /// unparsed.
    /// </summary>
    [Serializable]
    internal sealed class OrderByToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal OrderByToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ORDERBY(item);
        internal static readonly OrderByToken Instance = new OrderByToken();
    }

    /// <summary>
    /// EnumLiteral again, same as EnumLiteralToken1.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken2 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken2() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken2 Instance = new EnumLiteralToken2();
    }

    /// <summary>
    /// EnumLiteral again. Its behavior matches the other EnumLiteral classes exactly.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken3 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken3() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken3 Instance = new EnumLiteralToken3();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken4 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken4() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken4 Instance = new EnumLiteralToken4();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken5 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken5() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken5 Instance = new EnumLiteralToken5();
    }

    /// <summary>
    /// Boolean again, same as BooleanToken1.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken2 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken2() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken2 Instance = new BooleanToken2();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken6 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken6() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken6 Instance = new EnumLiteralToken6();
    }

    /// <summary>
    /// Builds the Permission case. It is the only class producing it.
    /// </summary>
    [Serializable]
    internal sealed class PermissionToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal PermissionToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_PERMISSION(item);
        internal static readonly PermissionToken Instance = new PermissionToken();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken3 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken3() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken3 Instance = new BooleanToken3();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken4 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken4() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken4 Instance = new BooleanToken4();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken7 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken7() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken7 Instance = new EnumLiteralToken7();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken5 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken5() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken5 Instance = new BooleanToken5();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken6 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken6() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken6 Instance = new BooleanToken6();
    }

    /// <summary>
    /// Label again, paired with MultiLanguageToken2 below.
    /// </summary>
    [Serializable]
    internal sealed class LabelToken2 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelToken2() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_LABEL(item);
        internal static readonly LabelToken2 Instance = new LabelToken2();
    }

    /// <summary>
    /// MultiLanguage again, same as MultiLanguageToken1.
    /// </summary>
    [Serializable]
    internal sealed class MultiLanguageToken2 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal MultiLanguageToken2() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_MULTILANGUAGE(item);
        internal static readonly MultiLanguageToken2 Instance = new MultiLanguageToken2();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken7 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken7() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken7 Instance = new BooleanToken7();
    }

    /// <summary>
    /// Label again, paired with MultiLanguageToken3 below.
    /// </summary>
    [Serializable]
    internal sealed class LabelToken3 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelToken3() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_LABEL(item);
        internal static readonly LabelToken3 Instance = new LabelToken3();
    }

    /// <summary>
    /// MultiLanguage again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class MultiLanguageToken3 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal MultiLanguageToken3() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_MULTILANGUAGE(item);
        internal static readonly MultiLanguageToken3 Instance = new MultiLanguageToken3();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken8 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken8() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken8 Instance = new EnumLiteralToken8();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken8 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken8() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken8 Instance = new BooleanToken8();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken9 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken9() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken9 Instance = new BooleanToken9();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken9 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken9() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken9 Instance = new EnumLiteralToken9();
    }

    /// <summary>
    /// Builds the PageFieldReference case. It is the only class producing it and is separate from
    /// the plain Reference case near the end.
    /// </summary>
    [Serializable]
    internal sealed class PageFieldReferenceToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal PageFieldReferenceToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_PAGEFIELDREFERENCE(item);
        internal static readonly PageFieldReferenceToken Instance = new PageFieldReferenceToken();
    }

    /// <summary>
    /// Builds the plain Literal case. It is not LiteralOrEnumLiteral, so the two are not
    /// interchangeable for the parser.
    /// </summary>
    [Serializable]
    internal sealed class LiteralToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LiteralToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_LITERAL(item);
        internal static readonly LiteralToken Instance = new LiteralToken();
    }

    /// <summary>
    /// Builds the CommaSeparatedStrings case over the whole text. The items are not split or
    /// unquoted.
    /// </summary>
    [Serializable]
    internal sealed class CommaSeparatedStringsToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedStringsToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDSTRINGS(item);
        internal static readonly CommaSeparatedStringsToken Instance = new CommaSeparatedStringsToken();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken10 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken10() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken10 Instance = new EnumLiteralToken10();
    }

    /// <summary>
    /// Builds the ClientSideBooleanExpression case. It holds the expression text as is, unlike the
    /// Boolean case, which is meant for a single value.
    /// </summary>
    [Serializable]
    internal sealed class ClientSideBooleanExpressionToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ClientSideBooleanExpressionToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION(item);
        internal static readonly ClientSideBooleanExpressionToken Instance = new ClientSideBooleanExpressionToken();
    }

    /// <summary>
    /// StringLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralToken3 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken3() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(item);
        internal static readonly StringLiteralToken3 Instance = new StringLiteralToken3();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken11 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken11() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken11 Instance = new EnumLiteralToken11();
    }

    /// <summary>
    /// StringLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralToken4 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken4() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(item);
        internal static readonly StringLiteralToken4 Instance = new StringLiteralToken4();
    }

    /// <summary>
    /// StringLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralToken5 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken5() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(item);
        internal static readonly StringLiteralToken5 Instance = new StringLiteralToken5();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken10 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken10() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken10 Instance = new BooleanToken10();
    }

    /// <summary>
    /// StringLiteral again, the last of the six.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralToken6 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringLiteralToken6() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_STRINGLITERAL(item);
        internal static readonly StringLiteralToken6 Instance = new StringLiteralToken6();
    }

    /// <summary>
    /// Boolean again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken11 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken11() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken11 Instance = new BooleanToken11();
    }

    /// <summary>
    /// Builds the CommaSeparatedFields case as a single token. It is separate from the other
    /// comma-separated cases.
    /// </summary>
    [Serializable]
    internal sealed class CommaSeparatedFieldsToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal CommaSeparatedFieldsToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_COMMASEPARATEDFIELDS(item);
        internal static readonly CommaSeparatedFieldsToken Instance = new CommaSeparatedFieldsToken();
    }

    /// <summary>
    /// Label again, paired with MultiLanguageToken4 below, the last such pair.
    /// </summary>
    [Serializable]
    internal sealed class LabelToken4 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelToken4() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_LABEL(item);
        internal static readonly LabelToken4 Instance = new LabelToken4();
    }

    /// <summary>
    /// MultiLanguage again, the last of the four.
    /// </summary>
    [Serializable]
    internal sealed class MultiLanguageToken4 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal MultiLanguageToken4() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_MULTILANGUAGE(item);
        internal static readonly MultiLanguageToken4 Instance = new MultiLanguageToken4();
    }

    /// <summary>
    /// First of three classes that build the Int32Literal case. The text stays a string, so
    /// Invoke("12") carries "12" and no number is parsed or range-checked here.
    /// </summary>
    [Serializable]
    internal sealed class Int32LiteralToken1 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken1() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(item);
        internal static readonly Int32LiteralToken1 Instance = new Int32LiteralToken1();
    }

    /// <summary>
    /// Int32Literal again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class Int32LiteralToken2 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken2() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(item);
        internal static readonly Int32LiteralToken2 Instance = new Int32LiteralToken2();
    }

    /// <summary>
    /// EnumLiteral again, distinct only by type.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken12 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken12() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken12 Instance = new EnumLiteralToken12();
    }

    /// <summary>
    /// Boolean again, the last of the twelve.
    /// </summary>
    [Serializable]
    internal sealed class BooleanToken12 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal BooleanToken12() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_BOOLEAN(item);
        internal static readonly BooleanToken12 Instance = new BooleanToken12();
    }

    /// <summary>
    /// Builds the plain Reference case. It is the only class producing it and is distinct from
    /// CommaSeparatedReferences and PageFieldReference.
    /// </summary>
    [Serializable]
    internal sealed class ReferenceToken : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ReferenceToken() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_REFERENCE(item);
        internal static readonly ReferenceToken Instance = new ReferenceToken();
    }

    /// <summary>
    /// EnumLiteral again, the last of the thirteen.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralToken13 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EnumLiteralToken13() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_ENUMLITERAL(item);
        internal static readonly EnumLiteralToken13 Instance = new EnumLiteralToken13();
    }

    /// <summary>
    /// Int32Literal again, the last of the three. Like every class here, it returns a fresh token
    /// on each call and keeps nothing.
    /// </summary>
    [Serializable]
    internal sealed class Int32LiteralToken3 : FSharpFunc<string, Parser.token>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal Int32LiteralToken3() { }
        public override Parser.token Invoke(string item) => Parser.token.NewT_PROPERTYTYPE_INT32LITERAL(item);
        internal static readonly Int32LiteralToken3 Instance = new Int32LiteralToken3();
    }
}
