using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、拡張のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ModuleStepViewModel : NodePathStepViewModel
{
    /// <summary> 名前空間 ID </summary>
    public required Guid Id { get; init; }

    /// <summary> 発行元 </summary>
    public string? Publisher { get; init; }

    /// <summary> 拡張名称 </summary>
    public string? Name { get; init; }

    /// <summary> バージョン </summary>
    public string? Version { get; init; }
}
