using System;
using System.Diagnostics;
using FSharp.Text.Parsing;
using Microsoft.FSharp.Core;
using static ParserHelper;
namespace Vallavan.Syntax
{
  public static partial class Parser
  {
    [Serializable]
    internal sealed class PropertyTypeLiteralOrEnumLiteralAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeLiteralOrEnumLiteralAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_LITERALORENUMLITERAL", parseState));
      }

      internal static readonly PropertyTypeLiteralOrEnumLiteralAsIdentifier Instance = new PropertyTypeLiteralOrEnumLiteralAsIdentifier();
    }

    [Serializable]
    internal sealed class ControlAddInAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ControlAddInAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_CONTROLADDIN", parseState));
      }

      internal static readonly ControlAddInAsIdentifier Instance = new ControlAddInAsIdentifier();
    }

    [Serializable]
    internal sealed class ExistAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ExistAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_EXIST", parseState));
      }

      internal static readonly ExistAsIdentifier Instance = new ExistAsIdentifier();
    }

    [Serializable]
    internal sealed class AreaAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal AreaAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_AREA", parseState));
      }

      internal static readonly AreaAsIdentifier Instance = new AreaAsIdentifier();
    }

    [Serializable]
    internal sealed class FieldGroupsAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal FieldGroupsAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_FIELDGROUPS", parseState));
      }

      internal static readonly FieldGroupsAsIdentifier Instance = new FieldGroupsAsIdentifier();
    }

    [Serializable]
    internal sealed class LabelAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal LabelAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_LABEL", parseState));
      }

      internal static readonly LabelAsIdentifier Instance = new LabelAsIdentifier();
    }

    [Serializable]
    internal sealed class MinAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal MinAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_MIN", parseState));
      }

      internal static readonly MinAsIdentifier Instance = new MinAsIdentifier();
    }

    [Serializable]
    internal sealed class ToAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ToAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_TO", parseState));
      }

      internal static readonly ToAsIdentifier Instance = new ToAsIdentifier();
    }

    [Serializable]
    internal sealed class CueGroupAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal CueGroupAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_CUEGROUP", parseState));
      }

      internal static readonly CueGroupAsIdentifier Instance = new CueGroupAsIdentifier();
    }

    [Serializable]
    internal sealed class ProtectedAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ProtectedAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROTECTED", parseState));
      }

      internal static readonly ProtectedAsIdentifier Instance = new ProtectedAsIdentifier();
    }

#if REPEATED_IN_KEYWORD_AS_IDENTIFIER_CALLS
    [Serializable]
    internal sealed class TableDataAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal TableDataAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_TABLEDATA", parseState));
      }

      internal static readonly TableDataAsIdentifier Instance = new TableDataAsIdentifier();
    }
