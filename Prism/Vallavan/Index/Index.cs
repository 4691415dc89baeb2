/*
 * Holds namespace names and integer object ids in an immutable index, with a mutable builder that
 * keeps the same fields. The index answers three kinds of query: which namespaces are children of
 * a parent (by full name or by a single segment), which objects sit in a namespace, and whether a
 * given child or object is present. Every lookup in the index is a dictionary or set probe. A
 * missing key yields false or an empty set rather than an exception. Child enumeration and
 * namespace insertion are delegated to external helper types.
 */
namespace Vallavan.Index
{
    [global::System.Serializable]
    public sealed class NamespaceSymbolIndex
    {
        internal global::System.Collections.Frozen.FrozenSet<global::Vallavan.Syntax.NamespaceName> all;
        internal global::System.Collections.Frozen.FrozenSet<global::Vallavan.Syntax.NamespaceName> roots;
        /// <summary>
        /// Maps a parent namespace to its direct children as full names. A parent with no entry
        /// counts as having no children.
        /// </summary>
        internal global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Frozen.FrozenSet<global::Vallavan.Syntax.NamespaceName>> children;
        /// <summary>
        /// Parallel to children, but each child is stored as one unqualified segment, so a query by
        /// segment needs no full name to be built first.
        /// </summary>
        internal global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Frozen.FrozenSet<global::Vallavan.Syntax.NamespaceNameSegment>> unqualifiedChildren;
        internal global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Frozen.FrozenSet<global::System.Guid>> modules;
        internal global::System.Collections.Frozen.FrozenSet<int> objects;
        /// <summary>
        /// Objects grouped per non-global namespace. Objects of the global namespace live in
        /// globalObjects instead.
        /// </summary>
        internal global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Frozen.FrozenSet<int>> localObjects;
        internal global::System.Collections.Frozen.FrozenSet<int> globalObjects;

        public global::System.Collections.Generic.IEnumerable<global::Vallavan.Syntax.NamespaceName> Children(global::Vallavan.Syntax.NamespaceName parentNamespaceName)
        {
            // Enumeration is handed to an external enumerator built over this index and the parent
            // name, with the remaining arguments passed as 0 and the default NamespaceName.
            return new global::ReportIndexHelpers.NamespaceIndexHelpers.NamespaceChildEnumerator(this, parentNamespaceName, 0, default(global::Vallavan.Syntax.NamespaceName));
        }

        public bool Contains(global::Vallavan.Syntax.NamespaceName parentNamespaceName, global::Vallavan.Syntax.NamespaceName childNamespaceName)
        {
            global::System.Collections.Frozen.FrozenSet<global::Vallavan.Syntax.NamespaceName> childSet;
            if (children.TryGetValue(parentNamespaceName, out childSet))
            {
                return childSet.Contains(childNamespaceName);
            }
            return false;
        }

        /// <summary>
        /// Segment overload: it consults unqualifiedChildren, not children, so it matches on the
        /// last name part only.
        /// </summary>
        public bool Contains(global::Vallavan.Syntax.NamespaceName parentNamespaceName, global::Vallavan.Syntax.NamespaceNameSegment childNamespaceName)
        {
            global::System.Collections.Frozen.FrozenSet<global::Vallavan.Syntax.NamespaceNameSegment> segmentSet;
            if (unqualifiedChildren.TryGetValue(parentNamespaceName, out segmentSet))
            {
                return segmentSet.Contains(childNamespaceName);
            }
            return false;
        }

        /// <summary>
        /// A global name returns globalObjects directly. Otherwise localObjects is used, and an
        /// unknown namespace gets FrozenSet&lt;int&gt;.Empty, so callers never need a null check on
        /// a miss.
        /// </summary>
        public global::System.Collections.Frozen.FrozenSet<int> Objects(global::Vallavan.Syntax.NamespaceName namespaceName)
        {
            if (namespaceName.IsGlobal)
            {
                return globalObjects;
            }
            global::System.Collections.Frozen.FrozenSet<int> objectSet;
            if (localObjects.TryGetValue(namespaceName, out objectSet))
            {
                return objectSet;
            }
            return global::System.Collections.Frozen.FrozenSet<int>.Empty;
        }

        /// <summary>
        /// Only localObjects is consulted here; there is no IsGlobal branch, so a global name
        /// matches only if localObjects holds an entry for it.
        /// </summary>
        public bool Contains(global::Vallavan.Syntax.NamespaceName namespaceName, int @object)
        {
            global::System.Collections.Frozen.FrozenSet<int> objectSet;
            if (localObjects.TryGetValue(namespaceName, out objectSet))
            {
                return objectSet.Contains(@object);
            }
            return false;
        }
    }

    [global::System.Serializable]
    public sealed class NamespaceSymbolIndexBuilder
    {
        /// <summary>
        /// Static, so one trace instance is shared by every builder.
        /// </summary>
        internal static global::Vallavan.Basis.Trace<global::Vallavan.Index.NamespaceSymbolIndexBuilder> trace;
        internal global::System.Collections.Generic.HashSet<global::Vallavan.Syntax.NamespaceName> all;
        internal global::System.Collections.Generic.HashSet<global::Vallavan.Syntax.NamespaceName> roots;
        internal global::System.Collections.Generic.Dictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Generic.HashSet<global::Vallavan.Syntax.NamespaceName>> children;
        internal global::System.Collections.Generic.Dictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Generic.HashSet<global::Vallavan.Syntax.NamespaceNameSegment>> unqualifiedChildren;
        internal global::System.Collections.Generic.HashSet<int> objects;
        internal global::System.Collections.Generic.Dictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Generic.HashSet<global::System.Guid>> modules;
        internal global::System.Collections.Generic.Dictionary<global::Vallavan.Syntax.NamespaceName, global::System.Collections.Generic.HashSet<int>> localObjects;
        internal global::System.Collections.Generic.HashSet<int> globalObjects;

        /// <summary>
        /// The work is done by the external helper, which receives this builder and can update its
        /// collections.
        /// </summary>
        public void AddNamespace(global::Vallavan.Syntax.NamespaceName namespaceName)
        {
            global::ReportIndexHelpers.NamespaceIndexHelpers.AddNamespace(this, namespaceName);
        }

        /// <summary>
        /// Checks the flat objects set, not the per-namespace or global sets.
        /// </summary>
        public bool Contains(int @object)
        {
            return objects.Contains(@object);
        }
    }
}
