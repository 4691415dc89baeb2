using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、スコープ演算子「.」のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class ScopeStepViewModel : NodePathStepViewModel;
