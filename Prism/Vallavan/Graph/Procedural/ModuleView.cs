namespace Vallavan.Graph.Procedural;

using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics;
using Microsoft.FSharp.Core;


/// <summary>
/// Thin wrapper around `NodeView` specialized for `ProceduralNodeLabel.Module`.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public readonly struct ModuleView : IEquatable<ModuleView>, IStructuralEquatable
{
    /// <summary>
    /// The only state. Id, Label and Children are all read from this node, and equality and hashing
    /// defer to it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView moduleNode;

    /// <summary>
    /// Creates a view over the given node.
    /// </summary>
    public ModuleView(NodeView view)
    {
        // The label is not checked here. The caller must pass a Module node for the label-specific
        // meaning to hold.
        moduleNode = view;
    }

    /// <summary>
    /// Gets the underlying node view.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View { [DebuggerNonUserCode] get => moduleNode; }
    /// <summary>
    /// Gets the node identifier.
    /// </summary>
    public int Id => View.Id;
    /// <summary>
    /// Gets the node label.
    /// </summary>
    public ProceduralNodeLabel Label => View.Label;
    /// <summary>
    /// Gets this node's children.
    /// </summary>
    public FrozenSet<int> Children => View.Children;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleView, string>>(
            new PrintfFormat<FSharpFunc<ModuleView, string>, Unit, string, string, ModuleView>("%+A")).Invoke(this);

    /// <summary>
    /// Equals what the record hash fold gives for one field starting from 0. unchecked keeps
    /// overflow wrapping even in a checked build. Every view type uses this same formula, so views
    /// of different kinds over the same node hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => unchecked(-1640531527 + moduleNode.GetHashCode(comp));

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(ModuleView obj, IEqualityComparer comp) => moduleNode.Equals(obj.moduleNode, comp);

    /// <summary>
    /// Null or another type returns false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => obj is ModuleView other && Equals(other, comp);

    public bool Equals(ModuleView obj) => moduleNode.Equals(obj.moduleNode);

    /// <summary>
    /// Only another ModuleView can match. An AlObjectView over the same node is not equal, despite
    /// an identical hash.
    /// </summary>
    public override bool Equals(object obj) => obj is ModuleView other && moduleNode.Equals(other.moduleNode);
}

/// <summary>
/// Thin wrapper around `NodeView` specialized for `ProceduralNodeLabel.AlObject`.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public readonly struct AlObjectView : IEquatable<AlObjectView>, IStructuralEquatable
{
    /// <summary>
    /// The only state. Every property, equality and hashing read through this node.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView objectNode;

    /// <summary>
    /// Creates a view over the given node.
    /// </summary>
    public AlObjectView(NodeView view)
    {
        // The label is not checked here. The caller must pass an AlObject node.
        objectNode = view;
    }

    /// <summary>
    /// Gets the underlying node view.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View { [DebuggerNonUserCode] get => objectNode; }
    /// <summary>
    /// Gets the node identifier.
    /// </summary>
    public int Id => View.Id;
    /// <summary>
    /// Gets the node label.
    /// </summary>
    public ProceduralNodeLabel Label => View.Label;
    /// <summary>
    /// Gets this node's parent.
    /// </summary>
    public FSharpValueOption<int> Parent => View.Parent;
    /// <summary>
    /// Gets this node's children.
    /// </summary>
    public FrozenSet<int> Children => View.Children;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AlObjectView, string>>(
            new PrintfFormat<FSharpFunc<AlObjectView, string>, Unit, string, string, AlObjectView>("%+A")).Invoke(this);

    /// <summary>
    /// Constant plus node hash, wrapping on overflow. This matches the other view types, which
    /// makes the type check in Equals necessary.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => unchecked(-1640531527 + objectNode.GetHashCode(comp));

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(AlObjectView obj, IEqualityComparer comp) => objectNode.Equals(obj.objectNode, comp);

    public bool Equals(object obj, IEqualityComparer comp) => obj is AlObjectView other && Equals(other, comp);

    public bool Equals(AlObjectView obj) => objectNode.Equals(obj.objectNode);

    /// <summary>
    /// Only another AlObjectView can match, even over the same node.
    /// </summary>
    public override bool Equals(object obj) => obj is AlObjectView other && objectNode.Equals(other.objectNode);
}
/// <summary>
/// Thin wrapper around `NodeView` specialized for all declaration-like labels.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public readonly struct DeclarationView : IEquatable<DeclarationView>, IStructuralEquatable
{
    /// <summary>
    /// The only state. Unlike the other views, it stands for several declaration labels.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView declarationNode;

    /// <summary>
    /// Creates a view over the given node.
    /// </summary>
    public DeclarationView(NodeView view)
    {
        // No label is checked. Code that needs a specific declaration kind must inspect Label
        // itself.
        declarationNode = view;
    }

    /// <summary>
    /// Gets the underlying node view.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View { [DebuggerNonUserCode] get => declarationNode; }
    /// <summary>
    /// Gets the node identifier.
    /// </summary>
    public int Id => View.Id;
    /// <summary>
    /// Gets the node label.
    /// </summary>
    public ProceduralNodeLabel Label => View.Label;
    /// <summary>
    /// Gets this node's parent.
    /// </summary>
    public FSharpValueOption<int> Parent => View.Parent;
    /// <summary>
    /// Gets this node's children.
    /// </summary>
    public FrozenSet<int> Children => View.Children;
    /// <summary>
    /// Gets this node's incoming control flow edges.
    /// </summary>
    public FrozenSet<int> FlowIn => View.FlowIn;
    /// <summary>
    /// Gets this node's outgoing control flow edges.
    /// </summary>
    public FrozenSet<int> FlowOut => View.FlowOut;
    /// <summary>
    /// Gets this node's name.
    /// </summary>
    public FSharpValueOption<string> Name => View.Name;
    /// <summary>
    /// Gets this node's position.
    /// </summary>
    public FSharpValueOption<int> Position => View.Position;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DeclarationView, string>>(
            new PrintfFormat<FSharpFunc<DeclarationView, string>, Unit, string, string, DeclarationView>("%+A")).Invoke(this);

    /// <summary>
    /// Constant plus node hash, wrapping on overflow. Views of other kinds over the same node hash
    /// alike but never compare equal.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => unchecked(-1640531527 + declarationNode.GetHashCode(comp));

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(DeclarationView obj, IEqualityComparer comp) => declarationNode.Equals(obj.declarationNode, comp);

    public bool Equals(object obj, IEqualityComparer comp) => obj is DeclarationView other && Equals(other, comp);

    public bool Equals(DeclarationView obj) => declarationNode.Equals(obj.declarationNode);

    /// <summary>
    /// Only another DeclarationView can match.
    /// </summary>
    public override bool Equals(object obj) => obj is DeclarationView other && declarationNode.Equals(other.declarationNode);
}

