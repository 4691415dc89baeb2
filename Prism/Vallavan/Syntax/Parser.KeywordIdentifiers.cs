/*
 * Turns the text of one matched grammar symbol into an Identifier for the syntax tree. Each nested
 * class is an F# function value from the parser's IParseState to object, and each has the same
 * Invoke. It reads right-hand-side symbol 1 as a string and strips leading and trailing double
 * quotes. It then pairs that text with the result of ParserHelper.TokenPosition.Of, called with
 * symbol 1, the class's own token name and the parse state. The classes differ only in that token
 * name and share no mutable state. Where a static Instance is shown, that one object serves every
 * call.
 */
namespace Vallavan.Syntax;

using Microsoft.FSharp.Core;
using FSharp.Text.Parsing;
using System;
using System.Diagnostics;
public static partial class Parser
{
	internal sealed partial class IfKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		/// <summary>
		/// The single shared object for this function. It is created once, when the type is
		/// initialised, and reused for every call because it holds no per-call data.
		/// </summary>
		internal static readonly global::Vallavan.Syntax.Parser.IfKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.IfKeywordIdentifier();
	}

	/// <summary>
	/// Serializable lets this function value be serialized with any object graph that holds it. The
	/// class has no instance fields, so only its type is recorded.
	/// </summary>
	[global::System.Serializable]
	internal sealed class CustomizesKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		/// <summary>
		/// The constructor is empty and internal, so only this assembly can create the function.
		/// All behaviour is in Invoke.
		/// </summary>
		[DebuggerNonUserCode]
		internal CustomizesKeywordIdentifier()
		{
		}

		/// <summary>
		/// Gets its result in two steps from the same symbol: the text comes from GetInput(1), and
		/// the position comes from TokenPosition.Of with index 1 and the name T_CUSTOMIZES. If the
		/// grammar rule puts this token at another index, both places must change together.
		/// </summary>
		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// GetInput numbers right-hand-side symbols from 1. The cast needs symbol 1 to carry a
			// string. Any other boxed type throws InvalidCastException here. A null passes the
			// cast but throws NullReferenceException at Trim on the next line.
			string text = (string)parseState.GetInput(1);
			// Trim with a one-quote array removes every leading and trailing double quote, not
			// just one pair. A quoted Customer becomes Customer, doubled quotes on both ends also
			// give Customer, a"b keeps its inner quote, and a token that is only quotes becomes
			// the empty string.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_CUSTOMIZES", parseState));
		}

		/// <summary>
		/// Static and read-only. Since Invoke reads nothing but its argument, one object can serve
		/// every parser call.
		/// </summary>
		internal static readonly global::Vallavan.Syntax.Parser.CustomizesKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.CustomizesKeywordIdentifier();
	}

	/// <summary>
	/// Same shape as the Customizes function. Only the token name given to TokenPosition.Of
	/// differs, here T_REPORT.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ReportKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ReportKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Returns null only if the parse state stored null for symbol 1. In that case the Trim
			// call on the next line fails before any Identifier is built.
			string text = (string)parseState.GetInput(1);
			// Only double quotes are removed. Spaces and other characters stay, so text with a
			// space on each side keeps both spaces. Letter case is not changed either.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_REPORT", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ReportKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ReportKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Action token. The text of symbol 1 becomes the Identifier name, tagged with a
	/// position looked up under T_ACTION.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ActionKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ActionKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Takes the raw token text. An unquoted Action passes through Trim unchanged, because
			// Trim with a character list leaves a string alone when neither end matches.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_ACTION", parseState));
		}

		/// <summary>
		/// Shared instance used wherever this function value is needed. Creating further copies
		/// would behave the same, because the class has no fields.
		/// </summary>
		internal static readonly global::Vallavan.Syntax.Parser.ActionKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ActionKeywordIdentifier();
	}

	/// <summary>
	/// Wraps the Rendering token as an Identifier. Its position is keyed by T_RENDERING.
	/// </summary>
	[global::System.Serializable]
	internal sealed class RenderingKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal RenderingKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The Identifier constructor takes the trimmed name first and the position second. The
			// result is boxed to object to fit the FSharpFunc return type, so callers must cast it
			// back.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_RENDERING", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.RenderingKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.RenderingKeywordIdentifier();
	}

	/// <summary>
	/// Handles a property-type token rather than a keyword. The steps are identical, and the
	/// position name is T_PROPERTYTYPE_OPTIONVALUES.
	/// </summary>
	[global::System.Serializable]
	internal sealed class OptionValuesPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal OptionValuesPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// A quoted OptionValues gives OptionValues. A value already free of quotes is returned
			// as it is.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_OPTIONVALUES", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.OptionValuesPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.OptionValuesPropertyTypeIdentifier();
	}

	/// <summary>
	/// Turns the Else token into an Identifier, with its position keyed by T_ELSE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ElseKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ElseKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Reads only symbol 1. Any later symbols in the rule are ignored by this function.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_ELSE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ElseKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ElseKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant for comma-separated enum literals. Its position name is
	/// T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS.
	/// </summary>
	[global::System.Serializable]
	internal sealed class CommaSeparatedEnumLiteralsPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal CommaSeparatedEnumLiteralsPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Commas inside the text are kept. Only double quotes at the two ends are removed, so
			// a quoted a,b becomes a,b.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.CommaSeparatedEnumLiteralsPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.CommaSeparatedEnumLiteralsPropertyTypeIdentifier();
	}

	/// <summary>
	/// Property-type variant whose position is looked up under T_PROPERTYTYPE_LITERAL.
	/// </summary>
	[global::System.Serializable]
	internal sealed class LiteralPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal LiteralPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// The string must already be the whole token text. Nothing here splits it or checks it
			// against a keyword list.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LITERAL", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.LiteralPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.LiteralPropertyTypeIdentifier();
	}

	/// <summary>
	/// Builds an Identifier from the Group token, tagged through T_GROUP.
	/// </summary>
	[global::System.Serializable]
	internal sealed class GroupKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal GroupKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// If quoting is unbalanced, both ends are still trimmed on their own. A Group with a
			// quote only at the start becomes Group.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_GROUP", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.GroupKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.GroupKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Type token, with its position keyed by T_TYPE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TypeKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TypeKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Another Type-named member elsewhere would not clash with this one. Each function
			// reads its own parse state argument and keeps nothing between calls.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_TYPE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TypeKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.TypeKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Where token. The position is looked up with T_WHERE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class WhereKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal WhereKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// An empty token text stays empty after Trim, and the Identifier is still created with
			// that empty name.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_WHERE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.WhereKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.WhereKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant for table views. Its position name is T_PROPERTYTYPE_TABLEVIEW.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TableViewPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TableViewPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The token name here is a fixed literal. Renaming the token elsewhere in the grammar
			// means changing this string as well, or TokenPosition.Of is asked for a name that no
			// longer matches.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_TABLEVIEW", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TableViewPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.TableViewPropertyTypeIdentifier();
	}

	/// <summary>
	/// Handles the RequestPage token, keyed by T_REQUESTPAGE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class RequestPageKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal RequestPageKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Case is kept as written. RequestPage and requestpage give different Identifier names
			// here.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_REQUESTPAGE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.RequestPageKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.RequestPageKeywordIdentifier();
	}

	/// <summary>
	/// Identifier for the Assembly token, with its position taken under T_ASSEMBLY.
	/// </summary>
	[global::System.Serializable]
	internal sealed class AssemblyKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal AssemblyKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// The parse state is only read. The stack value for symbol 1 stays in place for the
			// parser.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_ASSEMBLY", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.AssemblyKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.AssemblyKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Array token, keyed by T_ARRAY.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ArrayKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ArrayKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The position is computed after the trim, but it reads the parse state, not the
			// trimmed text. Removing quotes therefore does not shift the position passed on.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_ARRAY", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ArrayKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ArrayKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Table token, tagged through T_TABLE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TableKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TableKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// A quoted Table gives Table. An unquoted Table gives the same result, so both
			// spellings yield the same name.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_TABLE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TableKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.TableKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Xor token, keyed by T_XOR.
	/// </summary>
	[global::System.Serializable]
	internal sealed class XorKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal XorKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Symbol 1 is expected to be a string. Other symbol kinds need their own handling,
			// because the cast here does not convert.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_XOR", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.XorKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.XorKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant for member references. Its position name is
	/// T_PROPERTYTYPE_MEMBERREFERENCE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class MemberReferencePropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal MemberReferencePropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Dots and other punctuation in the text stay. A quoted a.b becomes a.b, with only the
			// outer quotes gone.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_MEMBERREFERENCE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.MemberReferencePropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.MemberReferencePropertyTypeIdentifier();
	}

	/// <summary>
	/// Handles the System token, keyed by T_SYSTEM.
	/// </summary>
	[global::System.Serializable]
	internal sealed class SystemKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal SystemKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The new char array is allocated on every call. The result does not depend on the
			// array being shared.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_SYSTEM", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.SystemKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.SystemKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant that shares one token for labels and enum literals. Its position name
	/// is T_PROPERTYTYPE_LABELORENUMLITERAL.
	/// </summary>
	[global::System.Serializable]
	internal sealed class LabelOrEnumLiteralPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal LabelOrEnumLiteralPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The Identifier records only the trimmed name. No flag tells a label apart from an
			// enum literal.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LABELORENUMLITERAL", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.LabelOrEnumLiteralPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.LabelOrEnumLiteralPropertyTypeIdentifier();
	}

	/// <summary>
	/// Identifier from the TextConst token, with its position keyed by T_TEXTCONST.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TextConstKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TextConstKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Reads the same slot as every other function in this class. The slot number is fixed
			// at 1, not passed in.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_TEXTCONST", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TextConstKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.TextConstKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant for object references. Its position name is
	/// T_PROPERTYTYPE_OBJECTREFERENCE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ObjectReferencePropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ObjectReferencePropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Three quotes at the start and one at the end still give the bare name, because Trim
			// keeps removing quotes until a different character is reached.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_OBJECTREFERENCE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ObjectReferencePropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.ObjectReferencePropertyTypeIdentifier();
	}

	/// <summary>
	/// Handles the DotNet token, keyed by T_DOTNET.
	/// </summary>
	[global::System.Serializable]
	internal sealed class DotNetKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal DotNetKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Like the others, this throws rather than returning a fallback when symbol 1 is
			// missing or not a string.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_DOTNET", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.DotNetKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.DotNetKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the MoveBefore token, tagged through T_MOVEBEFORE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class MoveBeforeKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal MoveBeforeKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Spaces inside a quoted multi-word name are kept, so a quoted Move Before becomes
			// Move Before.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_MOVEBEFORE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.MoveBeforeKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.MoveBeforeKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Fields token, with its position under T_FIELDS.
	/// </summary>
	[global::System.Serializable]
	internal sealed class FieldsKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal FieldsKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Reads the value once into a local, so the cast happens once per call.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_FIELDS", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.FieldsKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.FieldsKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Sum token, keyed by T_SUM.
	/// </summary>
	[global::System.Serializable]
	internal sealed class SumKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal SumKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The same input always gives an equal name. The result depends only on the symbol
			// text and on what TokenPosition.Of returns for this parse state.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_SUM", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.SumKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.SumKeywordIdentifier();
	}

	/// <summary>
	/// Handles the TestRequestPage token, tagged through T_TESTREQUESTPAGE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TestRequestPageKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TestRequestPageKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// A quoted TestRequestPage becomes TestRequestPage. The name is not split or changed
			// in any other way.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_TESTREQUESTPAGE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TestRequestPageKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.TestRequestPageKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the SystemPart token, keyed by T_SYSTEMPART.
	/// </summary>
	[global::System.Serializable]
	internal sealed class SystemPartKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal SystemPartKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// If symbol 1 holds a non-string value, this is where the call fails, before
			// TokenPosition.Of runs.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_SYSTEMPART", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.SystemPartKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.SystemPartKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant for permissions. Its position name is T_PROPERTYTYPE_PERMISSION.
	/// </summary>
	[global::System.Serializable]
	internal sealed class PermissionPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal PermissionPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Trimming the quotes turns quoted and unquoted spellings into the same name, for
			// example a quoted Permission and a bare Permission.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_PERMISSION", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.PermissionPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.PermissionPropertyTypeIdentifier();
	}

	/// <summary>
	/// Handles the PermissionSetExtension token, keyed by T_PERMISSIONSETEXTENSION.
	/// </summary>
	[global::System.Serializable]
	internal sealed class PermissionSetExtensionKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal PermissionSetExtensionKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Builds a fresh Identifier on every call. The shared function instance does not cache
			// results.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PERMISSIONSETEXTENSION", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.PermissionSetExtensionKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.PermissionSetExtensionKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Const token, with its position under T_CONST.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ConstKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ConstKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Const and TextConst have separate functions. Their only difference is the token name
			// passed for the position.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_CONST", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ConstKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ConstKeywordIdentifier();
	}

	/// <summary>
	/// Handles the TextAttribute token, tagged through T_TEXTATTRIBUTE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TextAttributeKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TextAttributeKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Only the character '"' is in the trim list, so single quotes around the text are
			// kept.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_TEXTATTRIBUTE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TextAttributeKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.TextAttributeKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Views token, keyed by T_VIEWS.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ViewsKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ViewsKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// The input index and the position index are both 1. That keeps the name and its
			// location tied to the same symbol.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_VIEWS", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ViewsKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ViewsKeywordIdentifier();
	}

	/// <summary>
	/// Handles the MoveFirst token, with its position under T_MOVEFIRST.
	/// </summary>
	[global::System.Serializable]
	internal sealed class MoveFirstKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal MoveFirstKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// A bare MoveFirst passes unchanged. A quoted one loses only its outer quotes.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_MOVEFIRST", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.MoveFirstKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.MoveFirstKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the While token, keyed by T_WHILE.
	/// </summary>
	[global::System.Serializable]
	internal sealed class WhileKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal WhileKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Reading from the parse state does not advance it, so calling this twice on the same
			// state gives equal names.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_WHILE", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.WhileKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.WhileKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Implements token, tagged through T_IMPLEMENTS.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ImplementsKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ImplementsKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The returned object is always an Identifier. A caller can cast it straight back
			// without a type test.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_IMPLEMENTS", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ImplementsKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ImplementsKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Repeater token, keyed by T_REPEATER.
	/// </summary>
	[global::System.Serializable]
	internal sealed class RepeaterKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal RepeaterKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Any string is accepted as it is. Length and content are not checked before trimming.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_REPEATER", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.RepeaterKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.RepeaterKeywordIdentifier();
	}

	/// <summary>
	/// Handles the Ascending token, with its position under T_ASCENDING.
	/// </summary>
	[global::System.Serializable]
	internal sealed class AscendingKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal AscendingKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// A quoted Ascending becomes Ascending. The name passed to the Identifier never starts
			// or ends with a double quote.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_ASCENDING", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.AscendingKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.AscendingKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Record token, keyed by T_RECORD.
	/// </summary>
	[global::System.Serializable]
	internal sealed class RecordKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal RecordKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Record and ReportExtension use the same steps. Only the token name for the position
			// sets them apart.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_RECORD", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.RecordKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.RecordKeywordIdentifier();
	}

	/// <summary>
	/// Handles the ReportExtension token, tagged through T_REPORTEXTENSION.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ReportExtensionKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ReportExtensionKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// Tabs and line breaks at the ends are not in the trim list, so they stay in the name.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_REPORTEXTENSION", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ReportExtensionKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ReportExtensionKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the SystemAction token, keyed by T_SYSTEMACTION.
	/// </summary>
	[global::System.Serializable]
	internal sealed class SystemActionKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal SystemActionKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// The value stays a string here, and only the trim is applied before use.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_SYSTEMACTION", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.SystemActionKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.SystemActionKeywordIdentifier();
	}

	/// <summary>
	/// Property-type variant for text expressions. Its position name is
	/// T_PROPERTYTYPE_TEXTEXPRESSION.
	/// </summary>
	[global::System.Serializable]
	internal sealed class TextExpressionPropertyTypeIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal TextExpressionPropertyTypeIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// An expression held in quotes loses only the outer quotes. Operators and quotes
			// inside stay, so a quoted a"+"b becomes a"+"b.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_TEXTEXPRESSION", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.TextExpressionPropertyTypeIdentifier Instance = new global::Vallavan.Syntax.Parser.TextExpressionPropertyTypeIdentifier();
	}

	/// <summary>
	/// Handles the AssertError token, with its position under T_ASSERTERROR.
	/// </summary>
	[global::System.Serializable]
	internal sealed class AssertErrorKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal AssertErrorKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// A failure here propagates out of Invoke as an exception. Nothing in this method
			// catches it.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_ASSERTERROR", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.AssertErrorKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.AssertErrorKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Div token, keyed by T_DIV.
	/// </summary>
	[global::System.Serializable]
	internal sealed class DivKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal DivKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// A quoted Div gives Div, so the operator word ends up as a plain name.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_DIV", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.DivKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.DivKeywordIdentifier();
	}

	/// <summary>
	/// Handles the For token, tagged through T_FOR.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ForKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ForKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// Both GetInput and TokenPosition.Of need this exact parse state. A state kept from an
			// earlier call would give that call's symbol instead.
			string text = (string)parseState.GetInput(1);
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_FOR", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ForKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ForKeywordIdentifier();
	}

	/// <summary>
	/// Identifier from the Then token, keyed by T_THEN.
	/// </summary>
	[global::System.Serializable]
	internal sealed class ThenKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		[DebuggerNonUserCode]
		internal ThenKeywordIdentifier()
		{
		}

		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			string text = (string)parseState.GetInput(1);
			// The trim and position steps match every sibling here. Changing the quote rule means
			// changing all of these methods alike.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_THEN", parseState));
		}

		internal static readonly global::Vallavan.Syntax.Parser.ThenKeywordIdentifier Instance = new global::Vallavan.Syntax.Parser.ThenKeywordIdentifier();
	}

	[global::System.Serializable]
	internal sealed partial class ModifyKeywordIdentifier : global::Microsoft.FSharp.Core.FSharpFunc<global::FSharp.Text.Parsing.IParseState, object>
	{
		/// <summary>
		/// The constructor is internal and empty, as in the other functions. Modify has no fields,
		/// so it is stateless as well.
		/// </summary>
		[DebuggerNonUserCode]
		internal ModifyKeywordIdentifier()
		{
		}

		/// <summary>
		/// Same steps as the others, with T_MODIFY as the position name. The text and the location
		/// both come from symbol 1.
		/// </summary>
		public override object Invoke(global::FSharp.Text.Parsing.IParseState parseState)
		{
			// The same cast rules apply: a non-string throws InvalidCastException, and null fails
			// at Trim.
			string text = (string)parseState.GetInput(1);
			// A quoted Modify becomes Modify. An unquoted Modify is returned unchanged.
			return new global::Vallavan.Syntax.Identifier(text.Trim(new char[]
			{
				'"'
			}), global::ParserHelper.TokenPosition.Of(1, "T_MODIFY", parseState));
		}
	}
}
