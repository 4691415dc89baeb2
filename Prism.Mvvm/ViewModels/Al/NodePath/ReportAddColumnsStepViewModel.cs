using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、データアイテムの列を探索するステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ReportAddColumnsStepViewModel : NodePathStepViewModel
{
    /// <summary> アンカーデータアイテム名 </summary>
    public required string AnchorName { get; init; }

    /// <summary> テーブル名 </summary>
    public required string TableName { get; init; }
}
