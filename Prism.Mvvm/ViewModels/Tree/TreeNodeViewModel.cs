using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Vallavan.Basis;
using Vallavan.License;
using Vallavan.Prism.Mvvm.Interfaces;

namespace Vallavan.Prism.Mvvm.ViewModels.Tree;

/// <summary>
/// A view model for nodes on a tree.
/// </summary>
public abstract partial class TreeNodeViewModel
    : ViewModel, ITreeNode, ISelectable
{
    private static readonly Trace<TreeNodeViewModel> trace = Tracers.trace<TreeNodeViewModel>();

    private readonly ObservableCollection<TreeNodeViewModel> children;

    /// <summary>
    /// Gets a value indicating whether selection is currently enabled.
    /// </summary>
    public virtual bool IsSelectionEnabled { get; } = true;

    /// <summary>
    /// Gets the default indent.
    /// </summary>
    private static Thickness DefaultThickness => default;

    /// <summary>
    /// Gets the indentation factor for child nodes.
    /// </summary>
    private const int DefaultIndentationFactor = 20;

    /// <summary>
    /// Initializes a new instance of the <see cref="TreeNodeViewModel"/> class.
    /// </summary>
    public TreeNodeViewModel()
    {
        // Children wraps this list read-only, so outside code must go through AddChild and
        // ClearChildren, which keep each child's Parent in step.
        children = new ObservableCollection<TreeNodeViewModel>();
        Children = new ReadOnlyObservableCollection<TreeNodeViewModel>(children);
        Indent = DefaultThickness;
    }

    /// <summary>
    /// Gets a value indicating whether developer features are available.
    /// </summary>
    public bool HasDeveloperFeature => LicenseManager.Instance.HasDeveloperFeatures;

    /// <summary>
    /// Gets or sets the parent.
    /// </summary>
    [ObservableProperty]
    public partial ITreeNode? Parent { get; set; }

    /// <summary>
    /// Gets or sets whether the node is selected.
    /// </summary>
    [ObservableProperty]
    public partial bool IsSelected { get; set; }

    /// <summary>
    /// Select the node.
    /// </summary>
    public void Select()
    {
        if (IsSelected is false)
        {
            IsSelected = true;
        }
    }

    /// <summary>
    /// Called when a node is selected.
    /// </summary>
    public virtual void OnSelect()
    {
    }

    /// <summary>
    /// Gets or sets whether the node is expanded.
    /// </summary>
    [ObservableProperty]
    public partial bool IsExpanded { get; set; } = true;

    /// <summary>
    /// Gets or sets the level of the node in the tree.
    /// </summary>
    [ObservableProperty]
    public partial int Level { get; set; }

    /// <summary>
    /// Gets or sets the indentation.
    /// </summary>
    [ObservableProperty]
    public partial Thickness Indent { get; set; }

    /// <summary>
    /// Gets or sets the child nodes.
    /// </summary>
    public ReadOnlyObservableCollection<TreeNodeViewModel> Children { get; }

    /// <summary>
    /// Add a child.
    /// </summary>
    public void AddChild<TNode>(TNode child)
        where TNode : TreeNodeViewModel
    {
        // Parent is set before the add, so CollectionChanged handlers already see it. Level and
        // Indent are not updated here; call ApplyLevels afterward.
        child.Parent = this;
        children.Add(child);
    }

    /// <summary>
    /// Add child nodes.
    /// </summary>
    public void AddChildren<TNode>(IEnumerable<TNode> childrenToAdd)
        where TNode : TreeNodeViewModel
    {
        foreach (var child in childrenToAdd)
        {
            AddChild(child);
        }
    }

    /// <summary>
    /// Clear the children.
    /// </summary>
    public void ClearChildren()
    {
        // Parents are unlinked first, because after Clear the children can no longer be reached.
        foreach (var child in children)
        {
            child.Parent = null;
        }

        children.Clear();
    }

    internal static void ApplyLevel(TreeNodeViewModel node, int level)
    {
        node.Level = level;

        foreach (var child in node.Children)
        {
            ApplyLevel(child, level + 1);
        }
    }

    /// <summary>
    /// Apply the level to the tree.
    /// </summary>
    public void ApplyLevels() => ApplyLevel(this, 0);

    /// <summary>
    /// Flatten the tree.
    /// </summary>
    /// <returns>The flattened nodes.</returns>
    public ImmutableArray<TreeNodeViewModel> Flatten()
        => Flatten(this).ToArray().ToImmutableArray();

    internal static IEnumerable<TreeNodeViewModel> Flatten(TreeNodeViewModel node)
    {
        // Level 0 nodes are left out, so the root is skipped after ApplyLevels. A tree whose
        // levels were never applied is all at level 0 and yields nothing, though every child is
        // still visited.
        if (node.Level > 0)
        {
            yield return node;
        }

        foreach (var child in node.Children)
        {
            foreach (var trackedChild in Flatten(child))
            {
                yield return trackedChild;
            }
        }
    }

    /// <summary>
    /// Gets the parent node.
    /// </summary>
    ITreeNode? ITreeNode.Parent => Parent as ITreeNode;

    /// <summary>
    /// Gets or sets whether the node is expanded.
    /// </summary>
    bool ITreeNode.IsExpanded
    {
        get => IsExpanded;
        set => IsExpanded = value;
    }

    /// <summary>
    /// Selection.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSelect))]
    private void Selection()
    {
        // Runs OnSelect directly without changing IsSelected.
        using var _ = trace.Info();
        OnSelect();
    }

    private bool CanSelect() => IsSelectionEnabled;

    partial void OnIsSelectedChanged(bool value)
    {
        using var _ = trace.Info()?
            .SetTag(nameof(value), value);

        // OnSelect runs only on a change to true. Deselecting does nothing, and selecting an
        // already selected node doesn't repeat it.
        if (value)
        {
            OnSelect();
        }
    }

    partial void OnIsExpandedChanged(bool value)
    {
        // Expanding walks upward. When the parent is a TreeNodeViewModel, its own hook expands its
        // parent in turn. The walk stops at the first ancestor already expanded, since an
        // unchanged value raises no change. Collapsing is not passed up.
        if (value && Parent is ITreeNode parent)
        {
            parent.IsExpanded = true;
        }
    }

    partial void OnLevelChanged(int value)
    {
        // Each level adds 20 on the left, e.g. level 3 gives a left margin of 60.
        var indent = value * DefaultIndentationFactor;
        Indent = new Thickness(indent, 0, 0, 0);
    }
}
