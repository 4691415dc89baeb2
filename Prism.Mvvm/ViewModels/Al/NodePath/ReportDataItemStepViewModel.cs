using System.Windows;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、データアイテムのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ReportDataItemStepViewModel : NodePathStepViewModel
{
    /// <summary> データアイテム名 </summary>
    public required string DataItemName { get; init; }

    /// <summary> データアイテムの型を表す UI 要素 </summary>
    public required UIElement TypeUI { get; init; }
}
