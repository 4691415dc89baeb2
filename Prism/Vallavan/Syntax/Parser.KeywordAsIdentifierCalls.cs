/*
 * Lets a reserved word stand where the grammar expects a name, by turning the keyword token
 * matched by a grammar rule into an Identifier. KeywordAsIdentifier does the work: it reads the
 * value of the rule's first symbol, strips surrounding double quotes and pairs the text with a
 * position computed from that same symbol. Each nested class is an F# function object over
 * IParseState that calls KeywordAsIdentifier with one fixed token name. The parser engine calls
 * Invoke with the current parse state, so the result depends only on that state and the hard-coded
 * name. None of the classes holds state; the token name is the only thing that differs between
 * them.
 */
using System;
using FSharp.Text.Parsing;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax
{
    public static partial class Parser
    {
        /// Turns the keyword token at position 1 into an identifier, keeping the token's position.
        private static object KeywordAsIdentifier(IParseState parseState, string tokenName)
        {
            // GetInput takes a 1-based index into the symbols of the rule being reduced, so 1 is
            // the keyword itself. The value must already be a string: anything else throws
            // InvalidCastException here, and a null value fails on the Trim call below.
            string text = (string)parseState.GetInput(1);
            // Trim('"') removes every leading and trailing double quote but none inside the text.
            // For example, a value of "Table" in quotes becomes Table, Table stays Table, and a
            // value made only of quotes becomes an empty name. The token name is passed only to
            // TokenPosition.Of and never changes the identifier's text. The result is returned as
            // object because reduction actions hand back boxed values.
            return new Identifier(text.Trim('"'), global::ParserHelper.TokenPosition.Of(1, tokenName, parseState));
        }

        /// <summary>
        /// Deriving from FSharpFunc lets F# code call this object directly as a function value.
        /// [Serializable] lets it be serialized along with anything that holds it.
        /// </summary>
        [Serializable]
        internal sealed class BooleanPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            /// <summary>
            /// The class has no fields, so one shared instance can serve every call. This singleton
            /// is built once, when the type is first initialised.
            /// </summary>
            internal static readonly BooleanPropertyTypeAsIdentifier Instance = new BooleanPropertyTypeAsIdentifier();
            /// <summary>
            /// The constructor is internal, so code in the same assembly can still create more
            /// instances. Each of them behaves exactly like Instance.
            /// </summary>
            internal BooleanPropertyTypeAsIdentifier() { }
            /// <summary>
            /// Invoke is the only behaviour. It forwards the parse state unchanged and fixes the
            /// token name used for the position lookup.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_BOOLEAN");
        }

        [Serializable]
        internal sealed class SystemAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly SystemAsIdentifier Instance = new SystemAsIdentifier();
            internal SystemAsIdentifier() { }
            /// <summary>
            /// The identifier's text comes from the token value read at position 1, not from the
            /// name T_SYSTEM. That name only feeds the position lookup.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_SYSTEM");
        }

        [Serializable]
        internal sealed class TableAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TableAsIdentifier Instance = new TableAsIdentifier();
            internal TableAsIdentifier() { }
            /// <summary>
            /// T_TABLE and T_TABLEDATA go through separate classes. A rule wired to the wrong class
            /// would still yield the correct text, but its position lookup would be given the other
            /// token name.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_TABLE");
        }

        [Serializable]
        internal sealed class TableDataAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TableDataAsIdentifier Instance = new TableDataAsIdentifier();
            internal TableDataAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_TABLEDATA");
        }

        [Serializable]
        internal sealed class PageAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly PageAsIdentifier Instance = new PageAsIdentifier();
            internal PageAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PAGE");
        }

        [Serializable]
        internal sealed class ReportAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly ReportAsIdentifier Instance = new ReportAsIdentifier();
            internal ReportAsIdentifier() { }
            /// <summary>
            /// The result is always a fresh Identifier. Two reductions of the same keyword
            /// therefore give distinct objects carrying their own positions.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_REPORT");
        }

        [Serializable]
        internal sealed class CodeunitAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly CodeunitAsIdentifier Instance = new CodeunitAsIdentifier();
            internal CodeunitAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_CODEUNIT");
        }

        [Serializable]
        internal sealed class XmlportAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly XmlportAsIdentifier Instance = new XmlportAsIdentifier();
            internal XmlportAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_XMLPORT");
        }

        [Serializable]
        internal sealed class QueryAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly QueryAsIdentifier Instance = new QueryAsIdentifier();
            internal QueryAsIdentifier() { }
            /// <summary>
            /// Like the other Invoke overrides, this does no checking of its own. An empty or
            /// non-string token value surfaces as an empty name or an exception from
            /// KeywordAsIdentifier.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_QUERY");
        }

        [Serializable]
        internal sealed class BooleanPropertyTypeAsIdentifier2 : FSharpFunc<IParseState, object>
        {
            internal static readonly BooleanPropertyTypeAsIdentifier2 Instance = new BooleanPropertyTypeAsIdentifier2();
            internal BooleanPropertyTypeAsIdentifier2() { }
            /// <summary>
            /// This passes the same token name as BooleanPropertyTypeAsIdentifier, so the two
            /// produce identical results for identical input. They are still separate types with
            /// separate singletons.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_BOOLEAN");
        }

        [Serializable]
        internal sealed class LookupAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly LookupAsIdentifier Instance = new LookupAsIdentifier();
            internal LookupAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_LOOKUP");
        }

        [Serializable]
        internal sealed class IdAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly IdAsIdentifier Instance = new IdAsIdentifier();
            internal IdAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_ID");
        }

        [Serializable]
        internal sealed class DatasetAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly DatasetAsIdentifier Instance = new DatasetAsIdentifier();
            internal DatasetAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_DATASET");
        }

        [Serializable]
        internal sealed class FileUploadActionAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly FileUploadActionAsIdentifier Instance = new FileUploadActionAsIdentifier();
            internal FileUploadActionAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_FILEUPLOADACTION");
        }

        [Serializable]
        internal sealed class CaseAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly CaseAsIdentifier Instance = new CaseAsIdentifier();
            internal CaseAsIdentifier() { }
            /// <summary>
            /// For T_CASE the Identifier's text is whatever lexeme value the token carried, trimmed
            /// of quotes. It is not the word in the token name.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_CASE");
        }

        [Serializable]
        internal sealed class DataItemLinkPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly DataItemLinkPropertyTypeAsIdentifier Instance = new DataItemLinkPropertyTypeAsIdentifier();
            internal DataItemLinkPropertyTypeAsIdentifier() { }
            /// <summary>
            /// Property-type token names are passed exactly as written, including the
            /// T_PROPERTYTYPE_ prefix. Any change to the spelling must match what TokenPosition.Of
            /// expects.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_DATAITEMLINK");
        }

        [Serializable]
        internal sealed class TableRelationPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TableRelationPropertyTypeAsIdentifier Instance = new TableRelationPropertyTypeAsIdentifier();
            internal TableRelationPropertyTypeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_TABLERELATION");
        }

        [Serializable]
        internal sealed class TemporaryAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TemporaryAsIdentifier Instance = new TemporaryAsIdentifier();
            internal TemporaryAsIdentifier() { }
            /// <summary>
            /// Invoke reads the parse state but does not change it. Calling it more than once
            /// during the same reduction gives equal Identifiers.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_TEMPORARY");
        }

        [Serializable]
        internal sealed class NamespaceAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly NamespaceAsIdentifier Instance = new NamespaceAsIdentifier();
            internal NamespaceAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_NAMESPACE");
        }

        [Serializable]
        internal sealed class OrderByPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly OrderByPropertyTypeAsIdentifier Instance = new OrderByPropertyTypeAsIdentifier();
            internal OrderByPropertyTypeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_ORDERBY");
        }

        [Serializable]
        internal sealed class LocalAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly LocalAsIdentifier Instance = new LocalAsIdentifier();
            internal LocalAsIdentifier() { }
            /// <summary>
            /// The singleton field is static readonly, so the reference cannot be reassigned after
            /// type initialisation. Every caller sees the same object.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_LOCAL");
        }

        [Serializable]
        internal sealed class LayoutAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly LayoutAsIdentifier Instance = new LayoutAsIdentifier();
            internal LayoutAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_LAYOUT");
        }

        [Serializable]
        internal sealed class FixedAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly FixedAsIdentifier Instance = new FixedAsIdentifier();
            internal FixedAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_FIXED");
        }

        [Serializable]
        internal sealed class OrAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly OrAsIdentifier Instance = new OrAsIdentifier();
            internal OrAsIdentifier() { }
            /// <summary>
            /// T_OR is normally an operator token. Here its value still has to be a string for the
            /// cast in KeywordAsIdentifier to succeed.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_OR");
        }

        [Serializable]
        internal sealed class UntilAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly UntilAsIdentifier Instance = new UntilAsIdentifier();
            internal UntilAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_UNTIL");
        }

        [Serializable]
        internal sealed class SortingAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly SortingAsIdentifier Instance = new SortingAsIdentifier();
            internal SortingAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_SORTING");
        }

        [Serializable]
        internal sealed class ProfileAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly ProfileAsIdentifier Instance = new ProfileAsIdentifier();
            internal ProfileAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROFILE");
        }

        [Serializable]
        internal sealed class TableElementAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TableElementAsIdentifier Instance = new TableElementAsIdentifier();
            internal TableElementAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_TABLEELEMENT");
        }

        [Serializable]
        internal sealed class LookupAsIdentifier2 : FSharpFunc<IParseState, object>
        {
            internal static readonly LookupAsIdentifier2 Instance = new LookupAsIdentifier2();
            internal LookupAsIdentifier2() { }
            /// <summary>
            /// This uses the same token name as LookupAsIdentifier, and the two produce identical
            /// Identifiers. Either one can be hooked to a rule without affecting the other.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_LOOKUP");
        }

        [Serializable]
        internal sealed class TestPageAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TestPageAsIdentifier Instance = new TestPageAsIdentifier();
            internal TestPageAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_TESTPAGE");
        }

        [Serializable]
        internal sealed class GridAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly GridAsIdentifier Instance = new GridAsIdentifier();
            internal GridAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_GRID");
        }

        [Serializable]
        internal sealed class FiltersPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly FiltersPropertyTypeAsIdentifier Instance = new FiltersPropertyTypeAsIdentifier();
            internal FiltersPropertyTypeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_FILTERS");
        }

        [Serializable]
        internal sealed class StyleExpressionPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly StyleExpressionPropertyTypeAsIdentifier Instance = new StyleExpressionPropertyTypeAsIdentifier();
            internal StyleExpressionPropertyTypeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_STYLEEXPRESSION");
        }

        [Serializable]
        internal sealed class XmlportAsIdentifier2 : FSharpFunc<IParseState, object>
        {
            internal static readonly XmlportAsIdentifier2 Instance = new XmlportAsIdentifier2();
            internal XmlportAsIdentifier2() { }
            /// <summary>
            /// This uses the same token name as XmlportAsIdentifier. Both read only position 1, so
            /// they give the same result for the same parse state.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_XMLPORT");
        }

        [Serializable]
        internal sealed class CodeunitAsIdentifier2 : FSharpFunc<IParseState, object>
        {
            internal static readonly CodeunitAsIdentifier2 Instance = new CodeunitAsIdentifier2();
            internal CodeunitAsIdentifier2() { }
            /// <summary>
            /// This uses the same token name as CodeunitAsIdentifier, with the same behaviour.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_CODEUNIT");
        }

        [Serializable]
        internal sealed class MultiLanguagePropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly MultiLanguagePropertyTypeAsIdentifier Instance = new MultiLanguagePropertyTypeAsIdentifier();
            internal MultiLanguagePropertyTypeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_MULTILANGUAGE");
        }

        [Serializable]
        internal sealed class SeparatorAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly SeparatorAsIdentifier Instance = new SeparatorAsIdentifier();
            internal SeparatorAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_SEPARATOR");
        }

        [Serializable]
        internal sealed class TableFilterPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly TableFilterPropertyTypeAsIdentifier Instance = new TableFilterPropertyTypeAsIdentifier();
            internal TableFilterPropertyTypeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_TABLEFILTER");
        }

        [Serializable]
        internal sealed class ViewAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly ViewAsIdentifier Instance = new ViewAsIdentifier();
            internal ViewAsIdentifier() { }
            /// <summary>
            /// Only position 1 is read. Any further symbols in the matched rule are ignored by this
            /// action.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_VIEW");
        }

        [Serializable]
        internal sealed class ColumnAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly ColumnAsIdentifier Instance = new ColumnAsIdentifier();
            internal ColumnAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_COLUMN");
        }

        [Serializable]
        internal sealed class FilterAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly FilterAsIdentifier Instance = new FilterAsIdentifier();
            internal FilterAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_FILTER");
        }

        [Serializable]
        internal sealed class CommaSeparatedFieldsPropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly CommaSeparatedFieldsPropertyTypeAsIdentifier Instance = new CommaSeparatedFieldsPropertyTypeAsIdentifier();
            internal CommaSeparatedFieldsPropertyTypeAsIdentifier() { }
            /// <summary>
            /// The token name is a compile-time constant. Renaming the token in the grammar needs a
            /// matching edit here, or the position lookup receives a stale name.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_COMMASEPARATEDFIELDS");
        }

        [Serializable]
        internal sealed class AddBeforeAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly AddBeforeAsIdentifier Instance = new AddBeforeAsIdentifier();
            internal AddBeforeAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_ADDBEFORE");
        }

        [Serializable]
        internal sealed class MaxAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly MaxAsIdentifier Instance = new MaxAsIdentifier();
            internal MaxAsIdentifier() { }
            /// <summary>
            /// Like every class here, MaxAsIdentifier has no per-call state. The shared Instance
            /// may be invoked repeatedly without setup or reset.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_MAX");
        }

        [Serializable]
        internal sealed class PageCustomizationAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly PageCustomizationAsIdentifier Instance = new PageCustomizationAsIdentifier();
            internal PageCustomizationAsIdentifier() { }
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PAGECUSTOMIZATION");
        }

        [Serializable]
        internal sealed class UpperLimitAsIdentifier : FSharpFunc<IParseState, object>
        {
            internal static readonly UpperLimitAsIdentifier Instance = new UpperLimitAsIdentifier();
            internal UpperLimitAsIdentifier() { }
            /// <summary>
            /// Invoke passes the fixed name T_UPPERLIMIT along with the incoming parse state.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_UPPERLIMIT");
        }

        [Serializable]
        internal sealed partial class PageFieldReferencePropertyTypeAsIdentifier : FSharpFunc<IParseState, object>
        {
            /// <summary>
            /// This class declares no Instance field. Each use therefore needs its own object from
            /// this internal constructor, and each such object behaves the same way.
            /// </summary>
            internal PageFieldReferencePropertyTypeAsIdentifier() { }
            /// <summary>
            /// Behaves like the other Invoke overrides, with the token name
            /// T_PROPERTYTYPE_PAGEFIELDREFERENCE passed to the position lookup.
            /// </summary>
            public override object Invoke(IParseState parseState) => KeywordAsIdentifier(parseState, "T_PROPERTYTYPE_PAGEFIELDREFERENCE");
        }
    }
}
