namespace Vallavan.Prism.Mvvm.ViewModels.Al.Module;

/// <summary>
/// The module (AL extension) a compilation unit belongs to.
/// </summary>
public partial class ModuleViewModel : ViewModel {
}
