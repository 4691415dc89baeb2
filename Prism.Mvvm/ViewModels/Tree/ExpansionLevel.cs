/*
 * Two expansion depths, Module and Object; Module is zero and so the default.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Tree;
public enum ExpansionLevel { Module, Object }
