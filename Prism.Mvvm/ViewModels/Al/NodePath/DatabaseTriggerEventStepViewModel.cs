/*
 * Holds one database trigger event step in a node path, by name.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class DatabaseTriggerEventStepViewModel : NodePathStepViewModel
{
    public required string Name { get; init; }
}
