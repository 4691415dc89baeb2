using System.Collections.Immutable;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、フィールド群の変更のノードの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class FieldGroupModificationStepViewModel : NodePathStepViewModel
{
    /// <summary> フィールドグループ名 </summary>
    public required string Name { get; init; }

    /// <summary> 対象のフィールド名 </summary>
    public required ImmutableArray<string> FieldNames { get; init; }
}
