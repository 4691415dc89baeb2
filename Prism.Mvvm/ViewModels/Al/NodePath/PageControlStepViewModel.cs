using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、コントロールのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageControlStepViewModel : NodePathStepViewModel
{
    /// <summary> コントロールの名前 </summary>
    public required string Name { get; init; }

    /// <summary> サブオブジェクトの種類 </summary>
    public required ObjectType? SubObjectType { get; init; }

    /// <summary> サブオブジェクトの名前 </summary>
    public required string? SubObjectName { get; init; }
}
