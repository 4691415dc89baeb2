using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、リクエスト ページ呼び出しのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class RequestPageStepViewModel : NodePathStepViewModel
{
    /// <summary> 呼び出しのキーワード </summary>
    public required string Keyword { get; init; }
}
