using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Index;

/// What a workspace symbol index builder indexes: the workspace, the file provider its paths come from, and where it logs (F# record).
[Serializable]
public sealed class WorkspaceSymbolIndexBuilderOptions(IWorkspaceAgent workspace, IFileProvider fileProvider, ILogger logger)
{
    internal readonly IWorkspaceAgent workspace = workspace;
    internal readonly IFileProvider fileProvider = fileProvider;
    internal readonly ILogger logger = logger;
}

/// The phases in which the builder resolves what its files name, once every file is indexed (F# union).
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class WorkspaceSymbolIndexResolutionPhase : IEquatable<WorkspaceSymbolIndexResolutionPhase>
{
    /// <summary>
    /// The constants equal the case numbers that the getters below carry in their
    /// CompilationMapping attributes and that ToString switches on. Renumbering one place means
    /// renumbering all of them.
    /// </summary>
    public static class Tags { public const int ModuleDependencies = 0; public const int ObjectTopology = 1; public const int ObjectDependencies = 2; }
    internal readonly int _tag;
    WorkspaceSymbolIndexResolutionPhase(int tag) => _tag = tag;
    /// <summary>
    /// Each case has exactly one shared instance, but equality and hashing go by tag rather than by
    /// reference.
    /// </summary>
    static readonly WorkspaceSymbolIndexResolutionPhase moduleDependencies = new(0), objectTopology = new(1), objectDependencies = new(2);
    public int Tag => _tag;
    /// Which module depends on which.
    public static WorkspaceSymbolIndexResolutionPhase ModuleDependencies { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => moduleDependencies; }
    /// Which object each extension extends.
    public static WorkspaceSymbolIndexResolutionPhase ObjectTopology { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => objectTopology; }
    /// Which object each object depends on, and how.
    public static WorkspaceSymbolIndexResolutionPhase ObjectDependencies { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => objectDependencies; }
    /// <summary>
    /// Null never equals a phase. Two phases are equal when their tags match, so a HashSet of
    /// phases holds each case at most once.
    /// </summary>
    public bool Equals(WorkspaceSymbolIndexResolutionPhase o) => o is not null && o._tag == _tag;
    public override bool Equals(object obj) => Equals(obj as WorkspaceSymbolIndexResolutionPhase);
    public override int GetHashCode() => _tag;
    /// <summary>
    /// Any tag other than 0 or 1 prints as ObjectDependencies.
    /// </summary>
    public override string ToString() => _tag switch { 0 => "ModuleDependencies", 1 => "ObjectTopology", _ => "ObjectDependencies" };
}

/// A failure to index a workspace file, or what indexing found wrong in it (an object declared twice).
[Serializable]
public sealed class SymbolIndexingException(string message, Exception inner) : Exception(message, inner)
{
    /// <summary>
    /// Used for findings such as a duplicate declaration, which have no inner exception.
    /// </summary>
    public SymbolIndexingException(string message) : this(message, null) { }
}

/// An indexed object: its symbol (its number in the index), module, number and name references, namespace and the
/// compilation unit file that declares it (F# record).
[Serializable]
public sealed class ObjectDescriptor(int symbol, Guid moduleId, ObjectReference idReference, ObjectReference nameReference, NamespaceName namespaceName, FileStamp fileStamp)
{
    internal readonly int symbol = symbol;
    internal readonly Guid moduleId = moduleId;
    internal readonly ObjectReference idReference = idReference, nameReference = nameReference;
    internal readonly NamespaceName namespaceName = namespaceName;
    internal readonly FileStamp fileStamp = fileStamp;
    public ObjectType ObjectType => idReference.Type;
    public string Name => nameReference.Reference.ToString();
    public FileStamp FileStamp => fileStamp;
    public override string ToString() => $"{ObjectType.Name()} {idReference.Reference} \"{Name}\"";
}

/// The object that an index node belongs to (F# record).
[Serializable]
public sealed class SymbolContext(int symbol)
{
    internal readonly int symbol = symbol;
}

/// An object as the workspace symbol index holds it: its descriptor, the index of its members, the object it extends (when
/// it is an extension), the namespaces its compilation unit uses, and the field events it subscribes to (publisher, field
/// name) until they resolve.
[Serializable]
public sealed class ObjectSymbolIndexNode(ObjectDescriptor descriptor, ObjectSnapshotIndexNode<SymbolContext> objectIndex, FSharpOption<ObjectReference> extends,
    FSharpList<NamespaceName> usings, FSharpList<Tuple<ObjectReference, string>> fieldEvents)
{
    internal readonly ObjectDescriptor descriptor = descriptor;
    internal readonly ObjectSnapshotIndexNode<SymbolContext> objectIndex = objectIndex;
    internal readonly FSharpOption<ObjectReference> extends = extends;
    internal readonly FSharpList<NamespaceName> usings = usings;
    internal readonly FSharpList<Tuple<ObjectReference, string>> fieldEvents = fieldEvents;
    public ObjectDescriptor Descriptor => descriptor;
}

/// The objects of one module by their number and name references: what a reference from the module, or from a module
/// that depends on it, resolves to.
[Serializable]
internal sealed class ModuleSymbolIndexBuilder
{
    /// <summary>
    /// A multimap, because one reference can name several objects in a module. Find returns them
    /// all and leaves the caller to decide what an ambiguous reference means.
    /// </summary>
    internal readonly IMultiMap<ObjectReference, int> objects = new MultiMap<ObjectReference, int>(EqualityComparer<ObjectReference>.Default);

    internal void Add(ObjectDescriptor descriptor)
    {
        objects.Add(descriptor.idReference, descriptor.symbol);
        // When the name reference equals the number reference, the symbol is stored once, so Find
        // gives it once rather than twice.
        if (!descriptor.nameReference.Equals(descriptor.idReference)) objects.Add(descriptor.nameReference, descriptor.symbol);
    }

    internal IReadOnlyList<int> Find(ObjectReference reference) => objects.GetValues(reference);
}

/// A .NET type that a dotnet object declares: its name, the alias AL code uses for it, and its assembly.
[Serializable]
public sealed class DotNetTypeIndexNode<c>(FSharpOption<c> context, Identifier identifier, FSharpOption<Identifier> alias, Identifier typeExpression)
    : AbstractDeclarationIndexNode<c>(context, identifier)
{
    internal readonly FSharpOption<Identifier> alias = alias;
    internal readonly Identifier typeExpression = typeExpression;

    /// The name AL code refers to the type by: its alias, else its name; none for a type without a name.
    public static FSharpOption<Identifier> TryReferenceIdentfier(Identifier identifier, FSharpOption<Identifier> alias, Identifier typeExpression) =>
        alias ?? (string.IsNullOrEmpty(identifier?.Name) ? null : FSharpOption<Identifier>.Some(identifier));
}
