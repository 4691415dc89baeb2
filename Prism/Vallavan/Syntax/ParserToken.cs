/*
 * Defines the parser's token value: an immutable pair of an int tag and a string, where the tag
 * picks the token kind and the string is whatever text was handed in when the token was made. Code
 * outside the assembly can build tokens only through the static New* factories, since the
 * constructor is internal. The factories differ from one another only in the Tags constant they
 * stamp into the token. Readers switch on Tag against the Tags constants and then take Item; for
 * instance, NewT_PROPERTYTYPE_IMAGE("Image") yields Tag 24 and Item "Image". The class overrides
 * neither Equals nor GetHashCode, so two tokens with the same tag and text are still different
 * keys in a dictionary or set.
 */
using System;

namespace Vallavan.Syntax;

public static partial class Parser
{
    // The property-type tokens of the lost lexer: a property name, lexed as the kind of value it takes
    // (T_PROPERTYTYPE_*, as the reduction actions and LexerHelper name them); tags follow the Property cases.
    [Serializable]
    public sealed class token
    {
        /// <summary>
        /// The values run from 0 to 34 with no gaps, one per kind. Because they are const, their
        /// numbers are compiled into any code that switches on them, so renumbering one means
        /// rebuilding every assembly that uses it.
        /// </summary>
        public static class Tags
        {
            public const int T_PROPERTYTYPE_BOOLEAN = 0;
            public const int T_PROPERTYTYPE_STRINGLITERAL = 1;
            public const int T_PROPERTYTYPE_ENUMLITERAL = 2;
            public const int T_PROPERTYTYPE_INT32LITERAL = 3;
            public const int T_PROPERTYTYPE_DECIMALPLACES = 4;
            public const int T_PROPERTYTYPE_LABEL = 5;
            public const int T_PROPERTYTYPE_MULTILANGUAGE = 6;
            public const int T_PROPERTYTYPE_REFERENCE = 7;
            public const int T_PROPERTYTYPE_OBJECTREFERENCE = 8;
            public const int T_PROPERTYTYPE_COMMASEPARATEDREFERENCES = 9;
            public const int T_PROPERTYTYPE_COMMASEPARATEDFIELDS = 10;
            public const int T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS = 11;
            public const int T_PROPERTYTYPE_COMMASEPARATEDSTRINGS = 12;
            public const int T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL = 13;
            public const int T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST = 14;
            public const int T_PROPERTYTYPE_LITERAL = 15;
            public const int T_PROPERTYTYPE_LITERALORENUMLITERAL = 16;
            public const int T_PROPERTYTYPE_LABELORENUMLITERAL = 17;
            public const int T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION = 18;
            public const int T_PROPERTYTYPE_INTEGEREXPRESSION = 19;
            public const int T_PROPERTYTYPE_STYLEEXPRESSION = 20;
            public const int T_PROPERTYTYPE_TEXTEXPRESSION = 21;
            public const int T_PROPERTYTYPE_MEMBERREFERENCE = 22;
            public const int T_PROPERTYTYPE_PAGEFIELDREFERENCE = 23;
            public const int T_PROPERTYTYPE_IMAGE = 24;
            public const int T_PROPERTYTYPE_OPTIONVALUES = 25;
            public const int T_PROPERTYTYPE_TABLERELATION = 26;
            public const int T_PROPERTYTYPE_CALCFORMULA = 27;
            public const int T_PROPERTYTYPE_DATAITEMLINK = 28;
            public const int T_PROPERTYTYPE_FILTERS = 29;
            public const int T_PROPERTYTYPE_TABLEFILTER = 30;
            public const int T_PROPERTYTYPE_TABLEVIEW = 31;
            public const int T_PROPERTYTYPE_ORDERBY = 32;
            public const int T_PROPERTYTYPE_PERMISSION = 33;
            public const int T_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS = 34;
        }
        /// <summary>
        /// Set once by the constructor and never changed afterwards, so a token's kind is fixed for
        /// its lifetime and matches the factory that built it.
        /// </summary>
        internal readonly int _tag;
        /// <summary>
        /// The text passed to the factory, stored unchanged: the constructor does no null or empty
        /// check, so Item can be null or "" if that is what the caller passed.
        /// </summary>
        internal readonly string item;
        /// <summary>
        /// Compare this with the Tags constants rather than with bare numbers; for example, a token
        /// from NewT_PROPERTYTYPE_CALCFORMULA reports 27, the value of
        /// Tags.T_PROPERTYTYPE_CALCFORMULA.
        /// </summary>
        public int Tag => _tag;
        public string Item => item;
        /// <summary>
        /// Internal, so outside code cannot pair an arbitrary int with a string. Inside the
        /// assembly any int is accepted, including values outside 0 to 34, and such a token would
        /// then match none of the Tags constants.
        /// </summary>
        internal token(int tag, string item) { _tag = tag; this.item = item; }
        /// <summary>
        /// Every factory has this one-line form: it forwards the string unchanged and adds its own
        /// constant. Adding a kind means adding a Tags constant together with a factory that passes
        /// it.
        /// </summary>
        public static token NewT_PROPERTYTYPE_BOOLEAN(string item) => new(Tags.T_PROPERTYTYPE_BOOLEAN, item);
        public static token NewT_PROPERTYTYPE_STRINGLITERAL(string item) => new(Tags.T_PROPERTYTYPE_STRINGLITERAL, item);
        public static token NewT_PROPERTYTYPE_ENUMLITERAL(string item) => new(Tags.T_PROPERTYTYPE_ENUMLITERAL, item);
        public static token NewT_PROPERTYTYPE_INT32LITERAL(string item) => new(Tags.T_PROPERTYTYPE_INT32LITERAL, item);
        public static token NewT_PROPERTYTYPE_DECIMALPLACES(string item) => new(Tags.T_PROPERTYTYPE_DECIMALPLACES, item);
        public static token NewT_PROPERTYTYPE_LABEL(string item) => new(Tags.T_PROPERTYTYPE_LABEL, item);
        public static token NewT_PROPERTYTYPE_MULTILANGUAGE(string item) => new(Tags.T_PROPERTYTYPE_MULTILANGUAGE, item);
        public static token NewT_PROPERTYTYPE_REFERENCE(string item) => new(Tags.T_PROPERTYTYPE_REFERENCE, item);
        public static token NewT_PROPERTYTYPE_OBJECTREFERENCE(string item) => new(Tags.T_PROPERTYTYPE_OBJECTREFERENCE, item);
        public static token NewT_PROPERTYTYPE_COMMASEPARATEDREFERENCES(string item) => new(Tags.T_PROPERTYTYPE_COMMASEPARATEDREFERENCES, item);
        public static token NewT_PROPERTYTYPE_COMMASEPARATEDFIELDS(string item) => new(Tags.T_PROPERTYTYPE_COMMASEPARATEDFIELDS, item);
        public static token NewT_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS(string item) => new(Tags.T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS, item);
        public static token NewT_PROPERTYTYPE_COMMASEPARATEDSTRINGS(string item) => new(Tags.T_PROPERTYTYPE_COMMASEPARATEDSTRINGS, item);
        public static token NewT_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL(string item) => new(Tags.T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL, item);
        public static token NewT_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST(string item) => new(Tags.T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST, item);
        public static token NewT_PROPERTYTYPE_LITERAL(string item) => new(Tags.T_PROPERTYTYPE_LITERAL, item);
        public static token NewT_PROPERTYTYPE_LITERALORENUMLITERAL(string item) => new(Tags.T_PROPERTYTYPE_LITERALORENUMLITERAL, item);
        public static token NewT_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION(string item) => new(Tags.T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION, item);
        public static token NewT_PROPERTYTYPE_INTEGEREXPRESSION(string item) => new(Tags.T_PROPERTYTYPE_INTEGEREXPRESSION, item);
        public static token NewT_PROPERTYTYPE_STYLEEXPRESSION(string item) => new(Tags.T_PROPERTYTYPE_STYLEEXPRESSION, item);
        public static token NewT_PROPERTYTYPE_TEXTEXPRESSION(string item) => new(Tags.T_PROPERTYTYPE_TEXTEXPRESSION, item);
        public static token NewT_PROPERTYTYPE_MEMBERREFERENCE(string item) => new(Tags.T_PROPERTYTYPE_MEMBERREFERENCE, item);
        public static token NewT_PROPERTYTYPE_PAGEFIELDREFERENCE(string item) => new(Tags.T_PROPERTYTYPE_PAGEFIELDREFERENCE, item);
        public static token NewT_PROPERTYTYPE_IMAGE(string item) => new(Tags.T_PROPERTYTYPE_IMAGE, item);
        public static token NewT_PROPERTYTYPE_OPTIONVALUES(string item) => new(Tags.T_PROPERTYTYPE_OPTIONVALUES, item);
        public static token NewT_PROPERTYTYPE_TABLERELATION(string item) => new(Tags.T_PROPERTYTYPE_TABLERELATION, item);
        public static token NewT_PROPERTYTYPE_CALCFORMULA(string item) => new(Tags.T_PROPERTYTYPE_CALCFORMULA, item);
        public static token NewT_PROPERTYTYPE_DATAITEMLINK(string item) => new(Tags.T_PROPERTYTYPE_DATAITEMLINK, item);
        public static token NewT_PROPERTYTYPE_FILTERS(string item) => new(Tags.T_PROPERTYTYPE_FILTERS, item);
        public static token NewT_PROPERTYTYPE_TABLEFILTER(string item) => new(Tags.T_PROPERTYTYPE_TABLEFILTER, item);
        public static token NewT_PROPERTYTYPE_TABLEVIEW(string item) => new(Tags.T_PROPERTYTYPE_TABLEVIEW, item);
        public static token NewT_PROPERTYTYPE_ORDERBY(string item) => new(Tags.T_PROPERTYTYPE_ORDERBY, item);
        public static token NewT_PROPERTYTYPE_PERMISSION(string item) => new(Tags.T_PROPERTYTYPE_PERMISSION, item);
        public static token NewT_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS(string item) => new(Tags.T_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS, item);
    }
}
