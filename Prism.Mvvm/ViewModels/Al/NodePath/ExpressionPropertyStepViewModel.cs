using System.Windows;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、挙動がまさに「式型プロパティ」なステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ExpressionPropertyStepViewModel : PropertyStepViewModelBase
{
    /// <summary> 式を表す UI 要素 </summary>
    public required UIElement ExpressionUI { get; init; }
}
