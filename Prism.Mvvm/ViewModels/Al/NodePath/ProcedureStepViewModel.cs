using System.Windows;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、プロシージャのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ProcedureStepViewModel : NodePathStepViewModel
{
    /// <summary> プロシージャ名 </summary>
    public required string Name { get; init; }

    /// <summary> 戻り値の型を表す UI 要素 </summary>
    public required UIElement? ReturnTypeUI { get; init; }

    /// <summary> <see cref="ReturnTypeUI"/> が null でないか </summary>
    public bool HasReturnType => ReturnTypeUI is not null;

    /// <summary> 戻り値名 </summary>
    public required string ReturnName { get; init; }
}
