/*
 * Describes one parsed source file for display: where it lives, its namespace and usings, the
 * module it came from, any exception, and its diagnostic text and colour. Everything but Module is
 * set once at creation. Module is observable, so the owning module can be attached or swapped
 * later and bound views refresh. Matches decides whether the unit passes a text filter.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Vallavan.FileSystem;
using Vallavan.Prism.Mvvm.ViewModels.Al.Module;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public sealed partial class CompilationUnitViewModel : ViewModel
{
    /// <summary>
    /// Observable so views update when the unit is attached to, or moved between, modules; null
    /// means no module is attached.
    /// </summary>
    [ObservableProperty]
    public partial ModuleViewModel? Module { get; set; }
    public required NamespaceNameViewModel Namespace { get; init; }
    public required IReadOnlyList<NamespaceNameViewModel> Usings { get; init; }
    public required string Path { get; init; }
    public required FilePath FilePath { get; init; }
    public required Uri FileUri { get; init; }
    public required string ShortMessage { get; init; }
    public required string Message { get; init; }
    public required string GroupName { get; init; }
    public required ModuleSourceType ModuleSourceType { get; init; }
    public required bool IsSymbolSource { get; init; }
    public required string ModulePublisher { get; init; }
    public required string ModuleName { get; init; }
    public required Exception Exception { get; init; }
    
    /// <summary>
    /// True only when an exception is present; the attribute lets callers use Exception without a
    /// null check once this returns true.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Exception))]
    public bool HasException => Exception is not null;
    
    /// <summary>
    /// Set separately from HasException, so a unit can report a parse failure whatever exception it
    /// carries.
    /// </summary>
    public required bool HasParseException { get; init; }
    
    public required string DiagnosticMessage { get; init; }
    public required string DiagnosticError { get; init; }
    public required string SourceCode { get; init; }
    public required UIElement SourceCodeUI { get; init; }
    public required Brush DiagnosticColor { get; init; }
    public required IRelayCommand CopyDiagnosticErrorToClipboardCommand { get; init; }
    
    /// <summary>
    /// A case-insensitive ordinal substring test against the message or the diagnostic error. An
    /// empty filter matches every unit, because Contains of an empty string is true. For example,
    /// "warn" matches a message containing "Warning".
    /// </summary>
    public bool Matches(string filterText) => 
        Message.Contains(filterText, StringComparison.OrdinalIgnoreCase) ||
        DiagnosticError.Contains(filterText, StringComparison.OrdinalIgnoreCase);
}
