using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、クエリ データ アイテムのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class QueryDataItemStepViewModel : NodePathStepViewModel
{
    /// <summary> クエリ データ アイテムの名前 </summary>
    public required string Name { get; init; }

    /// <summary> テーブルの名前 </summary>
    public required string TableName { get; init; }
}
