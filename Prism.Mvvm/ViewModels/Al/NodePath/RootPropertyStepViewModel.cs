using Vallavan.Prism.Mvvm.ViewModels.Al.Object;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

/// <summary> 探索パスにおいて指す（つもりでいる）、ルート挙動のステップの画面表現を司る <see cref="ViewModel"/> </summary>
public sealed class RootPropertyStepViewModel : NodePathStepViewModel;
