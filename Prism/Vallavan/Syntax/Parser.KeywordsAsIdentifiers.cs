/*
 * Supplies parser reduction actions, each of which turns the first symbol of a matched production
 * into an Identifier node. Each identifier class derives from FSharpFunc<IParseState, object>, so
 * it can be passed anywhere an F# function from parse state to value is expected. Its Invoke reads
 * symbol 1 through GetInput, casts it to string, strips surrounding double quotes, and pairs that
 * text with a TokenPosition built from the same index and a fixed token name. The classes differ
 * only in that name string. Each exposes one shared static Instance, since the action has no
 * fields and keeps no per-call state, while PendingReduction shares the base type but declares
 * only a constructor in this file.
 */
using Microsoft.FSharp.Core;
using ParserHelper;

namespace Vallavan.Syntax
{
    
    public static partial class Parser {
      /// <summary>
      /// Reduction action tagged "T_DESCENDING"; it serves as the worked template for its siblings
      /// below, which repeat its steps with a different token name. Serializable is cheap here
      /// because the class has no instance fields, so only the type itself is carried.
      /// </summary>
      [System.Serializable]
      internal sealed class DescendingIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        /// <summary>
        /// DebuggerNonUserCode makes the debugger treat this empty constructor as non-user code and
        /// step over it. The constructor is internal, and the only instance created in this file is
        /// the static Instance field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal DescendingIdentifier() {
        }

