/*
 * Turns the value of a keyword-labelled token into an Identifier, so that the parser can accept
 * these words in places where a name is read. Each nested class is an F# function from the parse
 * state to a boxed Identifier. Every Invoke reads the first right-hand-side symbol as a string and
 * strips any surrounding double quotes. It then pairs that text with a position from
 * ParserHelper.TokenPosition.Of, using the same symbol index and the class's own token label. The
 * classes hold no state, so each one exposes a single shared Instance, and the label string is the
 * only thing that differs between them.
 */
namespace Vallavan.Syntax {
  using global::System;
  using global::System.Collections.Generic;
  using global::System.Linq;
  using global::System.Text;
  using global::Microsoft.FSharp.Core;

  public static partial class Parser {
    /// <summary>
    /// Action for a rule whose first symbol carries the label
    /// T_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS. Deriving FSharpFunc lets F# code call it like any
    /// function value. The Serializable mark costs nothing here because the class has no instance
    /// fields to persist.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeInterfaceImplementationsIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      /// <summary>
      /// The constructor is internal and empty, and DebuggerNonUserCode makes a Just My Code
      /// debugger step over it. Callers use the static Instance rather than building new copies.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeInterfaceImplementationsIdentifier() {
      }
      /// <summary>
      /// Returns object rather than Identifier because the action signature is IParseState to
      /// object. Whoever consumes the result must cast it back to Identifier.
      /// </summary>
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        // GetInput is 1-based and reads the semantic value of the first symbol of the reduced
        // rule. The cast throws InvalidCastException if that value is not a string. A null value
        // passes the cast but then fails on Trim below.
        string tokenValue = (string)parseState.GetInput(1);
        // Trim('"') removes every leading and trailing double quote and keeps inner ones. So a
        // quoted "Name" yields Name, ""x"" yields x, a bare word passes unchanged, and a value
        // made only of quotes yields an empty string. The position uses the same index 1 as
        // GetInput, so if the rule moves this symbol, both indexes must change together.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS", parseState));
      }
      /// <summary>
      /// Invoke reads nothing but its argument, so one shared instance gives the same result as a
      /// fresh object on every call.
      /// </summary>
      internal static readonly PropertyTypeInterfaceImplementationsIdentifier Instance = new PropertyTypeInterfaceImplementationsIdentifier();
    }

    /// <summary>
    /// Same steps as the action above, here for the token labelled T_SCHEMA; only the label string
    /// passed to TokenPosition.Of differs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SchemaIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SchemaIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // If the token value is Schema wrapped in quotes, the Identifier text becomes Schema. The
        // label T_SCHEMA and index 1 always travel to TokenPosition.Of together.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_SCHEMA", parseState));
      }
      /// <summary>
      /// Stateless shared instance; allocating a new object per call would behave identically.
      /// </summary>
      internal static readonly SchemaIdentifier Instance = new SchemaIdentifier();
    }

    /// <summary>
    /// Converts the first symbol of a rule into an Identifier tagged with T_FIELDELEMENT. This
    /// label is distinct from T_FIELD, which the FieldIdentifier action further down uses.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FieldElementIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FieldElementIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Only quote characters are trimmed, so any spacing or casing inside the token value
        // reaches the Identifier exactly as read.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_FIELDELEMENT", parseState));
      }
      internal static readonly FieldElementIdentifier Instance = new FieldElementIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_PROPERTYTYPE_CALCFORMULA, built the same way as
    /// its siblings.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeCalcFormulaIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeCalcFormulaIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        // The value must already be a string when the parser reaches this rule; any other boxed
        // type stops the action with an InvalidCastException.
        string tokenValue = (string)parseState.GetInput(1);
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_CALCFORMULA", parseState));
      }
      internal static readonly PropertyTypeCalcFormulaIdentifier Instance = new PropertyTypeCalcFormulaIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_INT32LITERAL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeInt32LiteralIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeInt32LiteralIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Even for this label the result stays text. Trim only removes quotes and nothing converts
        // the value to a number, so a quoted 10 gives the string 10, not an integer.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_INT32LITERAL", parseState));
      }
      internal static readonly PropertyTypeInt32LiteralIdentifier Instance = new PropertyTypeInt32LiteralIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_WITH.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WithIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WithIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted With becomes With, and an unquoted With stays With, so quoting the word does
        // not change the resulting name.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_WITH", parseState));
      }
      internal static readonly WithIdentifier Instance = new WithIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_ENUMLITERAL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeEnumLiteralIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeEnumLiteralIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Trim removes runs of quotes from both ends, not just one quote per side. Three leading
        // quotes are dropped just as one would be.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_ENUMLITERAL", parseState));
      }
      internal static readonly PropertyTypeEnumLiteralIdentifier Instance = new PropertyTypeEnumLiteralIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_DECIMALPLACES.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeDecimalPlacesIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeDecimalPlacesIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The value is kept as a string after trimming; any digits or separators inside it are not
        // interpreted here.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_DECIMALPLACES", parseState));
      }
      internal static readonly PropertyTypeDecimalPlacesIdentifier Instance = new PropertyTypeDecimalPlacesIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_ADDLAST.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AddLastIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AddLastIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Index 1 names the first symbol of the rule. If a grammar change puts another symbol
        // before this token, GetInput and TokenPosition.Of would both read the wrong one unless
        // their indexes change together.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_ADDLAST", parseState));
      }
      internal static readonly AddLastIdentifier Instance = new AddLastIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_BOOLEAN.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeBooleanIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeBooleanIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted true becomes the text true, not a bool value; the Identifier only ever carries
        // a string.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_BOOLEAN", parseState));
      }
      internal static readonly PropertyTypeBooleanIdentifier Instance = new PropertyTypeBooleanIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_DATAITEM.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DataItemIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DataItemIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Inner quotes survive: a value such as a"b keeps its middle quote because Trim only works
        // from the two ends.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_DATAITEM", parseState));
      }
      internal static readonly DataItemIdentifier Instance = new DataItemIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_REPEAT.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RepeatIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RepeatIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // An empty or all-quote value still yields an Identifier, holding an empty string; no
        // check here rejects it.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_REPEAT", parseState));
      }
      internal static readonly RepeatIdentifier Instance = new RepeatIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_AND.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AndIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AndIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Whatever the token value holds, only its surrounding quotes are stripped before it
        // becomes the Identifier's text.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_AND", parseState));
      }
      internal static readonly AndIdentifier Instance = new AndIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_DESCENDING.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DescendingIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DescendingIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The label passed here, T_DESCENDING, must match this class's token; it is the only
        // per-class argument.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_DESCENDING", parseState));
      }
      internal static readonly DescendingIdentifier Instance = new DescendingIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_END.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted End yields End, and a value with quotes on one side only loses just those
        // quotes.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_END", parseState));
      }
      internal static readonly EndIdentifier Instance = new EndIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_DOWNTO.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DownToIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DownToIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Each call builds a new Identifier; nothing is cached between reductions.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_DOWNTO", parseState));
      }
      internal static readonly DownToIdentifier Instance = new DownToIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_ADD. It is distinct from T_ADDFIRST and
    /// T_ADDLAST, which have their own actions.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AddIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AddIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Add yields Add, with the position tagged T_ADD for symbol 1.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_ADD", parseState));
      }
      internal static readonly AddIdentifier Instance = new AddIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_KEY.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal KeyIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Casting before trimming means a non-string value fails here instead of producing an
        // Identifier with unexpected text.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_KEY", parseState));
      }
      internal static readonly KeyIdentifier Instance = new KeyIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_INTERNAL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InternalIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal InternalIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Quotes are the only character removed; letters, digits and punctuation at either end are
        // left in place.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_INTERNAL", parseState));
      }
      internal static readonly InternalIdentifier Instance = new InternalIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_LABELS. It differs from the T_LABEL action
    /// further down only in that string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LabelsIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LabelsIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Labels becomes Labels, and its position is tagged T_LABELS.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_LABELS", parseState));
      }
      internal static readonly LabelsIdentifier Instance = new LabelsIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_USING.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UsingIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal UsingIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The trimmed text and the position both refer to the same first symbol of the rule.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_USING", parseState));
      }
      internal static readonly UsingIdentifier Instance = new UsingIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_AS.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AsIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AsIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A two-letter word such as As passes through unchanged when it is unquoted.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_AS", parseState));
      }
      internal static readonly AsIdentifier Instance = new AsIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_IN.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal InIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Whitespace is not trimmed, only the quote character. A quoted value with spaces just
        // inside the quotes keeps those spaces, for example " In " inside quotes yields the text
        // with both spaces.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_IN", parseState));
      }
      internal static readonly InIdentifier Instance = new InIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_TEXTELEMENT.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TextElementIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TextElementIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The resulting Identifier is returned boxed; the static type seen by the caller is
        // object.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_TEXTELEMENT", parseState));
      }
      internal static readonly TextElementIdentifier Instance = new TextElementIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_LABEL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeLabelIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeLabelIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted value keeps everything between its outer quotes, including any quotes inside
        // it.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LABEL", parseState));
      }
      internal static readonly PropertyTypeLabelIdentifier Instance = new PropertyTypeLabelIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeClientSideBooleanExpressionIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeClientSideBooleanExpressionIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The value is not parsed as an expression. Text such as a comparison is kept verbatim
        // apart from quotes at its two ends.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION", parseState));
      }
      internal static readonly PropertyTypeClientSideBooleanExpressionIdentifier Instance = new PropertyTypeClientSideBooleanExpressionIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_ADDFIRST.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AddFirstIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AddFirstIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted AddFirst becomes AddFirst, and the position is tagged T_ADDFIRST for symbol 1.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_ADDFIRST", parseState));
      }
      internal static readonly AddFirstIdentifier Instance = new AddFirstIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_ELEMENTS.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ElementsIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ElementsIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Like every sibling, this action reads the parse state only through GetInput and
        // TokenPosition.Of and keeps nothing afterwards.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_ELEMENTS", parseState));
      }
      internal static readonly ElementsIdentifier Instance = new ElementsIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_QUERY.
    /// </summary>
    [global::System.Serializable]
    internal sealed class QueryIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal QueryIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Quotes on both sides are removed independently, so a value with two quotes in front and
        // one behind loses all three.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_QUERY", parseState));
      }
      internal static readonly QueryIdentifier Instance = new QueryIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_IF.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IfIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IfIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted If yields If; an unquoted If is unchanged.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_IF", parseState));
      }
      internal static readonly IfIdentifier Instance = new IfIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_LITERALORENUMLITERAL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeLiteralOrEnumLiteralIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeLiteralOrEnumLiteralIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The action makes no distinction between a literal and an enum literal; either way the
        // text is just trimmed of quotes.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LITERALORENUMLITERAL", parseState));
      }
      internal static readonly PropertyTypeLiteralOrEnumLiteralIdentifier Instance = new PropertyTypeLiteralOrEnumLiteralIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_CONTROLADDIN.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ControlAddInIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ControlAddInIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Mixed casing inside the value is kept; Trim does not change case.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_CONTROLADDIN", parseState));
      }
      internal static readonly ControlAddInIdentifier Instance = new ControlAddInIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_NOT.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NotIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A null value from GetInput passes the string cast but makes Trim throw
        // NullReferenceException.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_NOT", parseState));
      }
      internal static readonly NotIdentifier Instance = new NotIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_EXIST.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExistIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ExistIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Exist yields Exist, tagged T_EXIST at symbol 1.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_EXIST", parseState));
      }
      internal static readonly ExistIdentifier Instance = new ExistIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_AREA.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AreaIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AreaIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Only the ends are touched: a value such as "My Area" in quotes keeps its inner space and
        // becomes My Area.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_AREA", parseState));
      }
      internal static readonly AreaIdentifier Instance = new AreaIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_FIELDGROUPS.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FieldGroupsIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FieldGroupsIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Its label, T_FIELDGROUPS, is separate from T_FIELD and T_FIELDELEMENT, and each has its
        // own action class.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_FIELDGROUPS", parseState));
      }
      internal static readonly FieldGroupsIdentifier Instance = new FieldGroupsIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_EXIT.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExitIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ExitIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Exit yields Exit; the returned object must be cast to Identifier before use.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_EXIT", parseState));
      }
      internal static readonly ExitIdentifier Instance = new ExitIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_LABEL, the singular form next to T_LABELS above.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LabelIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LabelIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Label becomes Label, with its position tagged T_LABEL.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_LABEL", parseState));
      }
      internal static readonly LabelIdentifier Instance = new LabelIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_MIN.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MinIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MinIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // Trimming a value of a single quote mark yields an empty string, which still becomes an
        // Identifier.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_MIN", parseState));
      }
      internal static readonly MinIdentifier Instance = new MinIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_TO. It is separate from T_DOWNTO, which has its
    /// own action above.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ToIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ToIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted To yields To, tagged T_TO for the first symbol.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_TO", parseState));
      }
      internal static readonly ToIdentifier Instance = new ToIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_CUEGROUP.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CueGroupIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CueGroupIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The text and the position label come from the same reduction, so both describe this one
        // token.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_CUEGROUP", parseState));
      }
      internal static readonly CueGroupIdentifier Instance = new CueGroupIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_PROTECTED.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProtectedIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ProtectedIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Protected yields Protected; quote marks inside the word, if any, would stay.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROTECTED", parseState));
      }
      internal static readonly ProtectedIdentifier Instance = new ProtectedIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_TABLEDATA.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TableDataIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TableDataIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The value is read once, trimmed once and used once; the parse state is not modified
        // here.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_TABLEDATA", parseState));
      }
      internal static readonly TableDataIdentifier Instance = new TableDataIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_FIELD. It is distinct from T_FIELDELEMENT and
    /// T_FIELDGROUPS above.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FieldIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FieldIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Field yields Field, tagged T_FIELD at symbol 1.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_FIELD", parseState));
      }
      internal static readonly FieldIdentifier Instance = new FieldIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_STRINGLITERAL.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeStringLiteralIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeStringLiteralIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // If a string literal's content itself starts or ends with a quote mark, that mark is lost
        // as well, because Trim removes whole runs of quotes from each end.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_STRINGLITERAL", parseState));
      }
      internal static readonly PropertyTypeStringLiteralIdentifier Instance = new PropertyTypeStringLiteralIdentifier();
    }

    /// <summary>
    /// Identifier action for the label T_PROPERTYTYPE_IMAGE.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyTypeImageIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PropertyTypeImageIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // The value is treated only as text. Any name it holds passes through with its outer
        // quotes removed.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_IMAGE", parseState));
      }
      internal static readonly PropertyTypeImageIdentifier Instance = new PropertyTypeImageIdentifier();
    }

    /// <summary>
    /// Identifier action for the token labelled T_MOD, the last of the keyword-to-identifier
    /// actions in this class.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ModIdentifier : FSharpFunc<global::FSharp.Text.Parsing.IParseState, object> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ModIdentifier() {
      }
      public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState) {
        string tokenValue = (string)parseState.GetInput(1);
        // A quoted Mod yields Mod, and the position is tagged T_MOD for symbol 1, matching the
        // index used by GetInput.
        return new Identifier(tokenValue.Trim('"'), global::ParserHelper.TokenPosition.Of(1, "T_MOD", parseState));
      }
      internal static readonly ModIdentifier Instance = new ModIdentifier();
    }
  }
}