/// <summary>
/// Thin wrapper around `NodeView` specialized for
/// `ProceduralNodeLabel.Procedure`.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public readonly struct ProcedureView : IEquatable<ProcedureView>, IStructuralEquatable
{
    /// <summary>
    /// The only state. MethodKind and the other properties are read through this node.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView procedureNode;

    /// <summary>
    /// Creates a view over the given node.
    /// </summary>
    public ProcedureView(NodeView view)
    {
        // The label is not checked here. The caller must pass a Procedure node, or MethodKind and
        // the flow sets describe whatever node was passed.
        procedureNode = view;
    }

    /// <summary>
    /// Gets the underlying node view.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View { [DebuggerNonUserCode] get => procedureNode; }
    /// <summary>
    /// Gets the node identifier.
    /// </summary>
    public int Id => View.Id;
    /// <summary>
    /// Gets the node label.
    /// </summary>
    public ProceduralNodeLabel Label => View.Label;
    /// <summary>
    /// Gets this node's parent.
    /// </summary>
    public FSharpValueOption<int> Parent => View.Parent;
    /// <summary>
    /// Gets this node's incoming control flow edges.
    /// </summary>
    public FrozenSet<int> FlowIn => View.FlowIn;
    /// <summary>
    /// Gets this node's outgoing control flow edges.
    /// </summary>
    public FrozenSet<int> FlowOut => View.FlowOut;
    /// <summary>
    /// Gets this node's method kind.
    /// </summary>
    public FSharpValueOption<MethodKind> MethodKind => View.MethodKind;
    /// <summary>
    /// Gets this node's name.
    /// </summary>
    public FSharpValueOption<string> Name => View.Name;
    /// <summary>
    /// Gets this node's position.
    /// </summary>
    public FSharpValueOption<int> Position => View.Position;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProcedureView, string>>(
            new PrintfFormat<FSharpFunc<ProcedureView, string>, Unit, string, string, ProcedureView>("%+A")).Invoke(this);

    /// <summary>
    /// Constant plus node hash, wrapping on overflow. This matches the other view types.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => unchecked(-1640531527 + procedureNode.GetHashCode(comp));

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(ProcedureView obj, IEqualityComparer comp) => procedureNode.Equals(obj.procedureNode, comp);

    public bool Equals(object obj, IEqualityComparer comp) => obj is ProcedureView other && Equals(other, comp);

    public bool Equals(ProcedureView obj) => procedureNode.Equals(obj.procedureNode);

    /// <summary>
    /// Only another ProcedureView can match. A TriggerView over the same node is not equal.
    /// </summary>
    public override bool Equals(object obj) => obj is ProcedureView other && procedureNode.Equals(other.procedureNode);
}

