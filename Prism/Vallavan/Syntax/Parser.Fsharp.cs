/*
 * Turns the first right-hand-side symbol of a parse rule into an Identifier through small
 * reduction actions, each an FSharpFunc from the FsYacc IParseState to Object. Every Invoke shown
 * reads input 1 as a string and strips double quotes from both of its ends. It then pairs that
 * text with a position that ParserHelper.TokenPosition.Of builds from the same index, a fixed
 * token name and the parse state. The classes differ only in that token name. Invoke reads no
 * fields, so a static Instance, where one is declared, can stand in for the class everywhere, and
 * no state carries over between calls beyond the IParseState passed in.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using FSharp.Text.Lexing;
using FSharp.Text.Parsing;
namespace Vallavan.Syntax
{
  public static partial class Parser
  {
    internal sealed partial class XmlportAsIdentifier3 : FSharpFunc<IParseState, Object>
    {
      /// <summary>
      /// Builds this rule's semantic value from input 1, the first symbol on the rule's right-hand
      /// side; FsYacc numbers these symbols from 1, not 0.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        // The value at input 1 must be a string: any other boxed type makes this cast throw
        // InvalidCastException, and a null passes the cast but then throws NullReferenceException
        // at Trim.
        String _str = (String)((Object)parseState.GetInput(1));
        // Trim removes every double quote at either end but none inside, so the quoted text "Sales
        // Header" becomes Sales Header, an unquoted XMLPORT stays as it is, and a bare pair of
        // quotes becomes an empty name.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_XMLPORT", parseState));
      }
      /// <summary>
      /// Built once when the type is initialised; since Invoke touches no fields, this one object
      /// can serve every reduction in every parse, including concurrent ones.
      /// </summary>
      internal static readonly Parser.XmlportAsIdentifier3 Instance = new Parser.XmlportAsIdentifier3();
    }
    /// <summary>
    /// Lets formatters that honour SerializableAttribute serialize this function object; it carries
    /// no fields of its own to preserve.
    /// </summary>
    [Serializable]
    internal sealed class CodeunitAsIdentifier3 : FSharpFunc<IParseState, Object>
    {
      /// <summary>
      /// The constructor is empty because the action captures no values; DebuggerNonUserCode makes
      /// the debugger step over it.
      /// </summary>
      [DebuggerNonUserCode]
      internal CodeunitAsIdentifier3()
      {
      }
      /// <summary>
      /// Same reduction shape for T_CODEUNIT: the result is typed Object to fit the
      /// FSharpFunc&lt;IParseState, Object&gt; signature, so whoever consumes it must cast back to
      /// Identifier.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Input 1 is read twice, here for position and above for text; both indexes must stay
        // equal or the name and its position would describe different symbols.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_CODEUNIT", parseState));
      }
      /// <summary>
      /// Shared singleton for the T_CODEUNIT action.
      /// </summary>
      internal static readonly Parser.CodeunitAsIdentifier3 Instance = new Parser.CodeunitAsIdentifier3();
    }
    [Serializable]
    internal sealed class MultiLanguagePropertyTypeAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal MultiLanguagePropertyTypeAsIdentifier2()
      {
      }
      /// <summary>
      /// Handles T_PROPERTYTYPE_MULTILANGUAGE; only outer quotes are removed, so a value such as
      /// "a"b" keeps its inner quote and yields a"b.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // The token name is a plain string literal passed verbatim, so the compiler cannot catch a
        // misspelling of T_PROPERTYTYPE_MULTILANGUAGE here.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_MULTILANGUAGE", parseState));
      }
      /// <summary>
      /// One shared instance, as for the other actions; no per-call allocation of the action
      /// itself.
      /// </summary>
      internal static readonly Parser.MultiLanguagePropertyTypeAsIdentifier2 Instance = new Parser.MultiLanguagePropertyTypeAsIdentifier2();
    }
    [Serializable]
    internal sealed class SeparatorAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal SeparatorAsIdentifier2()
      {
      }
      /// <summary>
      /// Produces an Identifier for T_SEPARATOR from the text of input 1, unchanged apart from
      /// outer quote removal.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Trim removes quotes only, not whitespace: a value with surrounding spaces keeps them in
        // the Identifier.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SEPARATOR", parseState));
      }
      internal static readonly Parser.SeparatorAsIdentifier2 Instance = new Parser.SeparatorAsIdentifier2();
    }
    [Serializable]
    internal sealed class TableFilterPropertyTypeAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TableFilterPropertyTypeAsIdentifier2()
      {
      }
      /// <summary>
      /// Same conversion for T_PROPERTYTYPE_TABLEFILTER; an empty string at input 1 simply gives an
      /// Identifier with empty text rather than an error.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Repeated leading or trailing quotes are all removed, so two quotes at each end of
        // Customer still leave Customer.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_TABLEFILTER", parseState));
      }
      internal static readonly Parser.TableFilterPropertyTypeAsIdentifier2 Instance = new Parser.TableFilterPropertyTypeAsIdentifier2();
    }
    [Serializable]
    internal sealed class ViewAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ViewAsIdentifier2()
      {
      }
      /// <summary>
      /// Converts the value at input 1 into an Identifier tagged with the T_VIEW token name.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Position index 1 matches the GetInput index above; a rule that placed this symbol later
        // would need both changed.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_VIEW", parseState));
      }
      internal static readonly Parser.ViewAsIdentifier2 Instance = new Parser.ViewAsIdentifier2();
    }
    [Serializable]
    internal sealed class ColumnAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ColumnAsIdentifier2()
      {
      }
      /// <summary>
      /// Same pattern for T_COLUMN; the cast on the line below fails fast if the lexer value at
      /// input 1 is not text.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "No." becomes No., keeping the full stop inside the name.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_COLUMN", parseState));
      }
      internal static readonly Parser.ColumnAsIdentifier2 Instance = new Parser.ColumnAsIdentifier2();
    }
    [Serializable]
    internal sealed class FilterAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal FilterAsIdentifier2()
      {
      }
      /// <summary>
      /// Identifier for T_FILTER built from the quote-stripped text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // A null token value would throw at Trim before any Identifier or position is created.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_FILTER", parseState));
      }
      internal static readonly Parser.FilterAsIdentifier2 Instance = new Parser.FilterAsIdentifier2();
    }
    [Serializable]
    internal sealed class CommaSeparatedFieldsPropertyTypeAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal CommaSeparatedFieldsPropertyTypeAsIdentifier2()
      {
      }
      /// <summary>
      /// Conversion for T_PROPERTYTYPE_COMMASEPARATEDFIELDS; commas inside the text are untouched,
      /// since only outer quotes are removed.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "A,B" becomes A,B, and TokenPosition.Of receives index 1 and the name
        // T_PROPERTYTYPE_COMMASEPARATEDFIELDS.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDFIELDS", parseState));
      }
      internal static readonly Parser.CommaSeparatedFieldsPropertyTypeAsIdentifier2 Instance = new Parser.CommaSeparatedFieldsPropertyTypeAsIdentifier2();
    }
    [Serializable]
    internal sealed class AddBeforeAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal AddBeforeAsIdentifier2()
      {
      }
      /// <summary>
      /// Identifier for T_ADDBEFORE from input 1; the text case is kept exactly as given.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Unquoted addbefore stays addbefore; nothing here normalises case.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ADDBEFORE", parseState));
      }
      internal static readonly Parser.AddBeforeAsIdentifier2 Instance = new Parser.AddBeforeAsIdentifier2();
    }
    [Serializable]
    internal sealed class MaxAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal MaxAsIdentifier2()
      {
      }
      /// <summary>
      /// Same reduction for T_MAX; the action keeps no state, so repeated calls with the same parse
      /// state give equal results.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Max Amount" becomes Max Amount with its inner space kept.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_MAX", parseState));
      }
      internal static readonly Parser.MaxAsIdentifier2 Instance = new Parser.MaxAsIdentifier2();
    }
    [Serializable]
    internal sealed class PageCustomizationAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal PageCustomizationAsIdentifier2()
      {
      }
      /// <summary>
      /// Identifier for T_PAGECUSTOMIZATION from the stripped text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // An input made only of quote characters is trimmed to an empty name.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PAGECUSTOMIZATION", parseState));
      }
      internal static readonly Parser.PageCustomizationAsIdentifier2 Instance = new Parser.PageCustomizationAsIdentifier2();
    }
    [Serializable]
    internal sealed class UpperLimitAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal UpperLimitAsIdentifier2()
      {
      }
      /// <summary>
      /// Conversion for T_UPPERLIMIT, built on the first right-hand-side symbol.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // If text and position were ever read from different indexes, the Identifier would pair
        // one symbol's name with another's location.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_UPPERLIMIT", parseState));
      }
      internal static readonly Parser.UpperLimitAsIdentifier2 Instance = new Parser.UpperLimitAsIdentifier2();
    }
    [Serializable]
    internal sealed class PageFieldReferencePropertyTypeAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal PageFieldReferencePropertyTypeAsIdentifier2()
      {
      }
      /// <summary>
      /// Identifier for T_PROPERTYTYPE_PAGEFIELDREFERENCE; its text is input 1 with the outer
      /// double quotes removed.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Only the double-quote character is trimmed; single quotes at the ends remain part of the
        // name.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_PAGEFIELDREFERENCE", parseState));
      }
      internal static readonly Parser.PageFieldReferencePropertyTypeAsIdentifier2 Instance = new Parser.PageFieldReferencePropertyTypeAsIdentifier2();
    }
    [Serializable]
    internal sealed class CustomizesAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal CustomizesAsIdentifier()
      {
      }
      /// <summary>
      /// Same conversion for T_CUSTOMIZES; the value at input 1 is expected to be a string.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "My Page" becomes My Page, and T_CUSTOMIZES goes to TokenPosition.Of together
        // with index 1.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_CUSTOMIZES", parseState));
      }
      internal static readonly Parser.CustomizesAsIdentifier Instance = new Parser.CustomizesAsIdentifier();
    }
    [Serializable]
    internal sealed class ReportAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ReportAsIdentifier2()
      {
      }
      /// <summary>
      /// Identifier for T_REPORT built from input 1 with outer quotes removed.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // A value with a quote at only one end, such as Report followed by a quote, loses that one
        // quote.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_REPORT", parseState));
      }
      internal static readonly Parser.ReportAsIdentifier2 Instance = new Parser.ReportAsIdentifier2();
    }
    [Serializable]
    internal sealed class ActionAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ActionAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_ACTION; the Identifier is returned boxed as Object.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Post" becomes Post; the position comes from the same index 1.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ACTION", parseState));
      }
      internal static readonly Parser.ActionAsIdentifier Instance = new Parser.ActionAsIdentifier();
    }
    [Serializable]
    internal sealed class RenderingAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal RenderingAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_RENDERING from the text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Trim returns a new string and leaves the token's own value unchanged.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_RENDERING", parseState));
      }
      internal static readonly Parser.RenderingAsIdentifier Instance = new Parser.RenderingAsIdentifier();
    }
    [Serializable]
    internal sealed class OptionValuesPropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal OptionValuesPropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Same conversion for T_PROPERTYTYPE_OPTIONVALUES, reading the first right-hand-side symbol.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Open,Closed" becomes Open,Closed with its inner comma kept.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_OPTIONVALUES", parseState));
      }
      internal static readonly Parser.OptionValuesPropertyTypeAsIdentifier Instance = new Parser.OptionValuesPropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class CommaSeparatedEnumLiteralsPropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal CommaSeparatedEnumLiteralsPropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS built from input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // This long token name is passed as an exact literal; it must match character for
        // character whatever name the grammar uses.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS", parseState));
      }
      internal static readonly Parser.CommaSeparatedEnumLiteralsPropertyTypeAsIdentifier Instance = new Parser.CommaSeparatedEnumLiteralsPropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class LiteralPropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal LiteralPropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_PROPERTYTYPE_LITERAL; input 1 must hold a string.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // An empty string at input 1 yields an empty name with no exception.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LITERAL", parseState));
      }
      internal static readonly Parser.LiteralPropertyTypeAsIdentifier Instance = new Parser.LiteralPropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class GroupAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal GroupAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_GROUP from the quote-stripped text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Group" and bare Group both yield the text Group.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_GROUP", parseState));
      }
      internal static readonly Parser.GroupAsIdentifier Instance = new Parser.GroupAsIdentifier();
    }
    [Serializable]
    internal sealed class TypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TypeAsIdentifier()
      {
      }
      /// <summary>
      /// Same reduction for T_TYPE, using the text and position of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Inner quotes survive: "a""b" becomes a""b, since only the ends are trimmed.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TYPE", parseState));
      }
      internal static readonly Parser.TypeAsIdentifier Instance = new Parser.TypeAsIdentifier();
    }
    [Serializable]
    internal sealed class WhereAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal WhereAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_WHERE taken from the first symbol of the rule.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Where Clause" becomes Where Clause, paired with the position for index 1 and
        // T_WHERE.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_WHERE", parseState));
      }
      internal static readonly Parser.WhereAsIdentifier Instance = new Parser.WhereAsIdentifier();
    }
    [Serializable]
    internal sealed class TableViewPropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TableViewPropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_PROPERTYTYPE_TABLEVIEW; the cast on the line below is unchecked until run
      /// time.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Surrounding spaces are kept because Trim here removes double quotes only.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_TABLEVIEW", parseState));
      }
      internal static readonly Parser.TableViewPropertyTypeAsIdentifier Instance = new Parser.TableViewPropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class RequestPageAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal RequestPageAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_REQUESTPAGE from the stripped text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Options" becomes Options.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_REQUESTPAGE", parseState));
      }
      internal static readonly Parser.RequestPageAsIdentifier Instance = new Parser.RequestPageAsIdentifier();
    }
    [Serializable]
    internal sealed class AssemblyAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal AssemblyAsIdentifier()
      {
      }
      /// <summary>
      /// Same conversion for T_ASSEMBLY, reading input 1 once for text and once for position.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Dots inside the text stay, so quoted "System.Xml" becomes System.Xml.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ASSEMBLY", parseState));
      }
      internal static readonly Parser.AssemblyAsIdentifier Instance = new Parser.AssemblyAsIdentifier();
    }
    [Serializable]
    internal sealed class ArrayAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ArrayAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_ARRAY built from the string at input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // A null value at input 1 throws at Trim rather than producing an Identifier.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ARRAY", parseState));
      }
      internal static readonly Parser.ArrayAsIdentifier Instance = new Parser.ArrayAsIdentifier();
    }
    [Serializable]
    internal sealed class TableAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TableAsIdentifier2()
      {
      }
      /// <summary>
      /// Conversion for T_TABLE; the shape matches the other actions apart from the token name.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Sales Line" becomes Sales Line.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TABLE", parseState));
      }
      internal static readonly Parser.TableAsIdentifier2 Instance = new Parser.TableAsIdentifier2();
    }
    [Serializable]
    internal sealed class MemberReferencePropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal MemberReferencePropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_PROPERTYTYPE_MEMBERREFERENCE from input 1 with outer quotes removed.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Field 1" becomes Field 1, with its digit and space kept.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_MEMBERREFERENCE", parseState));
      }
      internal static readonly Parser.MemberReferencePropertyTypeAsIdentifier Instance = new Parser.MemberReferencePropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class SystemAsIdentifier2 : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal SystemAsIdentifier2()
      {
      }
      /// <summary>
      /// Same conversion for T_SYSTEM, built on the first right-hand-side symbol.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Bare System passes through Trim unchanged.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SYSTEM", parseState));
      }
      internal static readonly Parser.SystemAsIdentifier2 Instance = new Parser.SystemAsIdentifier2();
    }
    [Serializable]
    internal sealed class LabelOrEnumLiteralPropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal LabelOrEnumLiteralPropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_PROPERTYTYPE_LABELORENUMLITERAL from the text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Open" becomes Open; a quote at one end only is removed from that end alone.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LABELORENUMLITERAL", parseState));
      }
      internal static readonly Parser.LabelOrEnumLiteralPropertyTypeAsIdentifier Instance = new Parser.LabelOrEnumLiteralPropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class EventAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal EventAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_EVENT; like the others, it reads nothing but the parse state.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "OnAfterInsert" becomes OnAfterInsert.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_EVENT", parseState));
      }
      internal static readonly Parser.EventAsIdentifier Instance = new Parser.EventAsIdentifier();
    }
    [Serializable]
    internal sealed class TextConstAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TextConstAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_TEXTCONST from the stripped string at input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Only double quotes are stripped, so a single-quoted value keeps its apostrophes.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TEXTCONST", parseState));
      }
      internal static readonly Parser.TextConstAsIdentifier Instance = new Parser.TextConstAsIdentifier();
    }
    [Serializable]
    internal sealed class ObjectReferencePropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ObjectReferencePropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Same conversion for T_PROPERTYTYPE_OBJECTREFERENCE, reading input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Customer Card" becomes Customer Card, and its position comes from the same
        // index.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_OBJECTREFERENCE", parseState));
      }
      internal static readonly Parser.ObjectReferencePropertyTypeAsIdentifier Instance = new Parser.ObjectReferencePropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class DotNetAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal DotNetAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_DOTNET from the text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Inner characters such as angle brackets or dots are left alone by Trim.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_DOTNET", parseState));
      }
      internal static readonly Parser.DotNetAsIdentifier Instance = new Parser.DotNetAsIdentifier();
    }
    [Serializable]
    internal sealed class MoveBeforeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal MoveBeforeAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_MOVEBEFORE, built on the first symbol of the rule.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Bare MoveBefore stays MoveBefore; case is preserved.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_MOVEBEFORE", parseState));
      }
      internal static readonly Parser.MoveBeforeAsIdentifier Instance = new Parser.MoveBeforeAsIdentifier();
    }
    [Serializable]
    internal sealed class FieldsAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal FieldsAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_FIELDS from input 1 with outer quotes removed.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Fields" becomes Fields.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_FIELDS", parseState));
      }
      internal static readonly Parser.FieldsAsIdentifier Instance = new Parser.FieldsAsIdentifier();
    }
    [Serializable]
    internal sealed class SumAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal SumAsIdentifier()
      {
      }
      /// <summary>
      /// Same conversion for T_SUM; a non-string value at input 1 fails at the cast below.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Sum Amount" becomes Sum Amount.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SUM", parseState));
      }
      internal static readonly Parser.SumAsIdentifier Instance = new Parser.SumAsIdentifier();
    }
    [Serializable]
    internal sealed class TestRequestPageAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TestRequestPageAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_TESTREQUESTPAGE from the first right-hand-side symbol.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // An all-quote value trims to an empty name rather than failing.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TESTREQUESTPAGE", parseState));
      }
      internal static readonly Parser.TestRequestPageAsIdentifier Instance = new Parser.TestRequestPageAsIdentifier();
    }
    [Serializable]
    internal sealed class SystemPartAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal SystemPartAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_SYSTEMPART using the text and position of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Notes" becomes Notes.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SYSTEMPART", parseState));
      }
      internal static readonly Parser.SystemPartAsIdentifier Instance = new Parser.SystemPartAsIdentifier();
    }
    [Serializable]
    internal sealed class PermissionPropertyTypeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal PermissionPropertyTypeAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_PROPERTYTYPE_PERMISSION built from input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "RIMD" becomes RIMD; letter case is unchanged.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_PERMISSION", parseState));
      }
      internal static readonly Parser.PermissionPropertyTypeAsIdentifier Instance = new Parser.PermissionPropertyTypeAsIdentifier();
    }
    [Serializable]
    internal sealed class PermissionSetExtensionAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal PermissionSetExtensionAsIdentifier()
      {
      }
      /// <summary>
      /// Same conversion for T_PERMISSIONSETEXTENSION from the first symbol.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Ext Set" becomes Ext Set, with its inner space kept.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PERMISSIONSETEXTENSION", parseState));
      }
      internal static readonly Parser.PermissionSetExtensionAsIdentifier Instance = new Parser.PermissionSetExtensionAsIdentifier();
    }
    [Serializable]
    internal sealed class ConstAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ConstAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_CONST from the stripped text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Bare Const comes through Trim unchanged.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_CONST", parseState));
      }
      internal static readonly Parser.ConstAsIdentifier Instance = new Parser.ConstAsIdentifier();
    }
    [Serializable]
    internal sealed class TextAttributeAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal TextAttributeAsIdentifier()
      {
      }
      /// <summary>
      /// Conversion for T_TEXTATTRIBUTE, reading input 1 for both name and position.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Caption" becomes Caption.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TEXTATTRIBUTE", parseState));
      }
      internal static readonly Parser.TextAttributeAsIdentifier Instance = new Parser.TextAttributeAsIdentifier();
    }
    [Serializable]
    internal sealed class ViewsAsIdentifier : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ViewsAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_VIEWS from the text of input 1.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "Views" and bare Views both yield Views.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_VIEWS", parseState));
      }
      internal static readonly Parser.ViewsAsIdentifier Instance = new Parser.ViewsAsIdentifier();
    }
    [Serializable]
    internal sealed partial class MoveFirstAsIdentifier : FSharpFunc<IParseState, Object>
    {
      /// <summary>
      /// Empty because the action captures nothing; the debugger steps over it.
      /// </summary>
      [DebuggerNonUserCode]
      internal MoveFirstAsIdentifier()
      {
      }
      /// <summary>
      /// Identifier for T_MOVEFIRST from input 1, following the same cast, trim and position steps
      /// as every other action here.
      /// </summary>
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        // Quoted "First" becomes First, paired with the position for index 1 and T_MOVEFIRST.
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_MOVEFIRST", parseState));
      }
    }
  }
}
