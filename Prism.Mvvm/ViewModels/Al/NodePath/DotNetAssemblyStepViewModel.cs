/*
 * Holds one .NET assembly step in a node path, identified by name.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class DotNetAssemblyStepViewModel : NodePathStepViewModel
{
    public required string Name { get; init; }
}
