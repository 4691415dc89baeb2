/*
 * Directory segment; a non-null AliasedPath marks it as an alias.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.FileSystem;

public sealed class DirectoryPathSegmentViewModel : FileSystemPathSegmentViewModel {
    public string? AliasedPath { get; init; }

    public bool IsAlias => this.AliasedPath is not null;
}