/// <summary>
/// Thin wrapper around `NodeView` specialized for
/// `ProceduralNodeLabel.Trigger`.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public readonly struct TriggerView : IEquatable<TriggerView>, IStructuralEquatable
{
    /// <summary>
    /// The only state. It exposes the same members as ProcedureView, and the two are told apart
    /// only by their type.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView triggerNode;

    /// <summary>
    /// Creates a view over the given node.
    /// </summary>
    public TriggerView(NodeView view)
    {
        // The label is not checked here. The caller must pass a Trigger node.
        triggerNode = view;
    }

    /// <summary>
    /// Gets the underlying node view.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View { [DebuggerNonUserCode] get => triggerNode; }
    /// <summary>
    /// Gets the node identifier.
    /// </summary>
    public int Id => View.Id;
    /// <summary>
    /// Gets the node label.
    /// </summary>
    public ProceduralNodeLabel Label => View.Label;
    /// <summary>
    /// Gets this node's parent.
    /// </summary>
    public FSharpValueOption<int> Parent => View.Parent;
    /// <summary>
    /// Gets this node's incoming control flow edges.
    /// </summary>
    public FrozenSet<int> FlowIn => View.FlowIn;
    /// <summary>
    /// Gets this node's outgoing control flow edges.
    /// </summary>
    public FrozenSet<int> FlowOut => View.FlowOut;
    /// <summary>
    /// Gets this node's method kind.
    /// </summary>
    public FSharpValueOption<MethodKind> MethodKind => View.MethodKind;
    /// <summary>
    /// Gets this node's name.
    /// </summary>
    public FSharpValueOption<string> Name => View.Name;
    /// <summary>
    /// Gets this node's position.
    /// </summary>
    public FSharpValueOption<int> Position => View.Position;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TriggerView, string>>(
            new PrintfFormat<FSharpFunc<TriggerView, string>, Unit, string, string, TriggerView>("%+A")).Invoke(this);

    /// <summary>
    /// Constant plus node hash, wrapping on overflow. This matches the other view types.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => unchecked(-1640531527 + triggerNode.GetHashCode(comp));

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(TriggerView obj, IEqualityComparer comp) => triggerNode.Equals(obj.triggerNode, comp);

    public bool Equals(object obj, IEqualityComparer comp) => obj is TriggerView other && Equals(other, comp);

    public bool Equals(TriggerView obj) => triggerNode.Equals(obj.triggerNode);

    /// <summary>
    /// Only another TriggerView can match.
    /// </summary>
    public override bool Equals(object obj) => obj is TriggerView other && triggerNode.Equals(other.triggerNode);
}

/// <summary>
/// Thin wrapper around `NodeView` specialized for
/// `ProceduralNodeLabel.UserAction`.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public readonly struct UserActionView : IEquatable<UserActionView>, IStructuralEquatable
{
    /// <summary>
    /// The only state. No name, position or method kind is exposed for actions.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView actionNode;

    /// <summary>
    /// Creates a view over the given node.
    /// </summary>
    public UserActionView(NodeView view)
    {
        // The label is not checked here. The caller must pass a UserAction node.
        actionNode = view;
    }

    /// <summary>
    /// Gets the underlying node view.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View { [DebuggerNonUserCode] get => actionNode; }
    /// <summary>
    /// Gets the node identifier.
    /// </summary>
    public int Id => View.Id;
    /// <summary>
    /// Gets the node label.
    /// </summary>
    public ProceduralNodeLabel Label => View.Label;
    /// <summary>
    /// Gets this node's parent.
    /// </summary>
    public FSharpValueOption<int> Parent => View.Parent;
    /// <summary>
    /// Gets this node's incoming control flow edges.
    /// </summary>
    public FrozenSet<int> FlowIn => View.FlowIn;
    /// <summary>
    /// Gets this node's outgoing control flow edges.
    /// </summary>
    public FrozenSet<int> FlowOut => View.FlowOut;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UserActionView, string>>(
            new PrintfFormat<FSharpFunc<UserActionView, string>, Unit, string, string, UserActionView>("%+A")).Invoke(this);

    /// <summary>
    /// Constant plus node hash, wrapping on overflow. This matches the other view types.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => unchecked(-1640531527 + actionNode.GetHashCode(comp));

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(UserActionView obj, IEqualityComparer comp) => actionNode.Equals(obj.actionNode, comp);

    public bool Equals(object obj, IEqualityComparer comp) => obj is UserActionView other && Equals(other, comp);

    public bool Equals(UserActionView obj) => actionNode.Equals(obj.actionNode);

    /// <summary>
    /// Only another UserActionView can match.
    /// </summary>
    public override bool Equals(object obj) => obj is UserActionView other && actionNode.Equals(other.actionNode);
}
