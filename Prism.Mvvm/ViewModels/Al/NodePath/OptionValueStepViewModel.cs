using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、オプション値のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class OptionValueStepViewModel : NodePathStepViewModel
{
    /// <summary> 参照するオプション値名 </summary>
    public required string Name { get; init; }

    /// <summary> オプション番付き整数値 </summary>
    public required int Ordinal { get; init; }
}