#endif

    [Serializable]
    internal sealed class FieldAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal FieldAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_FIELD", parseState));
      }

      internal static readonly FieldAsIdentifier Instance = new FieldAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeStringLiteralAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeStringLiteralAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_STRINGLITERAL", parseState));
      }

      internal static readonly PropertyTypeStringLiteralAsIdentifier Instance = new PropertyTypeStringLiteralAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeImageAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeImageAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_IMAGE", parseState));
      }

      internal static readonly PropertyTypeImageAsIdentifier Instance = new PropertyTypeImageAsIdentifier();
    }

    [Serializable]
    internal sealed class FieldAttributeAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal FieldAttributeAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_FIELDATTRIBUTE", parseState));
      }

      internal static readonly FieldAttributeAsIdentifier Instance = new FieldAttributeAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeCommaSeparatedIdentifierEqualsStringListAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeCommaSeparatedIdentifierEqualsStringListAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST", parseState));
      }

      internal static readonly PropertyTypeCommaSeparatedIdentifierEqualsStringListAsIdentifier Instance = new PropertyTypeCommaSeparatedIdentifierEqualsStringListAsIdentifier();
    }

    [Serializable]
    internal sealed class ChartPartAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ChartPartAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_CHARTPART", parseState));
      }

      internal static readonly ChartPartAsIdentifier Instance = new ChartPartAsIdentifier();
    }

    [Serializable]
    internal sealed class ProfileExtensionAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ProfileExtensionAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROFILEEXTENSION", parseState));
      }

      internal static readonly ProfileExtensionAsIdentifier Instance = new ProfileExtensionAsIdentifier();
    }

    [Serializable]
    internal sealed class InterfaceAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal InterfaceAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_INTERFACE", parseState));
      }

      internal static readonly InterfaceAsIdentifier Instance = new InterfaceAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeIntegerExpressionAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeIntegerExpressionAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_INTEGEREXPRESSION", parseState));
      }

      internal static readonly PropertyTypeIntegerExpressionAsIdentifier Instance = new PropertyTypeIntegerExpressionAsIdentifier();
    }

    [Serializable]
    internal sealed class ActionsAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ActionsAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_ACTIONS", parseState));
      }

      internal static readonly ActionsAsIdentifier Instance = new ActionsAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeCommaSeparatedReferencesAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeCommaSeparatedReferencesAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDREFERENCES", parseState));
      }

      internal static readonly PropertyTypeCommaSeparatedReferencesAsIdentifier Instance = new PropertyTypeCommaSeparatedReferencesAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeCommaSeparatedIdentifierOrLiteralAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeCommaSeparatedIdentifierOrLiteralAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL", parseState));
      }

      internal static readonly PropertyTypeCommaSeparatedIdentifierOrLiteralAsIdentifier Instance = new PropertyTypeCommaSeparatedIdentifierOrLiteralAsIdentifier();
    }

    [Serializable]
    internal sealed class FieldGroupAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal FieldGroupAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_FIELDGROUP", parseState));
      }

      internal static readonly FieldGroupAsIdentifier Instance = new FieldGroupAsIdentifier();
    }

    [Serializable]
    internal sealed class OptionAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal OptionAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_OPTION", parseState));
      }

      internal static readonly OptionAsIdentifier Instance = new OptionAsIdentifier();
    }

    [Serializable]
    internal sealed class ExtendsAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal ExtendsAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_EXTENDS", parseState));
      }

      internal static readonly ExtendsAsIdentifier Instance = new ExtendsAsIdentifier();
    }

    [Serializable]
    internal sealed class TableExtensionAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal TableExtensionAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_TABLEEXTENSION", parseState));
      }

      internal static readonly TableExtensionAsIdentifier Instance = new TableExtensionAsIdentifier();
    }

    [Serializable]
    internal sealed class IsAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal IsAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_IS", parseState));
      }

      internal static readonly IsAsIdentifier Instance = new IsAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeReferenceAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeReferenceAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_REFERENCE", parseState));
      }

      internal static readonly PropertyTypeReferenceAsIdentifier Instance = new PropertyTypeReferenceAsIdentifier();
    }

    [Serializable]
    internal sealed class EnumExtensionAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal EnumExtensionAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_ENUMEXTENSION", parseState));
      }

      internal static readonly EnumExtensionAsIdentifier Instance = new EnumExtensionAsIdentifier();
    }

    [Serializable]
    internal sealed class MoveAfterAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal MoveAfterAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_MOVEAFTER", parseState));
      }

      internal static readonly MoveAfterAsIdentifier Instance = new MoveAfterAsIdentifier();
    }

    [Serializable]
    internal sealed class EnumAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal EnumAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_ENUM", parseState));
      }

      internal static readonly EnumAsIdentifier Instance = new EnumAsIdentifier();
    }

    [Serializable]
    internal sealed class EntitlementAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal EntitlementAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_ENTITLEMENT", parseState));
      }

      internal static readonly EntitlementAsIdentifier Instance = new EntitlementAsIdentifier();
    }

