/*
 * A tree node used as a spacer, reporting no position.
 */
using Vallavan.Prism.Mvvm.ViewModels.Tree;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public sealed class Spacer : TreeNodeViewModel
{
    public bool HasPosition => false;
}
