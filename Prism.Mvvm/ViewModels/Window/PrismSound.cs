/*
 * Sound choices for IDialogService.PlaySound; Success1 is the only case.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Window;

public enum PrismSound
{
    Success1
}
