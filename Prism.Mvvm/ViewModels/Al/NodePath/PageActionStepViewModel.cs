using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、アクションのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageActionStepViewModel : NodePathStepViewModel
{
    /// <summary> アクションの名前 </summary>
    public required string Name { get; init; }

    /// <summary> 実行 (Run) 拡張オブジェクトの種類 </summary>
    public required ObjectType? RunObjectType { get; init; }

    /// <summary> 実行 (Run) 拡張オブジェクトの名前 </summary>
    public required string? RunObjectName { get; init; }
}
