using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、レポートレイアウトのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ReportLayoutStepViewModel : NodePathStepViewModel
{
    /// <summary> レポートレイアウトの名前 </summary>
    public required string Name { get; init; }
}
