/*
 * Holds one assignment step in a node path, showing its expression as a prebuilt UI element.
 */
using System.Windows;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class AssignStepViewModel : NodePathStepViewModel
{
    public required UIElement ExpressionUI { get; init; }
}
