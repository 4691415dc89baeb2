using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、挙動がまさに「order by 指定式プロパティ」なステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class OrderByPropertyStepViewModel : PropertyStepViewModelBase { }
