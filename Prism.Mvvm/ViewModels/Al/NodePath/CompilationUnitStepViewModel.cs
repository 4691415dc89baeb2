/*
 * Holds one compilation-unit step in a node path, with three path views of the file: full, compact
 * and physical.
 */
using Vallavan.Prism.Mvvm.ViewModels.FileSystem;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.NodePath;

public sealed class CompilationUnitStepViewModel : NodePathStepViewModel
{
    public required FileSystemPathViewModel Path { get; init; }
    public required FileSystemPathViewModel CompactPath { get; init; }
    public required FileSystemPathViewModel PhysicalPath { get; init; }
}
