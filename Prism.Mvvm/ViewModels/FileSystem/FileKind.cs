/*
 * Tells directory entries from file entries; Directory is zero, so it is the default value.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.FileSystem;

public enum FileKind
{
    Directory,
    File
}
