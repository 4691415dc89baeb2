/*
 * Supplies sequential node IDs that are safe across threads, and holds two small Code Graph types:
 * a namespace with a URI and a prefix, and a single-case union that names how super edges are
 * materialized. NodeIdGenerator hands out IDs by atomic increment, so writers sharing one instance
 * never receive the same ID. SuperEdgeMaterialization uses one shared instance, and all of its
 * non-null instances are equal, compare as 0 and hash to 0.
 */
namespace Vallavan.Graph;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Cysharp.Text;
using Microsoft.Extensions.ObjectPool;
using Microsoft.FSharp.Core;
using Serilog;

/// <summary>
/// Generates unique node IDs.
/// </summary>
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed class NodeIdGenerator
{
    /// <summary>
    /// Holds the last ID handed out. NullCodeGraphWriter also increments it directly, which keeps
    /// its IDs in the same sequence.
    /// </summary>
    internal int nextId;

    /// A generator whose first id is one more than start (default 0).
    public NodeIdGenerator(FSharpOption<int> start)
    {
        // With Some 5 the first Next returns 6; with None it returns 1.
        this.nextId = start is null ? 0 : start.Value;
    }

    /// <summary>
    /// Gets the last returned node ID or 0 if <see cref="M:Next"/> has
    /// not been called yet.
    /// </summary>
    public int Current
    {
        get
        {
            // A later Next on another thread can move past this value right away.
            return this.nextId;
        }
    }

    public int Next()
    {
        // Interlocked.Increment returns the new value, so each caller gets a distinct ID even when
        // called concurrently. Past int.MaxValue the value wraps to a negative number.
        return Interlocked.Increment(ref this.nextId);
    }
}

/// <summary>
/// Represents a Code Graph namespace.
/// </summary>
[Sealed]
[DebuggerDisplay("{TurtlePrefix}")]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed partial class RdfNamespace
{
    internal string uri;

    internal string prefix;

    /// <summary>
    /// Indicates whether this namespace represents the default namespace in Code Graph.
    /// </summary>
    public bool IsDefault
    {
        get
        {
            // A null, empty or whitespace-only prefix counts as the default namespace.
            return string.IsNullOrWhiteSpace(this.prefix);
        }
    }
}

/// <summary>
/// How a super edge gets materialized in a Code Graph.
/// </summary>
[CompilationMapping(SourceConstructFlags.SumType)]
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[RequireQualifiedAccess]
public sealed class SuperEdgeMaterialization : IEquatable<SuperEdgeMaterialization>, IStructuralEquatable, IComparable<SuperEdgeMaterialization>, IComparable, IStructuralComparable
{
    public static class Tags
    {
        public const int GraphAsserted = 0;
    }

    /// <summary>
    /// The only instance the class creates; GraphAsserted returns it every time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly SuperEdgeMaterialization _unique_GraphAsserted = new global::Vallavan.Graph.SuperEdgeMaterialization();
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes, typeof(global::Vallavan.Graph.SuperEdgeMaterialization))]
    [DebuggerNonUserCode]
    internal SuperEdgeMaterialization()
    {
    }


    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static global::Vallavan.Graph.SuperEdgeMaterialization GraphAsserted => SuperEdgeMaterialization._unique_GraphAsserted;

    /// <summary>
    /// Always 0, because GraphAsserted is the only case.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        [DebuggerNonUserCode]
        get{
          return 0;
        }
    }

    [CompilerGenerated]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.SuperEdgeMaterialization, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.SuperEdgeMaterialization, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);


    [CompilerGenerated]
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.SuperEdgeMaterialization, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.SuperEdgeMaterialization, string>, Unit, string, string, global::Vallavan.Graph.SuperEdgeMaterialization>("%+A")).Invoke(this);


    /// <summary>
    /// Only null status matters here. Two non-null values compare as 0, and null sorts before
    /// non-null.
    /// </summary>
    [CompilerGenerated]
    public int CompareTo(global::Vallavan.Graph.SuperEdgeMaterialization obj)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                return 0;
            }

            return 1;
        }
        else
        {
            if (obj is not null)
            {
                return -1;
            }

            return 0;
        }
    }


    /// <summary>
    /// The cast throws InvalidCastException for other types, while null passes through as a null
    /// reference.
    /// </summary>
    [CompilerGenerated]
    public int CompareTo(object obj) => CompareTo((global::Vallavan.Graph.SuperEdgeMaterialization)obj);

    [CompilerGenerated]
    public int CompareTo(object obj, IComparer comp)
    {
        global::Vallavan.Graph.SuperEdgeMaterialization superEdgeMaterialization = (global::Vallavan.Graph.SuperEdgeMaterialization)obj;
        if (this is not null)
        {
            if ((global::Vallavan.Graph.SuperEdgeMaterialization)obj is not null)
            {
                return 0;
            }

            return 1;
        }
        else
        {
            if ((global::Vallavan.Graph.SuperEdgeMaterialization)obj is not null)
            {
                return -1;
            }

            return 0;
        }
    }


    /// <summary>
    /// Every value hashes to 0, which is consistent with all instances being equal.
    /// </summary>
    [CompilerGenerated]
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is not null)
        {
            return 0;
        }

        return 0;
    }


    [CompilerGenerated]

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);


    [CompilerGenerated]
    public bool Equals(global::Vallavan.Graph.SuperEdgeMaterialization obj, IEqualityComparer comp)
    {
        if (this is not null)
        {
            return obj is not null;
        }

        return obj is null;
    }


    /// <summary>
    /// Returns false for null or for any other type.
    /// </summary>
    [CompilerGenerated]
    public bool Equals(object obj, IEqualityComparer comp)
    {
        global::Vallavan.Graph.SuperEdgeMaterialization superEdgeMaterialization = obj as global::Vallavan.Graph.SuperEdgeMaterialization;
        if (superEdgeMaterialization is global::Vallavan.Graph.SuperEdgeMaterialization)
        {
            return this.Equals(superEdgeMaterialization, comp);
        }

        return false;
    }


    [CompilerGenerated]
    public bool Equals(global::Vallavan.Graph.SuperEdgeMaterialization obj)
    {
        if (this is not null)
        {
            return obj is not null;
        }

        return obj is null;
    }


    [CompilerGenerated]
    public sealed override bool Equals(object obj)
    {
        global::Vallavan.Graph.SuperEdgeMaterialization superEdgeMaterialization2 = obj as global::Vallavan.Graph.SuperEdgeMaterialization;
        if (superEdgeMaterialization2 is global::Vallavan.Graph.SuperEdgeMaterialization)
        {
            return this.Equals(superEdgeMaterialization2);
        }

        return false;
    }
}
