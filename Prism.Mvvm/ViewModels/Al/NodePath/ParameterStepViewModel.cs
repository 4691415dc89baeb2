using System.Windows;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、パラメーターのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ParameterStepViewModel : NodePathStepViewModel
{
    /// <summary> パラメーター名 </summary>
    public required string Name { get; init; }

    /// <summary> パラメーターの型を表す UI 要素 </summary>
    public required UIElement TypeUI { get; init; }

    /// <summary> 参照渡しかどうか </summary>
    public required bool IsByReference { get; init; }
}
