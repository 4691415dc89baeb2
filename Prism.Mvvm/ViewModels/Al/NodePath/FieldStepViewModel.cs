using System.Windows;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、フィールドのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class FieldStepViewModel : NodePathStepViewModel
{
    /// <summary> フィールド番号 </summary>
    public required int Number { get; init; }

    /// <summary> フィールド名 </summary>
    public required string Name { get; init; }

    /// <summary> フィールドの型を表す UI 要素 </summary>
    public required UIElement TypeUI { get; init; }
}
