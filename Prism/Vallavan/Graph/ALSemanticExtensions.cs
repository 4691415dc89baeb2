/*
 * Maps a semantic declaration reference to the graph node label it should carry, if it has one,
 * and offers a yes/no test built on that mapping. The reference's Localize value is switched on by
 * its tag. Some declaration kinds map to a label, the rest map to None, and a tag not listed
 * throws. HasNodeLabel calls TryGetNodeLabel, so the two agree for every reference.
 */
namespace Vallavan.Graph;

using System;
using Microsoft.FSharp.Core;
using DeclarationReference = Vallavan.Semantics.SemanticAnalysis.DeclarationReference;
using NamedDeclaration = Vallavan.Semantics.SemanticAnalysis.NamedDeclaration;

/// <summary>
/// AutoOpen lets F# code that opens the enclosing namespace call these functions without naming the
/// class.
/// </summary>
[AutoOpen]
public static class ALSemanticExtensions
{
    /// <summary>
    /// Twelve tags yield a label. DataMethod and LayoutProcedure both give Procedure, so the label
    /// alone cannot tell them apart. Value parameters get Parameter, but every other parameter kind
    /// (method, field, key, extension, view, page, part, control field, procedure, trigger) gets
    /// None, as does every constant kind. Example: a reference whose Localize tag is DataField
    /// returns Some(Field); one tagged DataFieldParameter returns None.
    /// </summary>
    public static FSharpOption<NodeLabel> TryGetNodeLabel(DeclarationReference reference)
    {
        switch (reference.Localize.Tag)
        {
            case NamedDeclaration.Tags.ValueVariable: return FSharpOption<NodeLabel>.Some(NodeLabel.Variable);
            case NamedDeclaration.Tags.ValueParameter: return FSharpOption<NodeLabel>.Some(NodeLabel.Parameter);
            case NamedDeclaration.Tags.ValueReturnVariable: return FSharpOption<NodeLabel>.Some(NodeLabel.ReturnVariable);
            // Value constants get no node, unlike the value variables, parameters and return
            // variables above.
            case NamedDeclaration.Tags.ValueConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataMethod: return FSharpOption<NodeLabel>.Some(NodeLabel.Procedure);
            case NamedDeclaration.Tags.DataMethodParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataField: return FSharpOption<NodeLabel>.Some(NodeLabel.Field);
            case NamedDeclaration.Tags.DataFieldParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataKey: return FSharpOption<NodeLabel>.Some(NodeLabel.Key);
            case NamedDeclaration.Tags.DataKeyParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataFieldGroup: return FSharpOption<NodeLabel>.Some(NodeLabel.FieldGroup);
            case NamedDeclaration.Tags.DataTableExtension: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataTableExtensionParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.DataTableExtensionConstant: return FSharpOption<NodeLabel>.None;
            // Of the table extension kinds, only the relation gets a node; the extension itself,
            // its parameters and its constants do not.
            case NamedDeclaration.Tags.DataTableExtensionRelation: return FSharpOption<NodeLabel>.Some(NodeLabel.TableRelation);
            case NamedDeclaration.Tags.LayoutProperty: return FSharpOption<NodeLabel>.Some(NodeLabel.Property);
            case NamedDeclaration.Tags.LayoutView: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutViewParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutViewConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlContainer: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutPage: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutPageParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutPageConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutPageCustomization: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPart: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlField: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlFieldParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlFieldConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartReference: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartReferenceParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartReferenceConstant: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartCustomization: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlPartReferenceCustomization: return FSharpOption<NodeLabel>.None;
            // Among the action kinds, only LayoutControlPartAction gets a node; part reference,
            // field and control actions return None.
            case NamedDeclaration.Tags.LayoutControlPartAction: return FSharpOption<NodeLabel>.Some(NodeLabel.Action);
            case NamedDeclaration.Tags.LayoutControlPartReferenceAction: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlFieldAction: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlAction: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlFieldCustomization: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutControlCustomization: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutViewCustomization: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutProcedure: return FSharpOption<NodeLabel>.Some(NodeLabel.Procedure);
            case NamedDeclaration.Tags.LayoutProcedureParameter: return FSharpOption<NodeLabel>.None;
            case NamedDeclaration.Tags.LayoutTrigger: return FSharpOption<NodeLabel>.Some(NodeLabel.Trigger);
            case NamedDeclaration.Tags.LayoutTriggerParameter: return FSharpOption<NodeLabel>.None;
            // Reached only for a tag with no case above. It throws instead of returning None, so
            // callers cannot treat an unlisted kind as unlabelled.
            default: throw new Exception("Unexpected discriminator");
        }
    }

    /// <summary>
    /// True exactly when TryGetNodeLabel returns Some; it throws in the same unlisted-tag case.
    /// </summary>
    public static bool HasNodeLabel(DeclarationReference reference)
    {
        return OptionModule.IsSome(TryGetNodeLabel(reference));
    }
}
