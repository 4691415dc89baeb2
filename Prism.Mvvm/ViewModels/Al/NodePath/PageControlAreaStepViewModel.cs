using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、コントロールエリアのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageControlAreaStepViewModel : NodePathStepViewModel
{
    /// <summary> コントロールエリアの名前 </summary>
    public required string Name { get; init; }
}
