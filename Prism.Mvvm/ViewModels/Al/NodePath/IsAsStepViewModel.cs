using Vallavan.Prism.Mvvm.ViewModels.Al.Object;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、「式が In、入力値チェックの定義部分、左辺値」か、「式が As、条件トリガーの定義部分、条件の左辺値」のいずれかのステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class IsAsStepViewModel : NodePathStepViewModel;
