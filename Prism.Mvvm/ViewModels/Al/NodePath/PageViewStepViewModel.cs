using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、ページ ビューのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageViewStepViewModel : NodePathStepViewModel
{
    /// <summary> ページ ビューの名前 </summary>
    public required string Name { get; init; }
}
