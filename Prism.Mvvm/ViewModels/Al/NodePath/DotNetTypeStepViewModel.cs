/*
 * Holds one .NET type step in a node path, with an optional alias.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class DotNetTypeStepViewModel : NodePathStepViewModel
{
    public required string Name { get; init; }
    public string? Alias { get; init; }
    public bool HasAlias => Alias is not null;
}
