using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、挙動がまさに「列挙型型プロパティ」なステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class EnumLiteralPropertyStepViewModel : PropertyStepViewModelBase
{
    /// <summary> 列挙型リテラルの参照名 </summary>
    public required string ReferenceName { get; init; }

    /// <summary> 列挙型リテラルの列挙型メンバー ID </summary>
    public required int? ReferenceId { get; init; }
}
