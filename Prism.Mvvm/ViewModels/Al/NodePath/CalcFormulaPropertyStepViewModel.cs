/*
 * Marks a calc-formula property step in a node path; it adds no data.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class CalcFormulaPropertyStepViewModel : NodePathStepViewModel;
