using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、オブジェクトのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ObjectStepViewModel : NodePathStepViewModel
{
    /// <summary> オブジェクトの種類 </summary>
    public required ObjectType Type { get; init; }

    /// <summary> オブジェクトの ID </summary>
    public int? Id { get; init; }

    /// <summary> Id を文字列化したもの </summary>
    public string IdString => Id is not null ? Id.Value.ToString() : "";

    /// <summary> オブジェクトの名前 </summary>
    public required string Name { get; init; }
}
