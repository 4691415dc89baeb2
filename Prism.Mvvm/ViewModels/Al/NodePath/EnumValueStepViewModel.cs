using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、列挙型 (ReportLayoutFormat や ErrorType) における列挙型値参照のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class EnumValueStepViewModel : NodePathStepViewModel
{
    /// <summary> 参照する列挙型値名 </summary>
    public required string Name { get; init; }
}
