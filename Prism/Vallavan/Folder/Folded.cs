using System;

namespace Vallavan.Folder;

/// A syntax node with what folding it gave (F# record).
[Serializable]
public sealed class Folded<TSource, TResult>(TSource source, TResult result)
{
    /// <summary>
    /// Both values are fixed at construction, and the properties only expose them.
    /// </summary>
    internal readonly TSource source = source;
    internal readonly TResult result = result;
    public TSource Source => source;
    public TResult Result => result;
}

/// Where a folded node stands: among the members of the object itself, or inside one of its elements.
public enum ContainerLevel { Object, Element }
