using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、フィルターを定義するステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class QueryFilterStepViewModel : NodePathStepViewModel
{
    /// <summary> クエリデータアイテムの名前 </summary>
    public required string Name { get; init; }
}
