/*
 * A path held as an observable list of segments plus an optional file kind.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.FileSystem;

using System.Collections.ObjectModel;

public class FileSystemPathViewModel : ViewModel {
    public FileKind? Kind { get; init; }

    public ObservableCollection<FileSystemPathSegmentViewModel> Segments { get; } = [];
}
