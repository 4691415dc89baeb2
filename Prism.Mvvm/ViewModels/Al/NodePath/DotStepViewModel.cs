/*
 * Holds one member-access step: a prebuilt UI element for the left side and a name for the right.
 */
using System.Windows;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class DotStepViewModel : NodePathStepViewModel
{
    public required UIElement LhsUI { get; init; }
    public required string RhsName { get; init; }
}
