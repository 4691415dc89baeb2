/*
 * Five tree expansion commands: expand or collapse everything, or expand modules, objects or
 * pinned items.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Tree;

public enum ExpansionCommand { ExpandAll, CollapseAll, ExpandModules, ExpandObjects, ExpandPinned }
