using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、イベントサブスクライバーのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class EventSubscriberStepViewModel : NodePathStepViewModel
{
    /// <summary> サブスクライバに対応する ObjectType </summary>
    public required ObjectType ObjectType { get; init; }

    /// <summary> サブスクライバに対応する ObjectName </summary>
    public required string ObjectName { get; init; }

    /// <summary> サブスクライバに対応するフィールド名 </summary>
    public required string FieldName { get; init; }
}
