/*
 * Turns a keyword token that appears where the grammar expects a name into an Identifier value
 * during parsing. Each nested class is a one-argument F# function over the parser state. Its
 * Invoke reads the value of the first right-hand-side symbol as a string, strips double quotes
 * from both ends, and pairs the text with a position built from that same symbol index and a fixed
 * token label. The classes differ only in that label. Each exposes one shared Instance, and none
 * keeps state between calls. Results come back typed as object, so whoever uses them must cast
 * back to Identifier.
 */
using System;
using Microsoft.FSharp.Core;
using FSharp.Text.Lexing;
using FSharp.Text.Parsing;
using TokenPosition = global::ParserHelper.TokenPosition;

namespace Vallavan.Syntax
{
    public static partial class Parser
    {
        /// <summary>
        /// Reduction action for the T_EXIT label. Like every sibling here, it derives from
        /// FSharpFunc, so the FsYacc runtime can call it as an ordinary function from parse state
        /// to value.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ExitKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            /// <summary>
            /// DebuggerNonUserCode makes the debugger step over this empty constructor. There is
            /// nothing to initialise because the class declares no instance fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ExitKeywordIdentifier()
            {
            }

            /// <summary>
            /// Overrides the abstract Invoke of FSharpFunc. This is the body that runs when the
            /// production is reduced, and any exception thrown here propagates out to the parser.
            /// </summary>
            public override object Invoke(IParseState parseState)
            {
                // GetInput indexes the right-hand side of the production being reduced, starting
                // at 1, so this reads its first symbol. The cast throws InvalidCastException if
                // that symbol's value is not a string.
                string source = (string)parseState.GetInput(1);
                // Trim('"') removes every leading and trailing double quote but leaves inner ones,
                // so "\"Exit\"" becomes Exit while a"b stays as it is. The position also uses
                // index 1, so it describes the same symbol as the text.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_EXIT", parseState));
            }

            /// <summary>
            /// Created once when the type is initialised and never reassigned. Invoke reads only
            /// its argument, so this single object can serve every reduction while each call still
            /// allocates its own Identifier.
            /// </summary>
            internal static readonly ExitKeywordIdentifier Instance = new ExitKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_LABEL label. Apart from that label string, its body matches the T_EXIT
        /// action.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LabelKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LabelKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                // A null value passes this cast, but the Trim call on the next line then throws
                // NullReferenceException. Invoke therefore relies on the first symbol always
                // carrying non-null text.
                string source = (string)parseState.GetInput(1);
                // A token made only of quotes, such as "\"\"", trims to an empty string, so the
                // resulting Identifier can carry empty text.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_LABEL", parseState));
            }

