/*
 * A tree node carrying only a name; it reports no position.
 */
using Vallavan.Prism.Mvvm.ViewModels.Tree;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public sealed class SuperViewModel : TreeNodeViewModel
{
    public required string Name { get; init; }
    public bool HasPosition => false;
}
