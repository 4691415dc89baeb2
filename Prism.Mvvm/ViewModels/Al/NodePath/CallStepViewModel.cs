/*
 * Holds one call step in a node path: the function name and argument count.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class CallStepViewModel : NodePathStepViewModel
{
    public required string FunctionName { get; init; }
    public required int ArgumentCount { get; init; }
}
