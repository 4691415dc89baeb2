using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、トリガーイベントのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class PageTriggerEventStepViewModel : NodePathStepViewModel
{
    /// <summary> トリガーイベントの名前 </summary>
    public required string Name { get; init; }
}
