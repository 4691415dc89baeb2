/*
 * Presents one namespace name, both as its full dotted text and as its separate parts, with a
 * command to navigate to it.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.Input;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public class NamespaceNameViewModel : ViewModel
{
    public required QualifiedName QualifiedName { get; init; }
    public required NamespaceName NamespaceName { get; init; }
    public required string FullName { get; init; }
    public required IReadOnlyList<string> Names { get; init; }
    /// <summary>
    /// The final part of the name; Names must hold at least one entry.
    /// </summary>
    public string LastName => Names[^1];
    public required bool IsGlobal { get; init; }
    public required IRelayCommand NavigateCommand { get; init; }
}
