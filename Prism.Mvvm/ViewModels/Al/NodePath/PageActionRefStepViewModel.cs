using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、アクション参照のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageActionRefStepViewModel : NodePathStepViewModel
{
    /// <summary> 参照するアクションの名前 </summary>
    public required string Name { get; init; }

    /// <summary> 参照する先の名前 </summary>
    public required string ActionName { get; init; }
}
