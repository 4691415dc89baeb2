/*
 * Edits a path as text, starting from the initial path's canonical URI string. Result parses the
 * text on every read and returns a parse exception as an error value instead of throwing it. Each
 * Path change notifies Result and recomputes IsChanged.
 */
using Microsoft.FSharp.Core;

using CommunityToolkit.Mvvm.ComponentModel;

using Vallavan.Prism.Mvvm.ViewModels.Window;
using Vallavan.Syntax.PrismPath;

namespace Vallavan.Prism.Mvvm.ViewModels.Windows;

public sealed partial class GoToPrismPathViewModel(
    PrismPath initialPath,
    IEscapeClosesWindow escapeClosesWindow,
    string? windowTitle = "Go to path"
) : WindowViewModel(escapeClosesWindow, windowTitle) {
    public FSharpResult<PrismPath, System.Exception> Result {
        get {
            try {
                var result = PrismPathModule.ParseUriString(Path, isAbsoluteUri: true);
                return FSharpResult<PrismPath, System.Exception>.NewOk(result);
            } catch (System.Exception e) {
                return FSharpResult<PrismPath, System.Exception>.NewError(e);
            }
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Result))]
    public partial string Path { get; set; }
        = initialPath.CanonicalUriString;

    [ObservableProperty]
    public partial bool IsChanged { get; set; }

    /// <summary>
    /// IsChanged is true only when the text parses and the parsed path is not equal to the initial
    /// one, so unparsable text counts as unchanged.
    /// </summary>
    partial void OnPathChanged(string value) => IsChanged = Result.IsOk &&
        !Result.ResultValue.Equals(initialPath);
}
