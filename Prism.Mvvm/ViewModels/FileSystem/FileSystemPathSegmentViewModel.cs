/*
 * Base for path segments, each requiring a name set at initialisation.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.FileSystem;

public abstract class FileSystemPathSegmentViewModel : ViewModel {
    public required string Name { get; init; }
}
