/*
 * Declares a queue contract that takes DisposeAction items through one Add method.
 */
using Microsoft.FSharp.Core;

namespace Vallavan.Basis.Cleanup;

[Interface]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public interface ITaglessCleanupQueue
{
    void Add(DisposeAction action);
}
