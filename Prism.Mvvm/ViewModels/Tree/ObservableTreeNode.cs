#pragma warning disable MVVMTK0045, WPF0041
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Vallavan.Prism.Mvvm.Interfaces;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Data;

namespace Vallavan.Prism.Mvvm.ViewModels.Tree;

/// <summary>
/// Represents a tree node in an <see cref="ITree"/> observable tree control.
/// </summary>
public sealed partial class ObservableTreeNode : ViewModel, ITreeNode, ISelectable {

    /// <summary>
    /// Counter shared by all nodes. Interlocked.Increment gives each node a distinct Id even when
    /// nodes are built on several threads, so the first node gets 1.
    /// </summary>
    private static int ids;

    /// <summary>
    /// The container node.
    /// </summary>
    [ObservableProperty]
    private ObservableTreeNode parent;

    /// <summary>
    /// The collected child nodes.
    /// </summary>
    private readonly ObservableCollection<ObservableTreeNode> children;

    /// <summary>
    /// The associated view model data object.
    /// </summary>
    [ObservableProperty]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object data;

    /// <summary>
    /// Identifies whether the node is accepted.
    /// </summary>
    [ObservableProperty]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isAccepted = true;

    /// <summary>
    /// Identifies whether the node is pinned.
    /// </summary>
    [ObservableProperty]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isPinned;

    /// <summary>
    /// Identifies whether the node is visible.
    /// </summary>
    [ObservableProperty]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isVisible = true;

    /// <summary>
    /// Identifies whether the node is expanded. Only applicable to nodes with children.
    /// </summary>
    [ObservableProperty]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isExpanded = true;

    /// <summary>
    /// Identifies whether the node is selected.
    /// </summary>
    [ObservableProperty]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isSelected;

    /// <summary>
    /// The node number.
    /// </summary>
    public int Id { get; } = Interlocked.Increment(ref ids);

    /// <summary>
    /// Initializes an instance of the <see cref="ObservableTreeNode"/> class.
    /// </summary>
    public ObservableTreeNode() {
        // Children wraps this same private list read-only, so outside code must go through
        // AddChild and RemoveChild, and both views see every change.
        this.children = [];
        this.Children = new ReadOnlyObservableCollection<ObservableTreeNode>(this.children);
        // The view filters on IsVisible, but changing a child's IsVisible does not re-run the
        // filter; call Refresh afterwards.
        this.ChildrenView = new ListCollectionView(this.children) {
            Filter = Filter
        };
    }

    /// <summary>
    /// Determines whether or not the node should be visible.
    /// </summary>
    private static bool Filter(object obj) {
        // Anything that is not a node is always hidden.
        return obj is ObservableTreeNode node && node.IsVisible;
    }

    /// <summary>
    /// Performs an action on associated data if it is of a certain type.
    /// </summary>
    private void Enlighten<T>(Action<T> action) {
        // Does nothing when Data is null or not a T.
        if (this.Data is T data) {
            action(data);
        }
    }

    /// <summary>
    /// Gets the child collection.
    /// </summary>
    public ReadOnlyObservableCollection<ObservableTreeNode> Children { get; }

    /// <summary>
    /// Gets the child view.
    /// </summary>
    public ListCollectionView ChildrenView { get; }

    /// <summary>
    /// Refreshes the child view.
    /// </summary>
    public void Refresh() => this.ChildrenView.Refresh();

    /// <summary>
    /// Removes a child from the node.
    /// </summary>
    public void RemoveChild(ObservableTreeNode child) {
        // Parent is cleared only when the child was actually in this list; a node that is not
        // listed keeps its Parent.
        if (this.children.Remove(child))
            child.Parent = null;
    }

    /// <summary>
    /// Adds a node directly as a child to this, reassigning it's parent (if exist) to this.
    /// </summary>
    public void AddChild(ObservableTreeNode node) {
        // An orphan is added and adopted. A node already parented here is only re-added if missing
        // from the list, to avoid duplicates. Any other node is first detached from its old
        // parent.
        if (node.Parent is null) {
            this.children.Add(node);
            node.UnsafeSetParent(this);
        }
        else if (node.Parent == this) {
            if (!this.children.Contains(node))
                this.children.Add(node);
        }
        else {
            // RemoveChild clears Parent when the old parent lists the node, so the recursive call
            // then takes the orphan branch.
            node.Parent.RemoveChild(node);
            AddChild(node);
        }
    }

    /// <summary>
    /// Unsafely replaces the parent. Should only be used in context of <see cref="AddChild(ObservableTreeNode)"/>.
    /// </summary>
    public void UnsafeSetParent(ObservableTreeNode value) => SetProperty(ref parent, value, nameof(Parent));

    /// <summary>
    /// Gets the associated <see cref="Data"/> as a value of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <returns>The data value as the specified type, or <see langword="null"/> if not possible or no data exist.</returns>
    public T? GetData<T>() where T : class => Data as T;

    /// <summary>
    /// Gets the parent [for <see cref="ITreeNode"/>].
    /// </summary>
    ITreeNode? ITreeNode.Parent => this.Parent;

    /// <summary>
    /// Gets whether or not the node is expanded [for <see cref="ITreeNode"/>].
    /// </summary>
    bool ITreeNode.IsExpanded { get => this.IsExpanded; set => this.IsExpanded = value; }

    /// <summary>
    /// A command to toggle the pinned status of this specific instance.
    /// </summary>
    [RelayCommand]
    public void ToggleIsPinned() {
        // Exposed as the generated ToggleIsPinnedCommand.
        this.IsPinned = !this.IsPinned;
    }

}
