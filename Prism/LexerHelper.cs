/*
 * Provides ready-made F# function values of type string -> token, each wrapping one case
 * constructor of the parser's token union, so lexer code can turn matched text into a
 * property-type token. Each nested class overrides Invoke to pass its string argument straight
 * into a single NewT_PROPERTYTYPE_* constructor, and exposes one static Instance that callers
 * reuse instead of building new objects. The classes hold no fields, so calls share no state and
 * need no order. Several classes build the same token case; they give tokens of the same case and
 * text but stay distinct function objects.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Token = Vallavan.Syntax.Parser.token;

public static partial class LexerHelper
{
    /// <summary>
    /// Function object that turns matched text into a T_PROPERTYTYPE_REFERENCE token; deriving from
    /// FSharpFunc&lt;string, Token&gt; lets F# code treat it as an ordinary string -&gt; token
    /// function, and plain application dispatches to Invoke.
    /// </summary>
    [Serializable]
    internal sealed class ReferenceTokenFunc : FSharpFunc<string, Token>
    {
        /// <summary>
        /// The constructor is internal and empty: there is nothing to initialize, and code outside
        /// this assembly cannot create more instances, so the static Instance is the object to use.
        /// </summary>
        [DebuggerNonUserCode]
        internal ReferenceTokenFunc()
        {
        }

        /// <summary>
        /// Item goes into the union case unchanged, so Invoke("Customer") yields
        /// T_PROPERTYTYPE_REFERENCE carrying exactly "Customer"; this class does no trimming,
        /// validation or lookup of its own.
        /// </summary>
        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_REFERENCE(Item);
        }

        /// <summary>
        /// Created once during type initialization; because the class has no fields, this one
        /// object can be shared by every caller and every lexer run without one use affecting
        /// another.
        /// </summary>
        internal static readonly LexerHelper.ReferenceTokenFunc Instance = new LexerHelper.ReferenceTokenFunc();
    }

    /// <summary>
    /// Maps text to a T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION token; the expression is carried
    /// as a plain string and is not parsed or evaluated by this function.
    /// </summary>
    [Serializable]
    internal sealed class ClientSideBooleanExpressionTokenFunc1 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal ClientSideBooleanExpressionTokenFunc1()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION(Item);
        }

        /// <summary>
        /// Shared object for this mapping; ClientSideBooleanExpressionTokenFunc2 and 3 build the
        /// same case with the same payload, yet the three function objects are distinct references.
        /// </summary>
        internal static readonly LexerHelper.ClientSideBooleanExpressionTokenFunc1 Instance = new LexerHelper.ClientSideBooleanExpressionTokenFunc1();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_BOOLEAN from the raw text; the value stays a string inside the
    /// token, so text such as "true" is not converted to a bool at this point.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc1 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc1()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc1 Instance = new LexerHelper.BooleanTokenFunc1();
    }

    /// <summary>
    /// Same behaviour as BooleanTokenFunc1: Invoke("false") on either returns
    /// T_PROPERTYTYPE_BOOLEAN holding "false". Swapping one for the other changes only object
    /// identity, which matters only where function values are compared by reference.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc2 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc2()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc2 Instance = new LexerHelper.BooleanTokenFunc2();
    }

    /// <summary>
    /// Another BOOLEAN mapping; the class is sealed, so Invoke cannot be overridden further and a
    /// call through Instance always reaches this exact body.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc3 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc3()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc3 Instance = new LexerHelper.BooleanTokenFunc3();
    }

    [Serializable]
    internal sealed class BooleanTokenFunc4 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc4()
        {
        }

        /// <summary>
        /// Each call builds a fresh token through the union constructor and nothing is cached, so
        /// two calls with the same text give two separate token objects carrying the same string.
        /// </summary>
        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc4 Instance = new LexerHelper.BooleanTokenFunc4();
    }

    /// <summary>
    /// Second mapping to the client-side boolean expression case, identical in effect to
    /// ClientSideBooleanExpressionTokenFunc1.
    /// </summary>
    [Serializable]
    internal sealed class ClientSideBooleanExpressionTokenFunc2 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal ClientSideBooleanExpressionTokenFunc2()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION(Item);
        }

        internal static readonly LexerHelper.ClientSideBooleanExpressionTokenFunc2 Instance = new LexerHelper.ClientSideBooleanExpressionTokenFunc2();
    }

    /// <summary>
    /// Wraps text as T_PROPERTYTYPE_ENUMLITERAL; whether the text names a real enum member is not
    /// checked here, so an unknown name still becomes a token of this case.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc1 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc1()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc1 Instance = new LexerHelper.EnumLiteralTokenFunc1();
    }

    /// <summary>
    /// Wraps text as T_PROPERTYTYPE_LABEL; the whole string is one payload, so any quoting or
    /// escaping present in Item is kept as is inside the token.
    /// </summary>
    [Serializable]
    internal sealed class LabelTokenFunc1 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal LabelTokenFunc1()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_LABEL(Item);
        }

        internal static readonly LexerHelper.LabelTokenFunc1 Instance = new LexerHelper.LabelTokenFunc1();
    }

    /// <summary>
    /// Wraps text as T_PROPERTYTYPE_MULTILANGUAGE; the string is stored as a single value, so any
    /// per-language parts inside it are not split apart here.
    /// </summary>
    [Serializable]
    internal sealed class MultiLanguageTokenFunc1 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal MultiLanguageTokenFunc1()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_MULTILANGUAGE(Item);
        }

        internal static readonly LexerHelper.MultiLanguageTokenFunc1 Instance = new LexerHelper.MultiLanguageTokenFunc1();
    }

    /// <summary>
    /// Wraps text as T_PROPERTYTYPE_STRINGLITERAL, the case produced by the largest number of
    /// helpers in this class; StringLiteralTokenFunc1 through 18 all share this exact Invoke body.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc1 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc1()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc1 Instance = new LexerHelper.StringLiteralTokenFunc1();
    }

    /// <summary>
    /// Identical to LabelTokenFunc1: Invoke("Caption") returns T_PROPERTYTYPE_LABEL with payload
    /// "Caption".
    /// </summary>
    [Serializable]
    internal sealed class LabelTokenFunc2 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal LabelTokenFunc2()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_LABEL(Item);
        }

        internal static readonly LexerHelper.LabelTokenFunc2 Instance = new LexerHelper.LabelTokenFunc2();
    }

    /// <summary>
    /// Identical in output to MultiLanguageTokenFunc1; either Instance can be passed where this
    /// case is wanted.
    /// </summary>
    [Serializable]
    internal sealed class MultiLanguageTokenFunc2 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal MultiLanguageTokenFunc2()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_MULTILANGUAGE(Item);
        }

        internal static readonly LexerHelper.MultiLanguageTokenFunc2 Instance = new LexerHelper.MultiLanguageTokenFunc2();
    }

    [Serializable]
    internal sealed class StringLiteralTokenFunc2 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc2()
        {
        }

        /// <summary>
        /// Invoke has no branch, so every input string reaches the constructor unchanged; there is
        /// no fallback token for unexpected text.
        /// </summary>
        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc2 Instance = new LexerHelper.StringLiteralTokenFunc2();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_LITERALORENUMLITERAL, a case separate from both STRINGLITERAL and
    /// ENUMLITERAL; no choice between those two readings is made here, and the token just carries
    /// the text under this combined case.
    /// </summary>
    [Serializable]
    internal sealed class LiteralOrEnumLiteralTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal LiteralOrEnumLiteralTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_LITERALORENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.LiteralOrEnumLiteralTokenFunc Instance = new LexerHelper.LiteralOrEnumLiteralTokenFunc();
    }

    /// <summary>
    /// Marked serializable like its siblings; a deserialized copy would be a new object rather than
    /// Instance, so reference checks against Instance would not match it.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc3 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc3()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        /// <summary>
        /// Callers pass this shared object around; building another through the internal
        /// constructor would act the same but add a separate identity.
        /// </summary>
        internal static readonly LexerHelper.StringLiteralTokenFunc3 Instance = new LexerHelper.StringLiteralTokenFunc3();
    }

    /// <summary>
    /// BOOLEAN mapping again; the produced token does not depend on which of BooleanTokenFunc1 to 9
    /// is used.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc5 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc5()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc5 Instance = new LexerHelper.BooleanTokenFunc5();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_COMMASEPARATEDREFERENCES with the full list as one string: for "A,
    /// B, C" the token holds "A, B, C" intact, with no splitting at the commas.
    /// </summary>
    [Serializable]
    internal sealed class CommaSeparatedReferencesTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal CommaSeparatedReferencesTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_COMMASEPARATEDREFERENCES(Item);
        }

        internal static readonly LexerHelper.CommaSeparatedReferencesTokenFunc Instance = new LexerHelper.CommaSeparatedReferencesTokenFunc();
    }

    /// <summary>
    /// STRINGLITERAL mapping; the payload is the same string reference that was passed in as Item.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc4 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc4()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc4 Instance = new LexerHelper.StringLiteralTokenFunc4();
    }

    /// <summary>
    /// ENUMLITERAL mapping, same result as EnumLiteralTokenFunc1 for the same text.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc2 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc2()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc2 Instance = new LexerHelper.EnumLiteralTokenFunc2();
    }

    /// <summary>
    /// BOOLEAN mapping; like every class here it has no instance fields, so concurrent calls share
    /// nothing.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc6 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc6()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc6 Instance = new LexerHelper.BooleanTokenFunc6();
    }

    /// <summary>
    /// ENUMLITERAL mapping; Invoke("Open") gives T_PROPERTYTYPE_ENUMLITERAL carrying "Open".
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc3 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc3()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc3 Instance = new LexerHelper.EnumLiteralTokenFunc3();
    }

    /// <summary>
    /// STRINGLITERAL mapping; the DebuggerNonUserCode constructor is stepped over when debugging
    /// with Just My Code.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc5 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc5()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc5 Instance = new LexerHelper.StringLiteralTokenFunc5();
    }

    /// <summary>
    /// STRINGLITERAL mapping with the same body as StringLiteralTokenFunc1.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc6 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc6()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc6 Instance = new LexerHelper.StringLiteralTokenFunc6();
    }

    /// <summary>
    /// STRINGLITERAL mapping; because FSharpFunc is abstract over Invoke, this override is the only
    /// behaviour the class adds.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc7 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc7()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc7 Instance = new LexerHelper.StringLiteralTokenFunc7();
    }

    /// <summary>
    /// ENUMLITERAL mapping, interchangeable in output with the other EnumLiteralTokenFunc classes.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc4 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc4()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc4 Instance = new LexerHelper.EnumLiteralTokenFunc4();
    }

    /// <summary>
    /// STRINGLITERAL mapping; Invoke("Hello") yields T_PROPERTYTYPE_STRINGLITERAL with "Hello".
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc8 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc8()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc8 Instance = new LexerHelper.StringLiteralTokenFunc8();
    }

    /// <summary>
    /// STRINGLITERAL mapping; its static Instance is initialized before first use, as with the
    /// other classes.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc9 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc9()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc9 Instance = new LexerHelper.StringLiteralTokenFunc9();
    }

    /// <summary>
    /// ENUMLITERAL mapping; no case conversion is applied, so "open" and "Open" produce tokens with
    /// different payloads.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc5 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc5()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc5 Instance = new LexerHelper.EnumLiteralTokenFunc5();
    }

    /// <summary>
    /// STRINGLITERAL mapping, the tenth class with this exact body.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc10 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc10()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc10 Instance = new LexerHelper.StringLiteralTokenFunc10();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_MEMBERREFERENCE; it selects a different union case from
    /// ReferenceTokenFunc, so code matching on the case can tell the two apart even when both carry
    /// the same text.
    /// </summary>
    [Serializable]
    internal sealed class MemberReferenceTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal MemberReferenceTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_MEMBERREFERENCE(Item);
        }

        internal static readonly LexerHelper.MemberReferenceTokenFunc Instance = new LexerHelper.MemberReferenceTokenFunc();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_FILTERS with the filter text kept whole; no filter syntax is parsed
    /// by this function.
    /// </summary>
    [Serializable]
    internal sealed class FiltersTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal FiltersTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_FILTERS(Item);
        }

        internal static readonly LexerHelper.FiltersTokenFunc Instance = new LexerHelper.FiltersTokenFunc();
    }

    /// <summary>
    /// LABEL mapping, same output as LabelTokenFunc1 and LabelTokenFunc2.
    /// </summary>
    [Serializable]
    internal sealed class LabelTokenFunc3 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal LabelTokenFunc3()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_LABEL(Item);
        }

        internal static readonly LexerHelper.LabelTokenFunc3 Instance = new LexerHelper.LabelTokenFunc3();
    }

    /// <summary>
    /// STRINGLITERAL mapping; the whole Item string becomes the payload.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc11 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc11()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc11 Instance = new LexerHelper.StringLiteralTokenFunc11();
    }

    /// <summary>
    /// STRINGLITERAL mapping, identical to StringLiteralTokenFunc11.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc12 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc12()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc12 Instance = new LexerHelper.StringLiteralTokenFunc12();
    }

    /// <summary>
    /// STRINGLITERAL mapping; output depends only on Item.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc13 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc13()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc13 Instance = new LexerHelper.StringLiteralTokenFunc13();
    }

    /// <summary>
    /// STRINGLITERAL mapping, same body as the others of this name.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc14 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc14()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc14 Instance = new LexerHelper.StringLiteralTokenFunc14();
    }

    /// <summary>
    /// ENUMLITERAL mapping; the text is kept as given.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc6 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc6()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc6 Instance = new LexerHelper.EnumLiteralTokenFunc6();
    }

    /// <summary>
    /// ENUMLITERAL mapping, identical in output to EnumLiteralTokenFunc6.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc7 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc7()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc7 Instance = new LexerHelper.EnumLiteralTokenFunc7();
    }

    /// <summary>
    /// STRINGLITERAL mapping; each call allocates one new token and nothing else.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc15 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc15()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc15 Instance = new LexerHelper.StringLiteralTokenFunc15();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_PAGEFIELDREFERENCE; the text is not resolved against any page or
    /// field here, so an unknown name still yields this case.
    /// </summary>
    [Serializable]
    internal sealed class PageFieldReferenceTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal PageFieldReferenceTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_PAGEFIELDREFERENCE(Item);
        }

        internal static readonly LexerHelper.PageFieldReferenceTokenFunc Instance = new LexerHelper.PageFieldReferenceTokenFunc();
    }

    /// <summary>
    /// ENUMLITERAL mapping; same result as the other EnumLiteralTokenFunc classes.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc8 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc8()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc8 Instance = new LexerHelper.EnumLiteralTokenFunc8();
    }

    /// <summary>
    /// ENUMLITERAL mapping, the ninth class producing this case.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc9 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc9()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc9 Instance = new LexerHelper.EnumLiteralTokenFunc9();
    }

    /// <summary>
    /// STRINGLITERAL mapping; no escaping is removed from Item.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc16 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc16()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc16 Instance = new LexerHelper.StringLiteralTokenFunc16();
    }

    /// <summary>
    /// STRINGLITERAL mapping with the shared body.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc17 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc17()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc17 Instance = new LexerHelper.StringLiteralTokenFunc17();
    }

    /// <summary>
    /// Third mapping to the client-side boolean expression case; its tokens match those from
    /// ClientSideBooleanExpressionTokenFunc1 and 2 for the same text.
    /// </summary>
    [Serializable]
    internal sealed class ClientSideBooleanExpressionTokenFunc3 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal ClientSideBooleanExpressionTokenFunc3()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION(Item);
        }

        internal static readonly LexerHelper.ClientSideBooleanExpressionTokenFunc3 Instance = new LexerHelper.ClientSideBooleanExpressionTokenFunc3();
    }

    /// <summary>
    /// BOOLEAN mapping; the text is kept as a string.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc7 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc7()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc7 Instance = new LexerHelper.BooleanTokenFunc7();
    }

    /// <summary>
    /// BOOLEAN mapping, identical in output to BooleanTokenFunc7.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc8 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc8()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc8 Instance = new LexerHelper.BooleanTokenFunc8();
    }

    /// <summary>
    /// STRINGLITERAL mapping, the last of the eighteen classes with this body.
    /// </summary>
    [Serializable]
    internal sealed class StringLiteralTokenFunc18 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal StringLiteralTokenFunc18()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_STRINGLITERAL(Item);
        }

        internal static readonly LexerHelper.StringLiteralTokenFunc18 Instance = new LexerHelper.StringLiteralTokenFunc18();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_IMAGE; the image value is kept as text, and nothing here loads or
    /// checks a file or resource.
    /// </summary>
    [Serializable]
    internal sealed class ImageTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal ImageTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_IMAGE(Item);
        }

        internal static readonly LexerHelper.ImageTokenFunc Instance = new LexerHelper.ImageTokenFunc();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_COMMASEPARATEDSTRINGS; it differs from
    /// CommaSeparatedReferencesTokenFunc only in the union case chosen, as both store the unsplit
    /// text.
    /// </summary>
    [Serializable]
    internal sealed class CommaSeparatedStringsTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal CommaSeparatedStringsTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_COMMASEPARATEDSTRINGS(Item);
        }

        internal static readonly LexerHelper.CommaSeparatedStringsTokenFunc Instance = new LexerHelper.CommaSeparatedStringsTokenFunc();
    }

    /// <summary>
    /// Produces T_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS from the whole text, without splitting it
    /// into separate interface names.
    /// </summary>
    [Serializable]
    internal sealed class InterfaceImplementationsTokenFunc : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal InterfaceImplementationsTokenFunc()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS(Item);
        }

        internal static readonly LexerHelper.InterfaceImplementationsTokenFunc Instance = new LexerHelper.InterfaceImplementationsTokenFunc();
    }

    /// <summary>
    /// ENUMLITERAL mapping, the tenth class producing this case.
    /// </summary>
    [Serializable]
    internal sealed class EnumLiteralTokenFunc10 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal EnumLiteralTokenFunc10()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_ENUMLITERAL(Item);
        }

        internal static readonly LexerHelper.EnumLiteralTokenFunc10 Instance = new LexerHelper.EnumLiteralTokenFunc10();
    }

    /// <summary>
    /// BOOLEAN mapping, the ninth class producing this case; like all the others it is used through
    /// its Instance.
    /// </summary>
    [Serializable]
    internal sealed class BooleanTokenFunc9 : FSharpFunc<string, Token>
    {
        [DebuggerNonUserCode]
        internal BooleanTokenFunc9()
        {
        }

        public override Token Invoke(string Item)
        {
            return Token.NewT_PROPERTYTYPE_BOOLEAN(Item);
        }

        internal static readonly LexerHelper.BooleanTokenFunc9 Instance = new LexerHelper.BooleanTokenFunc9();
    }
}
