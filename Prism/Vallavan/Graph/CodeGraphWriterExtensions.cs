/*
 * Writes code-graph nodes and edges through an ICodeGraphWriter, with one extension method for
 * each kind of syntax construct. Each node method opens a node with StartWriteNode, writes its
 * properties with WriteProperty, and closes it with StopWriteNode, returning the id that call
 * yields so callers can attach edges to the node. Edge methods wrap their properties between
 * StartWriteEdge and StopWriteEdge in the same way, so every property written in between belongs
 * to the open edge. An optional part of a construct adds a property only when present; F# options
 * arrive as null when None. SequenceWriter numbers the successive edges from one source with an
 * increasing SeqNo edge property.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Syntax;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Vallavan.Graph;

public static partial class CodeGraphWriterExtensions
{
  /// <summary>
  /// Writes an edge only if target has an entry in objectIndex, using the mapped id as the edge
  /// end. With objectIndex {5→12}, target 5 gives an edge sourceId→12. Target 7 writes nothing and
  /// raises no error.
  /// </summary>
  public static void WriteMappedEdge(this ICodeGraphWriter @this, int sourceId, EdgeLabel label, int target, IReadOnlyDictionary<int, int> objectIndex)
  {
    if (objectIndex.TryGetValue(target, out int target2))
    {
      @this.StartWriteEdge(sourceId, label, target2);
      @this.StopWriteEdge();
    }
  }

  /// <summary>
  /// Writes a typed edge from sourceId to targetId and records size details of td as edge
  /// properties. Throws before anything is written if label is not one of the five type-edge
  /// labels.
  /// </summary>
  public static void WriteTypeEdge(this ICodeGraphWriter @this, int sourceId, EdgeLabel label, TypeDefinition td, int targetId)
  {
    switch (label)
    {
      case EdgeLabel.VariableType:
      case EdgeLabel.ParameterType:
      case EdgeLabel.ReturnType:
      case EdgeLabel.FieldType:
      case EdgeLabel.ExpressionType:
        break;
      default:
        throw new Exception($"Unexpected label for type edge: {label}");
    }
    @this.StartWriteEdge(sourceId, label, targetId);
    TypeDefinition td2;
    // For an array, Item1 is written as the Dimensions property and the element type Item2 is used
    // below. This lets the element's length limit or temporary flag land on the same edge as the
    // dimensions.
    if (td is TypeDefinition.TypeArray typeArray)
    {
      TypeDefinition item = typeArray.Item2;
      FSharpList<int> item2 = typeArray.Item1;
      @this.WriteProperty(EdgePropertyName.Dimensions, item2);
      td2 = item;
    }
    else
      td2 = td;
    switch (td2)
    {
      // A code type always carries a length, so MaxLength is written unconditionally. For example,
      // a code type holding 20 writes MaxLength 20.
      case TypeDefinition.TypeCode typeCode:
        int item4 = typeCode.Item1;
        @this.WriteProperty(EdgePropertyName.MaxLength, item4);
        break;
      // For text, MaxLength is written only when the option holds a value: Some 30 writes 30, and
      // None writes no MaxLength.
      case TypeDefinition.TypeText typeText:
        FSharpOption<int> item3 = typeText.Item1;
        if (item3 != null)
          @this.WriteProperty(EdgePropertyName.MaxLength, item3.Value);
        break;
      case TypeDefinition.TypeSecretText typeSecretText:
        FSharpOption<int> item5 = typeSecretText.Item1;
        if (item5 != null)
          @this.WriteProperty(EdgePropertyName.MaxLength, item5.Value);
        break;
      // Types without a length reach this branch, and only a temporary record adds a property,
      // Temporary = true.
      default:
        if (td2.IsTypeTemporaryRecord)
          @this.WriteProperty(EdgePropertyName.Temporary, true);
        break;
    }
    @this.StopWriteEdge();
  }

  /// <summary>
  /// Writes a Procedure node with name and start position and returns its id.
  /// </summary>
  public static int WriteProcedureNode(this ICodeGraphWriter @this, Identifier id, ProcedureScope ps)
  {
    @this.StartWriteNode(NodeLabel.Procedure);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    // No AccessModifier is written when the scope's tag is 3. Every other tag is turned into text
    // by ProcedureAccessModifier.toSemanticString.
    if (ps.Tag != 3)
      @this.WriteProperty(NodePropertyName.AccessModifier, NodePropertyValues.ProcedureAccessModifier.toSemanticString(ps));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteEventNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.Event);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteTriggerNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.Trigger);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteAnnotationNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.Annotation);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// The node label comes from objectType.toNodeLabel, so one method serves every object kind. No
  /// Position is written. No is written only for ValueSome (tag 1).
  /// </summary>
  public static int WriteObjectTypeNode(this ICodeGraphWriter @this, ObjectType objectType, string name, FSharpValueOption<int> no)
  {
    @this.StartWriteNode(objectType.toNodeLabel());
    @this.WriteProperty(NodePropertyName.Name, name);
    if (no.Tag == 1)
      @this.WriteProperty(NodePropertyName.No, no.Value);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Writes a Variable node, adding AccessModifier "protected" in one case only.
  /// </summary>
  public static int WriteVariableNode(this ICodeGraphWriter @this, Identifier id, VariableScope scope)
  {
    @this.StartWriteNode(NodeLabel.Variable);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    // "protected" is written only for a Global scope whose Item is non-null. Local variables and
    // globals with a null Item get no AccessModifier.
    if (!scope.IsLocal && scope is VariableScope.Global global && global.Item != null)
      @this.WriteProperty(NodePropertyName.AccessModifier, "protected");
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteReturnVariableNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.ReturnVariable);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteParameterNode(this ICodeGraphWriter @this, Identifier id, ParameterEvaluation pe)
  {
    @this.StartWriteNode(NodeLabel.Parameter);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    // Any tag other than 0 marks the parameter with IsVar = true. Tag 0 writes no IsVar property
    // at all, rather than writing false.
    if (pe.Tag != 0)
      @this.WriteProperty(NodePropertyName.IsVar, true);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Unlike the field group below, a field's No is required and always written.
  /// </summary>
  public static int WriteFieldNode(this ICodeGraphWriter @this, Identifier id, int no)
  {
    @this.StartWriteNode(NodeLabel.Field);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    @this.WriteProperty(NodePropertyName.No, no);
    return @this.StopWriteNode();
  }

  public static int WriteKeyNode(this ICodeGraphWriter @this, Identifier id, bool enabled)
  {
    @this.StartWriteNode(NodeLabel.Key);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    @this.WriteProperty(NodePropertyName.Enabled, enabled);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// No is written only when the option is Some, so a field group may lack it.
  /// </summary>
  public static int WriteFieldGroupNode(this ICodeGraphWriter @this, Identifier id, FSharpOption<int> no)
  {
    @this.StartWriteNode(NodeLabel.FieldGroup);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    if (no != null)
      @this.WriteProperty(NodePropertyName.No, no.Value);
    return @this.StopWriteNode();
  }

  public static int WriteChartPartControlNode(this ICodeGraphWriter @this, Identifier id, Identifier typ)
  {
    @this.StartWriteNode(NodeLabel.ChartPartControl);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    @this.WriteProperty(NodePropertyName.Type, typ.Name);
    return @this.StopWriteNode();
  }

  public static int WriteSystemPartControlNode(this ICodeGraphWriter @this, Identifier id, Identifier typ)
  {
    @this.StartWriteNode(NodeLabel.SystemPartControl);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    @this.WriteProperty(NodePropertyName.Type, typ.Name);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Control and action modification nodes record no Name, only the identifier's start position
  /// and, where given, the positioning text.
  /// </summary>
  public static int WriteMoveControlNode(this ICodeGraphWriter @this, Positioning positioning, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.MoveControl);
    @this.WriteProperty(NodePropertyName.Positioning, NodePropertyValues.Positioning.toSemanticString(positioning));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteModifyControlNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.ModifyControl);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteAddControlsNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.AddControls);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteMoveActionNode(this ICodeGraphWriter @this, Positioning positioning, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.MoveAction);
    @this.WriteProperty(NodePropertyName.Positioning, NodePropertyValues.Positioning.toSemanticString(positioning));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteAddActionsNode(this ICodeGraphWriter @this, Positioning positioning, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.AddActions);
    @this.WriteProperty(NodePropertyName.Positioning, NodePropertyValues.Positioning.toSemanticString(positioning));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteModifyActionNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.ModifyAction);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// With a name, both Name and Position come from idOpt. Without one, only Position is written,
  /// taken from keywordId so the node still points at source text. Positioning is written in both
  /// cases.
  /// </summary>
  public static int WriteAddViewsNode(this ICodeGraphWriter @this, Positioning positioning, FSharpOption<Identifier> idOpt, Identifier keywordId)
  {
    @this.StartWriteNode(NodeLabel.AddViews);
    if (idOpt != null)
    {
      @this.WriteProperty(NodePropertyName.Name, idOpt.Value.Name);
      @this.WriteProperty(NodePropertyName.Position, idOpt.Value.Position.StartIndex);
    }
    else
    {
      @this.WriteProperty(NodePropertyName.Position, keywordId.Position.StartIndex);
    }
    @this.WriteProperty(NodePropertyName.Positioning, NodePropertyValues.Positioning.toSemanticString(positioning));
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Same layout as WriteAddViewsNode: the name's position when present, otherwise the keyword's,
  /// then Positioning.
  /// </summary>
  public static int WriteMoveViewNode(this ICodeGraphWriter @this, Positioning positioning, FSharpOption<Identifier> idOpt, Identifier keywordId)
  {
    @this.StartWriteNode(NodeLabel.MoveView);
    if (idOpt != null)
    {
      @this.WriteProperty(NodePropertyName.Name, idOpt.Value.Name);
      @this.WriteProperty(NodePropertyName.Position, idOpt.Value.Position.StartIndex);
    }
    else
    {
      @this.WriteProperty(NodePropertyName.Position, keywordId.Position.StartIndex);
    }
    @this.WriteProperty(NodePropertyName.Positioning, NodePropertyValues.Positioning.toSemanticString(positioning));
    return @this.StopWriteNode();
  }

  public static int WriteModifyViewNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.ModifyView);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// StringValue is written only for ValueSome (tag 1). attrsOpt is passed to WriteLabelAttributes
  /// while the node is still open, so any attributes it writes belong to this node, even when
  /// attrsOpt is None.
  /// </summary>
  public static int WriteReportRenderingNode(this ICodeGraphWriter @this, Identifier id, FSharpValueOption<string> str, FSharpOption<LabelAttributes> attrsOpt)
  {
    @this.StartWriteNode(NodeLabel.ReportRendering);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    if (str.Tag == 1)
      @this.WriteProperty(NodePropertyName.StringValue, str.Value);
    @this.WriteLabelAttributes(attrsOpt);
    return @this.StopWriteNode();
  }

  public static int WriteEnumValueNode(this ICodeGraphWriter @this, Identifier id, int value)
  {
    @this.StartWriteNode(NodeLabel.EnumValue);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    @this.WriteProperty(NodePropertyName.IntegerValue, value);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Alias is written, as the alias identifier's name, only when an alias is present.
  /// </summary>
  public static int WriteDotNetTypeNode(this ICodeGraphWriter @this, Identifier id, FSharpOption<Identifier> alias)
  {
    @this.StartWriteNode(NodeLabel.DotNetType);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    if (alias != null)
      @this.WriteProperty(NodePropertyName.Alias, alias.Value.Name);
    return @this.StopWriteNode();
  }

  internal static int WriteIdentifierNode(this ICodeGraphWriter @this, Identifier id, NodeLabel label)
  {
    @this.StartWriteNode(label);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Always writes exactly one node. A present identifier gives an OptionIdentifier node with name
  /// and position. None gives a bare OptionEmpty node, so the caller gets an id either way.
  /// </summary>
  public static int WriteOptionIdentifierNode(this ICodeGraphWriter @this, FSharpOption<Identifier> idOpt)
  {
    if (idOpt != null)
    {
      Identifier fsharpValue = idOpt.Value;
      @this.StartWriteNode(NodeLabel.OptionIdentifier);
      @this.WriteProperty(NodePropertyName.Name, fsharpValue.Name);
      @this.WriteProperty(NodePropertyName.Position, fsharpValue.Position.StartIndex);
      return @this.StopWriteNode();
    }
    @this.StartWriteNode(NodeLabel.OptionEmpty);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Picks the dispatcher label from the manipulation and runTrigger, writes an empty node with it,
  /// and links owner to it. For insert, modify and delete, tag 1 selects the Self label, tag 2 the
  /// Any label, and any other tag the Other label.
  /// </summary>
  public static int WriteDispatcherNode(this ICodeGraphWriter @this, TableManipulation manipulation, ThreeValuedLogic runTrigger, int owner)
  {
    NodeLabel label;
    switch (manipulation)
    {
      case TableManipulation.Insert:
        switch (runTrigger.Tag)
        {
          case 1:
            label = NodeLabel.SelfInsertDispatcher;
            break;
          case 2:
            label = NodeLabel.AnyInsertDispatcher;
            break;
          default:
            label = NodeLabel.OtherInsertDispatcher;
            break;
        }
        break;
      case TableManipulation.Modify:
        switch (runTrigger.Tag)
        {
          case 1:
            label = NodeLabel.SelfModifyDispatcher;
            break;
          case 2:
            label = NodeLabel.AnyModifyDispatcher;
            break;
          default:
            label = NodeLabel.OtherModifyDispatcher;
            break;
        }
        break;
      case TableManipulation.Delete:
        switch (runTrigger.Tag)
        {
          case 1:
            label = NodeLabel.SelfDeleteDispatcher;
            break;
          case 2:
            label = NodeLabel.AnyDeleteDispatcher;
            break;
          default:
            label = NodeLabel.OtherDeleteDispatcher;
            break;
        }
        break;
      case TableManipulation.Rename:
        // Rename has a single dispatcher label, and it is accepted only with tag 0. Any other tag
        // throws before a node is written.
        if (runTrigger.Tag == 0)
        {
          label = NodeLabel.RenameDispatcher;
          break;
        }
        throw new Exception("Rename dispatch not intended for this method");
      default:
        throw new Exception($"Unexpected discriminator: {manipulation}");
    }
    // The node must be closed before the edge is written, because its id only comes from
    // StopWriteNode. The returned id is the dispatcher's, not the owner's.
    @this.StartWriteNode(label);
    int ownDispatchId = @this.StopWriteNode();
    @this.StartWriteEdge(owner, EdgeLabel.Dispatcher, ownDispatchId);
    @this.StopWriteEdge();
    return ownDispatchId;
  }

  /// <summary>
  /// Maps each manipulation to a Pre or Post publisher label (timing tag 0 gives Pre, any other tag
  /// Post). WritePublisherNode is then called with that label and owner.
  /// </summary>
  public static int WriteEventPublisherNode(this ICodeGraphWriter @this, TableManipulation manipulation, EventPublisherTiming timing, int owner)
  {
    NodeLabel label;
    switch (manipulation)
    {
      case TableManipulation.Insert:
        if (timing.Tag != 0)
        {
          label = NodeLabel.PostInsertPublisher;
          break;
        }
        label = NodeLabel.PreInsertPublisher;
        break;
      case TableManipulation.Modify:
        label = timing.Tag == 0 ? NodeLabel.PreModifyPublisher : NodeLabel.PostModifyPublisher;
        break;
      case TableManipulation.Delete:
        label = timing.Tag == 0 ? NodeLabel.PreDeletePublisher : NodeLabel.PostDeletePublisher;
        break;
      case TableManipulation.Rename:
        label = timing.Tag == 0 ? NodeLabel.PreRenamePublisher : NodeLabel.PostRenamePublisher;
        break;
      default:
        throw new Exception($"Unexpected input: {manipulation} {timing}");
    }
    return @this.WritePublisherNode(label, owner);
  }

  public static int WritePropertyNode(this ICodeGraphWriter @this, Identifier id)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Trim('\'') removes every leading and trailing single quote, not just one pair. "'abc'" becomes
  /// abc, and "''x''" becomes x. Quotes inside the text are kept.
  /// </summary>
  public static int WriteTextProperty(this ICodeGraphWriter @this, Identifier id, string value)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.StringValue, value.Trim('\''));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteQuotedTextProperty(this ICodeGraphWriter @this, Identifier id, string value)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.StringValue, value.Trim('\''));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Writes the literal "..." as the StringValue, whatever the list holds.
  /// </summary>
  public static int WriteEllipsisProperty(this ICodeGraphWriter @this, Identifier id, FSharpList<string> value)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.StringValue, "...");
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Like WriteTextProperty, but also writes the optional label attributes while the node is still
  /// open.
  /// </summary>
  public static int WriteAttributedProperty(this ICodeGraphWriter @this, Identifier id, string value, FSharpOption<LabelAttributes> attributesOpt)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.StringValue, value.Trim('\''));
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    @this.WriteLabelAttributes(attributesOpt);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Integer and boolean property nodes differ only in which value property is written:
  /// IntegerValue or BooleanValue.
  /// </summary>
  public static int WriteIntegerProperty(this ICodeGraphWriter @this, Identifier id, int value)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.IntegerValue, value);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  public static int WriteBooleanProperty(this ICodeGraphWriter @this, Identifier id, bool value)
  {
    @this.StartWriteNode(NodeLabel.Property);
    @this.WriteProperty(NodePropertyName.Name, id.Name);
    @this.WriteProperty(NodePropertyName.BooleanValue, value);
    @this.WriteProperty(NodePropertyName.Position, id.Position.StartIndex);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// StringValue is always written. Name and Position are written only when the pair has an
  /// identifier, so an unnamed language text has no position.
  /// </summary>
  public static int WriteLanguageTextNode(this ICodeGraphWriter @this, IdentifierEqualsString ies)
  {
    @this.StartWriteNode(NodeLabel.LanguageText);
    FSharpOption<Identifier> identifier = ies.Identifier;
    if (identifier != null)
    {
      Identifier fsharpValue = identifier.Value;
      @this.WriteProperty(NodePropertyName.Name, fsharpValue.Name);
      @this.WriteProperty(NodePropertyName.Position, fsharpValue.Position.StartIndex);
    }
    @this.WriteProperty(NodePropertyName.StringValue, ies.String);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Each flag is written only when true. A false flag, or an absent extra, leaves the property out
  /// rather than writing false.
  /// </summary>
  public static int WriteConditionFieldNode(this ICodeGraphWriter @this, FSharpOption<FieldFilterExpressionExtra> extraOpt)
  {
    @this.StartWriteNode(NodeLabel.ConditionExpressionField);
    if (extraOpt != null)
    {
      bool flag1 = extraOpt.Value.UpperLimit;
      bool flag2 = extraOpt.Value.Filter;
      if (flag1)
        @this.WriteProperty(NodePropertyName.UpperLimit, true);
      if (flag2)
        @this.WriteProperty(NodePropertyName.Filter, true);
    }
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Writes SortDirection only when a direction is given. Tag 1 maps to "descending", and every
  /// other tag to "ascending".
  /// </summary>
  public static int WriteViewExpressionNode(this ICodeGraphWriter @this, FSharpOption<SortDirection> sd)
  {
    @this.StartWriteNode(NodeLabel.ViewExpression);
    if (sd != null)
    {
      NodePropertyName propertyName = NodePropertyName.SortDirection;
      SortDirection fsharpValue = sd.Value;
      string str;
      if (fsharpValue.Tag != 1)
        str = "ascending";
      else
        str = "descending";
      @this.WriteProperty(propertyName, str);
    }
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Unlike the view expression, the direction is required here, so SortDirection is always
  /// written, using the same tag mapping.
  /// </summary>
  public static int WriteOrderByExpressionNode(this ICodeGraphWriter @this, SortDirection sd)
  {
    @this.StartWriteNode(NodeLabel.OrderByExpression);
    NodePropertyName propertyName = NodePropertyName.SortDirection;
    string str;
    if (sd.Tag != 1)
      str = "ascending";
    else
      str = "descending";
    @this.WriteProperty(propertyName, str);
    return @this.StopWriteNode();
  }

  /// <summary>
  /// Holds one edge source and label together with a running counter. Repeated WriteEdgeTo calls
  /// then produce numbered edges 1, 2, 3 and so on. Being a struct, it must be kept in a mutable
  /// variable: a method call on a copy or on a readonly field advances only the copy's SeqNo.
  /// </summary>
  [Serializable]
  public struct SequenceWriter : IEquatable<CodeGraphWriterExtensions.SequenceWriter>, IStructuralEquatable
  {
    internal int edgeSource;

    internal EdgeLabel edgeLabel;

    internal ICodeGraphWriter writer;

    /// <summary>
    /// Number given to the next edge. Starts at 1 in the constructor and rises by one after each
    /// written edge.
    /// </summary>
    public int SeqNo;

    public readonly int SourceId => this.edgeSource;

    public readonly EdgeLabel Label => this.edgeLabel;

    public readonly ICodeGraphWriter GraphWriter => this.writer;

    /// <summary>
    /// Folds the four fields into one hash in the order SeqNo, writer, label, source. Each step
    /// adds the field value and (num &lt;&lt; 6) + (num &gt;&gt; 2) to a fixed constant. Because
    /// SeqNo is included, the hash changes after every WriteEdgeTo call.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int num = 0;
      num = -1640531527 + (this.SeqNo + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ICodeGraphWriter>(comp, this.writer) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((int)this.edgeLabel + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.edgeSource + ((num << 6) + (num >> 2)));
      return num;
    }

    public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Equal only when source, label, writer and SeqNo all match, with the writers compared through
    /// comp. So two sequences over the same edge differ once one of them has written more edges.
    /// </summary>
    public bool Equals(CodeGraphWriterExtensions.SequenceWriter obj, IEqualityComparer comp)
    {
      return this.SourceId == obj.SourceId && this.Label == obj.Label && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ICodeGraphWriter>(comp, this.GraphWriter, obj.GraphWriter) && this.SeqNo == obj.SeqNo;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      return obj is CodeGraphWriterExtensions.SequenceWriter sequenceWriter && this.Equals(sequenceWriter, comp);
    }

    /// <summary>
    /// The default struct value has SeqNo 0 and no writer. Only this constructor starts numbering
    /// at 1.
    /// </summary>
    public SequenceWriter(int sourceId, EdgeLabel label, ICodeGraphWriter graphWriter)
    {
      this.edgeSource = sourceId;
      this.edgeLabel = label;
      this.writer = graphWriter;
      this.SeqNo = 1;
    }

    /// <summary>
    /// Writes one edge with the current SeqNo, then increments it. Three calls on targets 4, 9 and
    /// 2 give edges numbered 1, 2 and 3.
    /// </summary>
    public void WriteEdgeTo(int targetId)
    {
      this.GraphWriter.StartWriteEdge(this.SourceId, this.Label, targetId);
      this.GraphWriter.WriteProperty(EdgePropertyName.SeqNo, this.SeqNo);
      this.GraphWriter.StopWriteEdge();
      this.SeqNo = this.SeqNo + 1;
    }

    /// <summary>
    /// Same field-by-field check as the comparer overload, but the writers are compared with F#'s
    /// generic equality instead of a supplied comparer.
    /// </summary>
    public bool Equals(CodeGraphWriterExtensions.SequenceWriter obj)
    {
      return this.SourceId == obj.SourceId && this.Label == obj.Label && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ICodeGraphWriter>(this.GraphWriter, obj.GraphWriter) && this.SeqNo == obj.SeqNo;
    }

    public override bool Equals(object obj)
    {
      return obj is CodeGraphWriterExtensions.SequenceWriter sequenceWriter && this.Equals(sequenceWriter);
    }
  }
}
