using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、データアイテムを探索するステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ReportAddDataItemsStepViewModel : NodePathStepViewModel
{
    /// <summary> アンカーデータアイテム名 </summary>
    public required string AnchorName { get; init; }
}
