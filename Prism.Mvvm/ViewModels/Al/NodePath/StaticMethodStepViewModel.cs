using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、静的メソッドのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class StaticMethodStepViewModel : NodePathStepViewModel
{
    /// <summary> メソッド名 </summary>
    public required string MethodName { get; init; }
}