            internal static readonly LabelKeywordIdentifier Instance = new LabelKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_MIN label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MinKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MinKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"\"Min\"\"" trims to Min, because Trim keeps removing quote
                // characters from each end until it meets a non-quote character.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_MIN", parseState));
            }

            internal static readonly MinKeywordIdentifier Instance = new MinKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_TO label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ToKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ToKeywordIdentifier()
            {
            }

            /// <summary>
            /// Sealed, so no subclass can override this Invoke and change how the T_TO text is
            /// built.
            /// </summary>
            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Only the double-quote character U+0022 is in the trim set. Single quotes
                // survive, so 'To' stays 'To', and so do typographic quote marks.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_TO", parseState));
            }

            internal static readonly ToKeywordIdentifier Instance = new ToKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROTECTED label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProtectedKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProtectedKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                // The value comes back from GetInput typed as object, which is why the explicit
                // string cast is needed before any string method can be called.
                string source = (string)parseState.GetInput(1);
                // Spaces are not trimmed: "\" Protected \"" yields " Protected " with both spaces
                // kept, since the only character passed to Trim is the double quote.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROTECTED", parseState));
            }

            /// <summary>
            /// As a static readonly field, the CLR initialises it exactly once, before its first
            /// use, even if several threads touch the type at the same time.
            /// </summary>
            internal static readonly ProtectedKeywordIdentifier Instance = new ProtectedKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_TABLEDATA label. Serializable marks it for runtime serialization, and
        /// with no instance fields there is nothing in it beyond its type.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TableDataKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TableDataKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // The two arguments 1 must stay equal. If the production is reordered so the name
                // moves to another position, both the GetInput index and this index have to change
                // together.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_TABLEDATA", parseState));
            }

            internal static readonly TableDataKeywordIdentifier Instance = new TableDataKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_FIELD label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FieldKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FieldKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                // Reading input 1 does not consume or change parser state. It only fetches the
                // value already computed for that symbol.
                string source = (string)parseState.GetInput(1);
                // Unbalanced quoting is trimmed side by side: "\"Field" becomes Field and
                // "Field\"" becomes Field, because each end is stripped on its own.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_FIELD", parseState));
            }

            internal static readonly FieldKeywordIdentifier Instance = new FieldKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_STRINGLITERAL label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeStringLiteralKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeStringLiteralKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Trim returns a new string, and the original token value is left as it was, so
                // other actions that read input 1 still see the quoted form.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_STRINGLITERAL", parseState));
            }

            internal static readonly PropertyTypeStringLiteralKeywordIdentifier Instance = new PropertyTypeStringLiteralKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_IMAGE label. The internal constructor keeps outside
        /// assemblies from creating further instances, so callers use Instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeImageKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeImageKeywordIdentifier()
            {
            }

            /// <summary>
            /// The declared result type is object, so the Identifier built below reaches the parser
            /// as an object and is cast back by whatever consumes the reduced value.
            /// </summary>
            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_IMAGE", parseState));
            }

            internal static readonly PropertyTypeImageKeywordIdentifier Instance = new PropertyTypeImageKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_MOD label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ModKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ModKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Text without any quotes passes through unchanged: Mod stays Mod, and letter case
                // is never altered.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_MOD", parseState));
            }

            internal static readonly ModKeywordIdentifier Instance = new ModKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_FIELDATTRIBUTE label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FieldAttributeKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FieldAttributeKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Interior quotes are kept: "\"a\"b\"" trims to a"b, because Trim only stops at
                // the first non-quote character from each side.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_FIELDATTRIBUTE", parseState));
            }

            internal static readonly FieldAttributeKeywordIdentifier Instance = new FieldAttributeKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST label, the
        /// longest label in this group, and it is passed verbatim to TokenPosition.Of.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeCommaSeparatedIdentifierEqualsStringListKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeCommaSeparatedIdentifierEqualsStringListKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // A value of three quotes, "\"\"\"", trims to an empty string: the start trim
                // removes all three, and nothing is left for the end trim.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST", parseState));
            }

            internal static readonly PropertyTypeCommaSeparatedIdentifierEqualsStringListKeywordIdentifier Instance = new PropertyTypeCommaSeparatedIdentifierEqualsStringListKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROFILEEXTENSION label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProfileExtensionKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProfileExtensionKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Every call builds a new Identifier. Nothing is cached, so two reductions of the
                // same token text give two distinct objects.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROFILEEXTENSION", parseState));
            }

            internal static readonly ProfileExtensionKeywordIdentifier Instance = new ProfileExtensionKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_INTERFACE label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class InterfaceKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal InterfaceKeywordIdentifier()
            {
            }

            /// <summary>
            /// The parse state is the only input. The class holds nothing else, so the result
            /// depends only on the symbol at index 1 and its position.
            /// </summary>
            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_INTERFACE", parseState));
            }

            internal static readonly InterfaceKeywordIdentifier Instance = new InterfaceKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_INTEGEREXPRESSION label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeIntegerExpressionKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeIntegerExpressionKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Integer\"" yields the text Integer, paired with the position of
                // right-hand-side symbol 1 and the label T_PROPERTYTYPE_INTEGEREXPRESSION.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_INTEGEREXPRESSION", parseState));
            }

            internal static readonly PropertyTypeIntegerExpressionKeywordIdentifier Instance = new PropertyTypeIntegerExpressionKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_COMMASEPARATEDREFERENCES label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeCommaSeparatedReferencesKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeCommaSeparatedReferencesKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Commas in the token text are not split or removed. "\"a,b\"" becomes a,b as one
                // Identifier, since Trim touches only quote characters.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDREFERENCES", parseState));
            }

            internal static readonly PropertyTypeCommaSeparatedReferencesKeywordIdentifier Instance = new PropertyTypeCommaSeparatedReferencesKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeCommaSeparatedIdentifierOrLiteralKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeCommaSeparatedIdentifierOrLiteralKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Only the label string differs from the T_PROPERTYTYPE_COMMASEPARATEDREFERENCES
                // action above. The text and index handling are the same.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL", parseState));
            }

            internal static readonly PropertyTypeCommaSeparatedIdentifierOrLiteralKeywordIdentifier Instance = new PropertyTypeCommaSeparatedIdentifierOrLiteralKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_FIELDGROUP label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FieldGroupKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FieldGroupKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // The label argument is a fixed string literal, so a typo here would not be caught
                // by the compiler. It must match the label used for this token wherever
                // TokenPosition.Of looks it up.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_FIELDGROUP", parseState));
            }

            internal static readonly FieldGroupKeywordIdentifier Instance = new FieldGroupKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_OPTION label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OptionKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OptionKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // A leading quote followed by spaces, as in "\" Option", becomes " Option": the
                // quote goes and the space that follows it stays.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_OPTION", parseState));
            }

            internal static readonly OptionKeywordIdentifier Instance = new OptionKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_IS label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IsKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IsKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Short text is handled the same way as long text: "\"Is\"" gives Is. Even a
                // one-character name such as "\"x\"" yields x.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_IS", parseState));
            }

            internal static readonly IsKeywordIdentifier Instance = new IsKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_REFERENCE label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeReferenceKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeReferenceKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Backslashes are not treated as escapes. The two-character sequence \" at the end
                // loses only its quote, so "a\\\"" becomes a\.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_REFERENCE", parseState));
            }

            internal static readonly PropertyTypeReferenceKeywordIdentifier Instance = new PropertyTypeReferenceKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_ENUMEXTENSION label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EnumExtensionKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EnumExtensionKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // The Identifier receives the trimmed text, not the raw token, so any later
                // comparison of names sees Name, never "\"Name\"".
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_ENUMEXTENSION", parseState));
            }

            internal static readonly EnumExtensionKeywordIdentifier Instance = new EnumExtensionKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_FOREACH label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ForeachKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ForeachKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // If GetInput cannot supply index 1, for example on a production with no
                // right-hand-side symbols, the exception escapes Invoke before any Identifier is
                // built.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_FOREACH", parseState));
            }

            internal static readonly ForeachKeywordIdentifier Instance = new ForeachKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_MOVEAFTER label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MoveAfterKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MoveAfterKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Whitespace inside the quotes is kept: "\"Move After\"" trims to Move After,
                // space included.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_MOVEAFTER", parseState));
            }

            internal static readonly MoveAfterKeywordIdentifier Instance = new MoveAfterKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_ENUM label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EnumKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EnumKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Argument order matters: the index comes first, then the label, then the parse
                // state. The same order holds in every action in this file.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_ENUM", parseState));
            }

            internal static readonly EnumKeywordIdentifier Instance = new EnumKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_ENTITLEMENT label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EntitlementKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EntitlementKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Tabs and newlines next to quotes survive: "\"\tEntitlement\"" keeps its leading
                // tab, because only U+0022 is stripped.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_ENTITLEMENT", parseState));
            }

            internal static readonly EntitlementKeywordIdentifier Instance = new EntitlementKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PAGE label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PageKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PageKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Page\"" yields Page, with the position taken from symbol 1 and
                // tagged T_PAGE.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PAGE", parseState));
            }

            internal static readonly PageKeywordIdentifier Instance = new PageKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_ID label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IdKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IdKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Digits are kept like any other character: "\"Id2\"" becomes Id2. Trim makes no
                // check that the result looks like a valid name.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_ID", parseState));
            }

            internal static readonly IdKeywordIdentifier Instance = new IdKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_DATASET label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DatasetKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DatasetKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // An empty string value passes the cast, and trimming it gives the empty string
                // again, so no exception is raised in that case.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_DATASET", parseState));
            }

            internal static readonly DatasetKeywordIdentifier Instance = new DatasetKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_FILEUPLOADACTION label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FileUploadActionKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FileUploadActionKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Quotes that follow trailing spaces stay put: "FileUploadAction \"" ends in a
                // quote, so that quote goes, but the space before it remains.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_FILEUPLOADACTION", parseState));
            }

            internal static readonly FileUploadActionKeywordIdentifier Instance = new FileUploadActionKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_DATAITEMLINK label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeDataItemLinkKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeDataItemLinkKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"DataItemLink\"\"" with two closing quotes still yields DataItemLink,
                // because the end trim removes both.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_DATAITEMLINK", parseState));
            }

            internal static readonly PropertyTypeDataItemLinkKeywordIdentifier Instance = new PropertyTypeDataItemLinkKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_TABLERELATION label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeTableRelationKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeTableRelationKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Dots are ordinary characters to Trim, so "\"a.b\"" produces a single Identifier
                // a.b and is not split into parts.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_TABLERELATION", parseState));
            }

            internal static readonly PropertyTypeTableRelationKeywordIdentifier Instance = new PropertyTypeTableRelationKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_TEMPORARY label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TemporaryKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TemporaryKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // The result is the only output. The parse state is only read here, never changed.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_TEMPORARY", parseState));
            }

            internal static readonly TemporaryKeywordIdentifier Instance = new TemporaryKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_NAMESPACE label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class NamespaceKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NamespaceKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Text of only quotes and spaces, such as "\" \"", becomes a single space, so the
                // Identifier text is non-empty but blank.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_NAMESPACE", parseState));
            }

            internal static readonly NamespaceKeywordIdentifier Instance = new NamespaceKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_ORDERBY label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeOrderByKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeOrderByKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"OrderBy\"" trims to OrderBy, paired with a position tagged
                // T_PROPERTYTYPE_ORDERBY for symbol 1.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_ORDERBY", parseState));
            }

            internal static readonly PropertyTypeOrderByKeywordIdentifier Instance = new PropertyTypeOrderByKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_LOCAL label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LocalKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LocalKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Non-ASCII letters pass through unchanged: "\"Lokál\"" becomes Lokál, since only
                // the ASCII double quote is removed.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_LOCAL", parseState));
            }

            internal static readonly LocalKeywordIdentifier Instance = new LocalKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_LAYOUT label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LayoutKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LayoutKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Layout" with only an opening quote yields Layout, because the
                // missing closing quote is not required.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_LAYOUT", parseState));
            }

            internal static readonly LayoutKeywordIdentifier Instance = new LayoutKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_FIXED label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FixedKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FixedKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "Fixed\"\"\"" loses all three trailing quotes and becomes Fixed.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_FIXED", parseState));
            }

            internal static readonly FixedKeywordIdentifier Instance = new FixedKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_SORTING label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SortingKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SortingKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // The trimmed text and the position come from the same symbol but in separate
                // calls. Both depend on index 1 referring to the token this action is registered
                // for.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_SORTING", parseState));
            }

            internal static readonly SortingKeywordIdentifier Instance = new SortingKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROFILE label. Like T_PROFILEEXTENSION above, it differs from it only
        /// in the label string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProfileKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ProfileKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Profile\"" becomes Profile, paired with the position of symbol 1
                // tagged T_PROFILE.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROFILE", parseState));
            }

            internal static readonly ProfileKeywordIdentifier Instance = new ProfileKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_TABLEELEMENT label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TableElementKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TableElementKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: the unquoted value TableElement passes through unchanged, since there
                // is nothing for Trim to remove.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_TABLEELEMENT", parseState));
            }

            internal static readonly TableElementKeywordIdentifier Instance = new TableElementKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_LOOKUP label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LookupKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LookupKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"\"\"Lookup\"" yields Lookup. The three leading quotes and the one
                // trailing quote are removed independently.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_LOOKUP", parseState));
            }

            internal static readonly LookupKeywordIdentifier Instance = new LookupKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_TESTPAGE label, which is distinct from the T_PAGE action only by its
        /// label string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TestPageKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TestPageKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Test Page\"" becomes Test Page. The interior space is kept, and the
                // text is not merged or normalised.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_TESTPAGE", parseState));
            }

            internal static readonly TestPageKeywordIdentifier Instance = new TestPageKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_GRID label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class GridKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal GridKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Grid\"" gives Grid, paired with the position of symbol 1 tagged
                // T_GRID.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_GRID", parseState));
            }

            internal static readonly GridKeywordIdentifier Instance = new GridKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_FILTERS label.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeFiltersKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeFiltersKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Equals signs and parentheses inside the text are kept: "\"a=b\"" becomes a=b,
                // because only quote characters are trimmed.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_FILTERS", parseState));
            }

            internal static readonly PropertyTypeFiltersKeywordIdentifier Instance = new PropertyTypeFiltersKeywordIdentifier();
        }

        /// <summary>
        /// Action for the T_PROPERTYTYPE_STYLEEXPRESSION label, the last of the label-specific
        /// actions in this file.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PropertyTypeStyleExpressionKeywordIdentifier : FSharpFunc<IParseState, object>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertyTypeStyleExpressionKeywordIdentifier()
            {
            }

            public override object Invoke(IParseState parseState)
            {
                string source = (string)parseState.GetInput(1);
                // Example: "\"Style\"" yields Style, paired with the position of symbol 1 tagged
                // T_PROPERTYTYPE_STYLEEXPRESSION.
                return new Identifier(source.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_STYLEEXPRESSION", parseState));
            }

            /// <summary>
            /// Like the other Instance fields, this is assigned once during type initialisation,
            /// and there is a single object per class.
            /// </summary>
            internal static readonly PropertyTypeStyleExpressionKeywordIdentifier Instance = new PropertyTypeStyleExpressionKeywordIdentifier();
        }

        [global::System.Serializable]
        internal sealed partial class KeywordIdentifierAction : FSharpFunc<IParseState, object>
        {
            /// <summary>
            /// The constructor is internal and empty, matching the other action classes. This
            /// partial class declares no fields here, so constructing it sets no state.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal KeywordIdentifierAction()
            {
            }
        }
    }
}
