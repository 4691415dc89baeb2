using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Vallavan.Index;
using Vallavan.Syntax;

namespace ReportIndexHelpers;

/// The namespace index: its builder's steps (a namespace with every namespace above it, the objects and modules in each)
/// and the frozen index's child enumeration.
internal static class NamespaceIndexHelpers
{
    /// <summary>
    /// Every collection starts empty, so an index built with no calls has no roots, namespaces or
    /// objects.
    /// </summary>
    internal static NamespaceSymbolIndexBuilder NewBuilder() => new()
    {
        all = [], roots = [], children = [], unqualifiedChildren = [], objects = [], modules = [], localObjects = [], globalObjects = [],
    };

    /// Adds a namespace and each namespace above it, each the child of the one above.
    internal static void AddNamespace(NamespaceSymbolIndexBuilder builder, NamespaceName namespaceName)
    {
        var segments = namespaceName.Segments;
        // Prefixes grow one segment at a time, so a parent is always in all before its child. A
        // name with no segments adds nothing.
        for (int length = 1; length <= segments.Length; length++)
        {
            var name = new NamespaceName(segments[..length]);
            // A known prefix skips only its own registration, not the loop. Adding A.B.C after A.B
            // still puts A.B.C below A.B, with C as its unqualified child.
            if (!builder.all.Add(name)) continue;
            if (length == 1) { builder.roots.Add(name); continue; }
            var parent = new NamespaceName(segments[..(length - 1)]);
            Get(builder.children, parent).Add(name);
            Get(builder.unqualifiedChildren, parent).Add(segments[length - 1]);
        }
    }

    /// Adds an object of a module to its namespace (the global namespace when it has none).
    internal static void AddObject(NamespaceSymbolIndexBuilder builder, NamespaceName namespaceName, int symbol, Guid moduleId)
    {
        builder.objects.Add(symbol);
        // A global object goes only to objects and globalObjects. It gets no namespace, module or
        // local entry.
        if (namespaceName.IsGlobal) { builder.globalObjects.Add(symbol); return; }
        builder.AddNamespace(namespaceName);
        Get(builder.localObjects, namespaceName).Add(symbol);
        // Modules form a set per namespace, so many objects of one module record that module once.
        Get(builder.modules, namespaceName).Add(moduleId);
    }

    /// <summary>
    /// Each set is frozen into a copy, so changes to the builder after this call do not reach the
    /// index.
    /// </summary>
    internal static NamespaceSymbolIndex ToImmutable(NamespaceSymbolIndexBuilder builder) => new()
    {
        all = builder.all.ToFrozenSet(), roots = builder.roots.ToFrozenSet(),
        children = builder.children.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToFrozenSet()),
        unqualifiedChildren = builder.unqualifiedChildren.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToFrozenSet()),
        modules = builder.modules.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToFrozenSet()),
        objects = builder.objects.ToFrozenSet(),
        localObjects = builder.localObjects.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToFrozenSet()),
        globalObjects = builder.globalObjects.ToFrozenSet(),
    };

    /// <summary>
    /// The first request for a key creates and stores an empty set; the assignment expression
    /// yields that new set.
    /// </summary>
    static HashSet<T> Get<T>(Dictionary<NamespaceName, HashSet<T>> sets, NamespaceName key) =>
        sets.TryGetValue(key, out var set) ? set : sets[key] = [];

    /// The namespaces directly below a namespace; below the global namespace, the roots (F# seq state machine's shape).
    internal sealed class NamespaceChildEnumerator(NamespaceSymbolIndex index, NamespaceName parent, int pc, NamespaceName current) : IEnumerable<NamespaceName>
    {
        /// <summary>
        /// A parent with no recorded children, including one never added, yields an empty sequence
        /// rather than failing.
        /// </summary>
        public IEnumerator<NamespaceName> GetEnumerator() =>
            (parent.IsGlobal ? index.roots : index.children.TryGetValue(parent, out var children) ? children : FrozenSet<NamespaceName>.Empty)
                .AsEnumerable().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
