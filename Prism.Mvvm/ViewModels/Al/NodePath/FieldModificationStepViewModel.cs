using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、フィールドの変更のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class FieldModificationStepViewModel : NodePathStepViewModel
{
    /// <summary> フィールド名 </summary>
    public required string Name { get; init; }
}
