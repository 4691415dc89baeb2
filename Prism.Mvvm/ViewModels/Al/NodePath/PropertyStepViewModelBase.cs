using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、プロパティによくみられる挙動を持ったステップの画面表現を司る <see cref="ViewModel"/> の根底となる <see cref="ViewModel"/> </summary>
public abstract class PropertyStepViewModelBase : NodePathStepViewModel
{
    /// <summary> プロパティ名 </summary>
    public required string Name { get; init; }
}
