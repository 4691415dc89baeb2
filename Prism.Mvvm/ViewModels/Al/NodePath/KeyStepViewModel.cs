using System.Collections.Immutable;
using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、フィールド キーのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class KeyStepViewModel : NodePathStepViewModel
{
    /// <summary> キーの名前 </summary>
    public required string Name { get; init; }

    /// <summary> キーのフィールド名 </summary>
    public required ImmutableArray<string> FieldNames { get; init; }
}