#if REPEATED_IN_KEYWORD_AS_IDENTIFIER_CALLS
    [Serializable]
    internal sealed class PageAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PageAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PAGE", parseState));
      }

      internal static readonly PageAsIdentifier Instance = new PageAsIdentifier();
    }

    [Serializable]
    internal sealed class IdAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal IdAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_ID", parseState));
      }

      internal static readonly IdAsIdentifier Instance = new IdAsIdentifier();
    }
#endif

    [Serializable]
    internal sealed class DataSetAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal DataSetAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_DATASET", parseState));
      }

      internal static readonly DataSetAsIdentifier Instance = new DataSetAsIdentifier();
    }

#if REPEATED_IN_KEYWORD_AS_IDENTIFIER_CALLS
    [Serializable]
    internal sealed class FileUploadActionAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal FileUploadActionAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_FILEUPLOADACTION", parseState));
      }

      internal static readonly FileUploadActionAsIdentifier Instance = new FileUploadActionAsIdentifier();
    }

    [Serializable]
    internal sealed class CaseAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal CaseAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_CASE", parseState));
      }

      internal static readonly CaseAsIdentifier Instance = new CaseAsIdentifier();
    }
#endif

    [Serializable]
    internal sealed class PropertyTypeDataItemLinkAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeDataItemLinkAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_DATAITEMLINK", parseState));
      }

      internal static readonly PropertyTypeDataItemLinkAsIdentifier Instance = new PropertyTypeDataItemLinkAsIdentifier();
    }

    [Serializable]
    internal sealed class PropertyTypeTableRelationAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeTableRelationAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_TABLERELATION", parseState));
      }

      internal static readonly PropertyTypeTableRelationAsIdentifier Instance = new PropertyTypeTableRelationAsIdentifier();
    }

#if REPEATED_IN_KEYWORD_AS_IDENTIFIER_CALLS
    [Serializable]
    internal sealed class TemporaryAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal TemporaryAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_TEMPORARY", parseState));
      }

      internal static readonly TemporaryAsIdentifier Instance = new TemporaryAsIdentifier();
    }

    [Serializable]
    internal sealed class NamespaceAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal NamespaceAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_NAMESPACE", parseState));
      }

      internal static readonly NamespaceAsIdentifier Instance = new NamespaceAsIdentifier();
    }
#endif

    [Serializable]
    internal sealed class PropertyTypeOrderByAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal PropertyTypeOrderByAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_PROPERTYTYPE_ORDERBY", parseState));
      }

      internal static readonly PropertyTypeOrderByAsIdentifier Instance = new PropertyTypeOrderByAsIdentifier();
    }

#if REPEATED_IN_KEYWORD_AS_IDENTIFIER_CALLS
    [Serializable]
    internal sealed class LocalAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal LocalAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_LOCAL", parseState));
      }

      internal static readonly LocalAsIdentifier Instance = new LocalAsIdentifier();
    }

    [Serializable]
    internal sealed class LayoutAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal LayoutAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_LAYOUT", parseState));
      }

      internal static readonly LayoutAsIdentifier Instance = new LayoutAsIdentifier();
    }
#endif

    [Serializable]
    internal sealed class TriggerAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal TriggerAsIdentifier()
      {
      }
      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_TRIGGER", parseState));
      }

      internal static readonly TriggerAsIdentifier Instance = new TriggerAsIdentifier();
    }

#if REPEATED_IN_KEYWORD_AS_IDENTIFIER_CALLS
    [Serializable]
    internal sealed partial class FixedAsIdentifier : FSharpFunc<IParseState, object>
    {
      [DebuggerNonUserCode]
      internal FixedAsIdentifier()
      {
      }

      public override object Invoke(IParseState parseState)
      {
        return new Identifier(((string) parseState.GetInput(1)).Trim('"'), TokenPosition.Of(1, "T_FIXED", parseState));
      }
    }
#endif
  }
}
