using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、クエリにおける列のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class QueryColumnStepViewModel : NodePathStepViewModel
{
    /// <summary> クエリ列の名前 </summary>
    public required string Name { get; init; }

    /// <summary> 親クエリデータアイテムのテーブル名 </summary>
    public required string DataItemTableName { get; init; }

    /// <summary> クエリ列のフィールド名 </summary>
    public required string FieldName { get; init; }

    /// <summary> クエリ列のメソッド名 </summary>
    public required string MethodName { get; init; }
}
