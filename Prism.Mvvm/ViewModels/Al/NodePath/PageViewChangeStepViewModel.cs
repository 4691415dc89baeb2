using System.Collections.Immutable;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、ページ ビューの変更のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageViewChangeStepViewModel : NodePathStepViewModel
{
    /// <summary> アンカーページ ビュー名 </summary>
    public required string AnchorName { get; init; }

    /// <summary> 追加ページ ビュー名 </summary>
    public required ImmutableArray<string> AdditionalNames { get; init; }

    /// <summary> <see cref="AdditionalNames"/> が空でないか </summary>
    public bool HasAdditionalNames => AdditionalNames.Length > 0;

    /// <summary> リンク ID </summary>
    public required string LinkId { get; init; }
}
