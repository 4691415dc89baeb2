/*
 * Holds one data-type member step in a node path, identified by name.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class DataTypeMemberStepViewModel : NodePathStepViewModel
{
    public required string Name { get; init; }
}
