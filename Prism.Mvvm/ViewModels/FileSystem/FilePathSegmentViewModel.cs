/*
 * File segment of a path; adds nothing to its base.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.FileSystem;

public sealed class FilePathSegmentViewModel : FileSystemPathSegmentViewModel {
}
