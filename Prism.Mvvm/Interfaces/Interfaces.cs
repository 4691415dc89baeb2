namespace Vallavan.Prism.Mvvm.Interfaces;

/// <summary>
/// A node of a tree of view models: its parent, and whether it is expanded (expanding a node expands its parent).
/// </summary>
public interface ITreeNode {
    /// <summary>
    /// Nullable, so a walk up through Parent must stop at null.
    /// </summary>
    ITreeNode? Parent { get; }
    bool IsExpanded { get; set; }
}

/// <summary>
/// A view model that can be selected in a tree.
/// </summary>
public interface ISelectable {
}