        /// <summary>
        /// Receives the parser state for the reduction in progress. The Identifier is returned as
        /// object to fit the FSharpFunc&lt;IParseState, object&gt; signature, so callers must cast
        /// it back.
        /// </summary>
        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          // GetInput is 1-based in FSharp.Text.Parsing, so index 1 is the first right-hand-side
          // symbol. A value that is not a string makes the cast throw InvalidCastException, while
          // a null value passes the cast and then makes Trim below throw NullReferenceException.
          var text = ((string)(object)parseState.GetInput(1));
          // Trim('"') removes every leading and trailing double quote but keeps interior ones. For
          // example, "\"Descending\"" becomes Descending, "\"\"a\"b\"" becomes a"b, text without
          // quotes is unchanged, and text made only of quotes becomes the empty string. The
          // position also uses index 1, so the name and its location describe the same symbol.
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_DESCENDING", parseState));
        }
        /// <summary>
        /// Static readonly singleton, created once when the type initializes. Sharing one instance
        /// across reductions works because Invoke reads everything from its argument and writes no
        /// state.
        /// </summary>
        internal static readonly DescendingIdentifier Instance = new DescendingIdentifier();
      }

      /// <summary>
      /// Same quote-stripping conversion as DescendingIdentifier, but the position is tagged with
      /// "T_END". For example, input text "\"End\"" yields an Identifier named End.
      /// </summary>
      [System.Serializable]
      internal sealed class EndIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal EndIdentifier() {
        }

        /// <summary>
        /// Only the token name handed to TokenPosition.Of distinguishes this Invoke from its
        /// neighbours, so copying one of these classes for a new token means changing that string
        /// and the class name together.
        /// </summary>
        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_END", parseState));
        }
        internal static readonly EndIdentifier Instance = new EndIdentifier();
      }

      /// <summary>
      /// Action whose position is tagged "T_DOWNTO". Trimming leaves case untouched, so
      /// "\"DownTo\"" gives DownTo rather than a normalised spelling.
      /// </summary>
      [System.Serializable]
      internal sealed class DowntoIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal DowntoIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_DOWNTO", parseState));
        }
        internal static readonly DowntoIdentifier Instance = new DowntoIdentifier();
      }

      /// <summary>
      /// Action tagged "T_ADD". Keep it distinct from AddFirstIdentifier further down, which reads
      /// the same symbol but records "T_ADDFIRST" instead.
      /// </summary>
      [System.Serializable]
      internal sealed class AddIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal AddIdentifier() {
        }

        /// <summary>
        /// Like every identifier action here, this reads only symbol 1. Any further symbols in the
        /// production are ignored and contribute nothing to the returned Identifier.
        /// </summary>
        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_ADD", parseState));
        }
        internal static readonly AddIdentifier Instance = new AddIdentifier();
      }

      /// <summary>
      /// Action tagged "T_KEY". A quoted input such as "\"Key\"" and an unquoted Key both produce
      /// the same Identifier text, Key.
      /// </summary>
      [System.Serializable]
      internal sealed class KeyIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal KeyIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_KEY", parseState));
        }
        internal static readonly KeyIdentifier Instance = new KeyIdentifier();
      }

      /// <summary>
      /// Action tagged "T_INTERNAL". The constructor below is also internal, so code outside the
      /// assembly cannot create another instance.
      /// </summary>
      [System.Serializable]
      internal sealed class InternalIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal InternalIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_INTERNAL", parseState));
        }
        internal static readonly InternalIdentifier Instance = new InternalIdentifier();
      }

      /// <summary>
      /// Action tagged "T_LABELS". This is separate from LabelIdentifier, which uses "T_LABEL", so
      /// the two token names must not be swapped when editing either class.
      /// </summary>
      [System.Serializable]
      internal sealed class LabelsIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal LabelsIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_LABELS", parseState));
        }
        internal static readonly LabelsIdentifier Instance = new LabelsIdentifier();
      }

      /// <summary>
      /// Action tagged "T_USING". Only double quotes are trimmed: single quotes, spaces and other
      /// characters around the text stay in the Identifier.
      /// </summary>
      [System.Serializable]
      internal sealed class UsingIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UsingIdentifier() {
        }

        /// <summary>
        /// Invoke reads the state but does not change it. As a result, calling it twice for the
        /// same reduction yields two equal-valued but separate Identifier objects.
        /// </summary>
        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_USING", parseState));
        }
        internal static readonly UsingIdentifier Instance = new UsingIdentifier();
      }

      /// <summary>
      /// Action tagged "T_AS". With a two-letter input like "\"As\"", Trim removes one quote from
      /// each end and leaves As.
      /// </summary>
      [System.Serializable]
      internal sealed class AsIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal AsIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_AS", parseState));
        }
        internal static readonly AsIdentifier Instance = new AsIdentifier();
      }

      /// <summary>
      /// Action tagged "T_IN". Input "\"In\"" becomes In, while the unusual input "\"\"" becomes an
      /// empty name, because Trim strips both characters.
      /// </summary>
      [System.Serializable]
      internal sealed class InIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal InIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_IN", parseState));
        }
        internal static readonly InIdentifier Instance = new InIdentifier();
      }

      /// <summary>
      /// Action tagged "T_TEXTELEMENT". As in the other classes, the tag is a string literal, so a
      /// misspelt name is not caught at compile time.
      /// </summary>
      [System.Serializable]
      internal sealed class TextElementIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal TextElementIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_TEXTELEMENT", parseState));
        }
        internal static readonly TextElementIdentifier Instance = new TextElementIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_LABEL". Its naming follows the property-type group of
      /// classes, whose tags all begin with "T_PROPERTYTYPE_".
      /// </summary>
      [System.Serializable]
      internal sealed class LabelPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal LabelPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_LABEL", parseState));
        }
        internal static readonly LabelPropertyTypeIdentifier Instance = new LabelPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION". Apart from the longer tag, its
      /// body matches every other identifier action here.
      /// </summary>
      [System.Serializable]
      internal sealed class ClientSideBooleanExpressionPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ClientSideBooleanExpressionPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          // Only the surrounding quotes are removed. A value such as "\"Client Side\"" keeps its
          // inner space and becomes Client Side.
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION", parseState));
        }
        internal static readonly ClientSideBooleanExpressionPropertyTypeIdentifier Instance = new ClientSideBooleanExpressionPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_ADDFIRST". Input "\"AddFirst\"" yields AddFirst, with the position taken
      /// from symbol 1.
      /// </summary>
      [System.Serializable]
      internal sealed class AddFirstIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal AddFirstIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_ADDFIRST", parseState));
        }
        internal static readonly AddFirstIdentifier Instance = new AddFirstIdentifier();
      }

      /// <summary>
      /// Action tagged "T_ELEMENTS". The parse state passed in is used both to read the text and to
      /// build the position, and is not stored.
      /// </summary>
      [System.Serializable]
      internal sealed class ElementsIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ElementsIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_ELEMENTS", parseState));
        }
        internal static readonly ElementsIdentifier Instance = new ElementsIdentifier();
      }

      /// <summary>
      /// Action tagged "T_QUERY". The result is a fresh Identifier on each call; no caching happens
      /// through the shared Instance.
      /// </summary>
      [System.Serializable]
      internal sealed class QueryIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal QueryIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_QUERY", parseState));
        }
        internal static readonly QueryIdentifier Instance = new QueryIdentifier();
      }

      /// <summary>
      /// Action tagged "T_IF". Trailing quotes are stripped even when the text lacks a leading one,
      /// so "If\"" becomes If.
      /// </summary>
      [System.Serializable]
      internal sealed class IfIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal IfIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_IF", parseState));
        }
        internal static readonly IfIdentifier Instance = new IfIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_LITERALORENUMLITERAL", a further member of the property-type
      /// group.
      /// </summary>
      [System.Serializable]
      internal sealed class LiteralOrEnumLiteralPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal LiteralOrEnumLiteralPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_LITERALORENUMLITERAL", parseState));
        }
        internal static readonly LiteralOrEnumLiteralPropertyTypeIdentifier Instance = new LiteralOrEnumLiteralPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_CONTROLADDIN". Trim covers both ends in one pass, so "\"ControlAddIn\""
      /// yields ControlAddIn.
      /// </summary>
      [System.Serializable]
      internal sealed class ControlAddInIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ControlAddInIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_CONTROLADDIN", parseState));
        }
        internal static readonly ControlAddInIdentifier Instance = new ControlAddInIdentifier();
      }

      /// <summary>
      /// Action tagged "T_NOT". Leading quotes are stripped even without a trailing one, so "\"Not"
      /// becomes Not.
      /// </summary>
      [System.Serializable]
      internal sealed class NotIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal NotIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_NOT", parseState));
        }
        internal static readonly NotIdentifier Instance = new NotIdentifier();
      }

      /// <summary>
      /// Action tagged "T_EXIST". Compare ExitIdentifier below, tagged "T_EXIT": the two names
      /// differ by one letter, so check carefully when editing.
      /// </summary>
      [System.Serializable]
      internal sealed class ExistIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ExistIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_EXIST", parseState));
        }
        internal static readonly ExistIdentifier Instance = new ExistIdentifier();
      }

      /// <summary>
      /// Action tagged "T_AREA". Its structure is unchanged from the template: read symbol 1, trim
      /// quotes, attach the tagged position.
      /// </summary>
      [System.Serializable]
      internal sealed class AreaIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal AreaIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_AREA", parseState));
        }
        internal static readonly AreaIdentifier Instance = new AreaIdentifier();
      }

      /// <summary>
      /// Action tagged "T_FIELDGROUPS", the plural counterpart of FieldGroupIdentifier's
      /// "T_FIELDGROUP".
      /// </summary>
      [System.Serializable]
      internal sealed class FieldGroupsIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal FieldGroupsIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_FIELDGROUPS", parseState));
        }
        internal static readonly FieldGroupsIdentifier Instance = new FieldGroupsIdentifier();
      }

      /// <summary>
      /// Action tagged "T_EXIT". Input "\"Exit\"" yields Exit.
      /// </summary>
      [System.Serializable]
      internal sealed class ExitIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ExitIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_EXIT", parseState));
        }
        internal static readonly ExitIdentifier Instance = new ExitIdentifier();
      }

      /// <summary>
      /// Action tagged "T_LABEL", the singular form, distinct from both "T_LABELS" and
      /// "T_PROPERTYTYPE_LABEL" above.
      /// </summary>
      [System.Serializable]
      internal sealed class LabelIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal LabelIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_LABEL", parseState));
        }
        internal static readonly LabelIdentifier Instance = new LabelIdentifier();
      }

      /// <summary>
      /// Action tagged "T_MIN". Because the cast expects a string, this only works if symbol 1
      /// carries its text as a string value.
      /// </summary>
      [System.Serializable]
      internal sealed class MinIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal MinIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_MIN", parseState));
        }
        internal static readonly MinIdentifier Instance = new MinIdentifier();
      }

      /// <summary>
      /// Action tagged "T_TO". Note that "T_DOWNTO" belongs to DowntoIdentifier, not to this class.
      /// </summary>
      [System.Serializable]
      internal sealed class ToIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ToIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_TO", parseState));
        }
        internal static readonly ToIdentifier Instance = new ToIdentifier();
      }

      /// <summary>
      /// Action tagged "T_CUEGROUP". Input "\"CueGroup\"" yields CueGroup.
      /// </summary>
      [System.Serializable]
      internal sealed class CueGroupIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CueGroupIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_CUEGROUP", parseState));
        }
        internal static readonly CueGroupIdentifier Instance = new CueGroupIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROTECTED". Being sealed with no state, the class is fully described by
      /// that tag string.
      /// </summary>
      [System.Serializable]
      internal sealed class ProtectedIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ProtectedIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROTECTED", parseState));
        }
        internal static readonly ProtectedIdentifier Instance = new ProtectedIdentifier();
      }

      /// <summary>
      /// Action tagged "T_TABLEDATA". Input "\"TableData\"" yields TableData.
      /// </summary>
      [System.Serializable]
      internal sealed class TableDataIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal TableDataIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_TABLEDATA", parseState));
        }
        internal static readonly TableDataIdentifier Instance = new TableDataIdentifier();
      }

      /// <summary>
      /// Action tagged "T_FIELD". It is separate from FieldAttributeIdentifier,
      /// FieldGroupIdentifier and FieldGroupsIdentifier, whose tags merely start the same way.
      /// </summary>
      [System.Serializable]
      internal sealed class FieldIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal FieldIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_FIELD", parseState));
        }
        internal static readonly FieldIdentifier Instance = new FieldIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_STRINGLITERAL". Even here only double quotes are trimmed, so
      /// a single-quoted input such as "'x'" keeps its quotes.
      /// </summary>
      [System.Serializable]
      internal sealed class StringLiteralPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal StringLiteralPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_STRINGLITERAL", parseState));
        }
        internal static readonly StringLiteralPropertyTypeIdentifier Instance = new StringLiteralPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_IMAGE". Input "\"Image\"" yields Image.
      /// </summary>
      [System.Serializable]
      internal sealed class ImagePropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ImagePropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_IMAGE", parseState));
        }
        internal static readonly ImagePropertyTypeIdentifier Instance = new ImagePropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_MOD". Input "\"Mod\"" yields Mod.
      /// </summary>
      [System.Serializable]
      internal sealed class ModIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ModIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_MOD", parseState));
        }
        internal static readonly ModIdentifier Instance = new ModIdentifier();
      }

      /// <summary>
      /// Action tagged "T_FIELDATTRIBUTE". Input "\"FieldAttribute\"" yields FieldAttribute.
      /// </summary>
      [System.Serializable]
      internal sealed class FieldAttributeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal FieldAttributeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_FIELDATTRIBUTE", parseState));
        }
        internal static readonly FieldAttributeIdentifier Instance = new FieldAttributeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST". Although the tag
      /// is long, the text handling is the same single trim.
      /// </summary>
      [System.Serializable]
      internal sealed class CommaSeparatedIdentifierEqualsStringListPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CommaSeparatedIdentifierEqualsStringListPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST", parseState));
        }
        internal static readonly CommaSeparatedIdentifierEqualsStringListPropertyTypeIdentifier Instance = new CommaSeparatedIdentifierEqualsStringListPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_CHARTPART". Input "\"ChartPart\"" yields ChartPart.
      /// </summary>
      [System.Serializable]
      internal sealed class ChartPartIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ChartPartIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_CHARTPART", parseState));
        }
        internal static readonly ChartPartIdentifier Instance = new ChartPartIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROFILEEXTENSION". Input "\"ProfileExtension\"" yields ProfileExtension.
      /// </summary>
      [System.Serializable]
      internal sealed class ProfileExtensionIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ProfileExtensionIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROFILEEXTENSION", parseState));
        }
        internal static readonly ProfileExtensionIdentifier Instance = new ProfileExtensionIdentifier();
      }

      /// <summary>
      /// Action tagged "T_INTERFACE". Input "\"Interface\"" yields Interface.
      /// </summary>
      [System.Serializable]
      internal sealed class InterfaceIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal InterfaceIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_INTERFACE", parseState));
        }
        internal static readonly InterfaceIdentifier Instance = new InterfaceIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_INTEGEREXPRESSION". Nothing is converted to a number: the
      /// symbol's text is stored as an Identifier name.
      /// </summary>
      [System.Serializable]
      internal sealed class IntegerExpressionPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal IntegerExpressionPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_INTEGEREXPRESSION", parseState));
        }
        internal static readonly IntegerExpressionPropertyTypeIdentifier Instance = new IntegerExpressionPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_ACTIONS". Input "\"Actions\"" yields Actions.
      /// </summary>
      [System.Serializable]
      internal sealed class ActionsIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ActionsIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_ACTIONS", parseState));
        }
        internal static readonly ActionsIdentifier Instance = new ActionsIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_COMMASEPARATEDREFERENCES". No splitting on commas happens
      /// here; the whole trimmed text becomes one name.
      /// </summary>
      [System.Serializable]
      internal sealed class CommaSeparatedReferencesPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CommaSeparatedReferencesPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDREFERENCES", parseState));
        }
        internal static readonly CommaSeparatedReferencesPropertyTypeIdentifier Instance = new CommaSeparatedReferencesPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL". As with the references
      /// variant, the text is kept whole, with no splitting on commas.
      /// </summary>
      [System.Serializable]
      internal sealed class CommaSeparatedIdentifierOrLiteralPropertyTypeIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CommaSeparatedIdentifierOrLiteralPropertyTypeIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL", parseState));
        }
        internal static readonly CommaSeparatedIdentifierOrLiteralPropertyTypeIdentifier Instance = new CommaSeparatedIdentifierOrLiteralPropertyTypeIdentifier();
      }

      /// <summary>
      /// Action tagged "T_FIELDGROUP". Input "\"FieldGroup\"" yields FieldGroup.
      /// </summary>
      [System.Serializable]
      internal sealed class FieldGroupIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal FieldGroupIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_FIELDGROUP", parseState));
        }
        internal static readonly FieldGroupIdentifier Instance = new FieldGroupIdentifier();
      }

      /// <summary>
      /// Action tagged "T_OPTION". Input "\"Option\"" yields Option.
      /// </summary>
      [System.Serializable]
      internal sealed class OptionIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal OptionIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_OPTION", parseState));
        }
        internal static readonly OptionIdentifier Instance = new OptionIdentifier();
      }

      /// <summary>
      /// Action tagged "T_EXTENDS", the last of the identifier actions. Input "\"Extends\"" yields
      /// Extends.
      /// </summary>
      [System.Serializable]
      internal sealed class ExtendsIdentifier : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ExtendsIdentifier() {
        }

        public override object Invoke(FSharp.Text.Parsing.IParseState parseState) {
          var text = ((string)(object)parseState.GetInput(1));
          return new Identifier(text.Trim('"'), TokenPosition.Of(1, "T_EXTENDS", parseState));
        }
        internal static readonly ExtendsIdentifier Instance = new ExtendsIdentifier();
      }

      [System.Serializable]
      internal sealed partial class PendingReduction : FSharpFunc<FSharp.Text.Parsing.IParseState, object> {
        /// <summary>
        /// Same internal, DebuggerNonUserCode constructor pattern as the identifier actions. Unlike
        /// them, this class declares no static Instance field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal PendingReduction() {
        }
      }
    }
}
