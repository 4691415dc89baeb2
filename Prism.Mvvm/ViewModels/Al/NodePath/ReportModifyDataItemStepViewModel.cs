/*
 * A step node type whose only added data is a required AnchorName string.
 */
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class ReportModifyDataItemStepViewModel : NodePathStepViewModel
{
    public required string AnchorName { get; init; }
}
