/*
 * Holds one data-type step in a node path, with an optional instance object type.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class DataTypeStepViewModel : NodePathStepViewModel
{
    public required string TypeName { get; init; }
    public string? InstanceObjectTypeName { get; init; }
    /// <summary>
    /// True whenever an instance type name was given, even an empty one.
    /// </summary>
    public bool HasInstanceObjectType => InstanceObjectTypeName is not null;
}
