using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、名前空間のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class NamespaceStepViewModel : NodePathStepViewModel
{
    /// <summary> 名前空間の名前 </summary>
    public required NamespaceNameViewModel Namespace { get; init; }
}
