/*
 * Three display choices for a button: icon only, name only, or both.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public enum ImmediateInsightButtonStyle
{
    Icon,
    Name,
    IconAndName
}
