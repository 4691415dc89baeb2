/*
 * Holds one condition step in a node path, keyed by the field it tests.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class ConditionStepViewModel : NodePathStepViewModel
{
    public required string FieldName { get; init; }
}
