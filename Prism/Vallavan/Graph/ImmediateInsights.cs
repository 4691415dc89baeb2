/*
 * Defines the annotations attached to graph nodes and a frozen snapshot that groups them.
 * ImmediateInsight is a closed set of three cases, UserAction, EventPublisher and Rimd, and each
 * case carries one int that NodeId exposes. Tag numbers the cases, CompareTo and the hash build on
 * that number, and Direction maps UserAction to Incoming and the other two cases to Outgoing.
 * Outside this assembly, instances come only from the New factories, because every case
 * constructor is internal. ContextFreeImmediateInsights pairs an int-keyed map of insight sets
 * with a set of ints, and its value equality and hashing go through the F# generic helpers.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Vallavan.License;

namespace Vallavan.Graph;

/// <summary>
/// Insights are annotations of nodes.
/// </summary>
[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class ImmediateInsight : IEquatable<ImmediateInsight>, IStructuralEquatable, IComparable<ImmediateInsight>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The internal constructor keeps the set of cases closed to this assembly. DynamicDependency
    /// tells the trimmer to keep the fields, properties and nested types of ImmediateInsight, which
    /// reflection-based %A printing reads.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes, typeof (ImmediateInsight))]
    internal ImmediateInsight()
    { }

    /// <summary>
    /// Factory for case 0. The int passed in becomes the NodeId of the result.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static ImmediateInsight NewUserAction(int item) => new ImmediateInsight.UserAction(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUserAction => this is ImmediateInsight.UserAction;

    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static ImmediateInsight NewEventPublisher(int item) => new ImmediateInsight.EventPublisher(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEventPublisher => this is ImmediateInsight.EventPublisher;

    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static ImmediateInsight NewRimd(int item) => new ImmediateInsight.Rimd(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRimd => this is ImmediateInsight.Rimd;

    /// <summary>
    /// Maps Rimd to 2, EventPublisher to 1 and anything else to 0, matching the case indexes in the
    /// CompilationMapping attributes. CompareTo and GetHashCode both rely on this numbering, so
    /// reordering it changes both sort order and hashes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag => this is ImmediateInsight.Rimd ? 2 : this is ImmediateInsight.EventPublisher ? 1 : 0;

    /// <summary>
    /// Debugger text comes from F# %A formatting with a more restricted format string than the %+A
    /// used by ToString below.
    /// </summary>
    [SpecialName]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ImmediateInsight, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ImmediateInsight, string>, Unit, string, string, ImmediateInsight>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by case first, then by payload. Null sorts before any instance, so the result is 1.
    /// For example, UserAction(5) against Rimd(1) gives 0 - 2 = -2 without looking at the payloads,
    /// while Rimd(3) against Rimd(7) gives 3.CompareTo(7) = -1.
    /// </summary>
    public int CompareTo(ImmediateInsight obj)
    {
      if (obj is null) return 1;
      int thisTag = Tag;
      int objTag = obj.Tag;
      // Tags lie in 0..2, so this difference is between -2 and 2 and cannot overflow; only its
      // sign matters to callers.
      if (thisTag != objTag) return thisTag - objTag;
      return (this, obj) switch
      {
        (ImmediateInsight.UserAction x, ImmediateInsight.UserAction y) => x.item.CompareTo(y.item),
        (ImmediateInsight.EventPublisher x, ImmediateInsight.EventPublisher y) => x.item.CompareTo(y.item),
        (ImmediateInsight.Rimd x, ImmediateInsight.Rimd y) => x.item.CompareTo(y.item),
        _ => 0
      };
    }

    /// <summary>
    /// A non-null object of another type makes the cast throw InvalidCastException. A null object
    /// reaches the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((ImmediateInsight)obj);

    /// <summary>
    /// The IComparer is ignored, so structural comparison gives the same order as the default
    /// comparison.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => CompareTo((ImmediateInsight)obj);

    /// <summary>
    /// Combines Tag with NodeId and ignores the comparer. For example, Rimd(10) has Tag 2, so
    /// 2&lt;&lt;6 = 128 and 2&gt;&gt;2 = 0, giving -1640531527 + (10 + 128) = -1640531389. Equal
    /// insights share both case and item, so they always hash alike, and the addition wraps instead
    /// of throwing in the default unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = Tag;
      hash = -1640531527 + (NodeId + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Sealed so that the three cases cannot override hashing away from the comparer-based
    /// overload.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// The comparer is ignored; equality is the same case-and-item check as the typed Equals.
    /// </summary>
    public bool Equals(ImmediateInsight obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, IEqualityComparer comp) => obj is ImmediateInsight other ? this.Equals(other, comp) : false;

    /// <summary>
    /// Reads the payload of whichever case this is. The last cast treats anything that is neither
    /// EventPublisher nor Rimd as a UserAction, which holds while these three are the only
    /// subclasses.
    /// </summary>
    public int NodeId => this is ImmediateInsight.EventPublisher ? ((ImmediateInsight.EventPublisher)this).item : this is ImmediateInsight.Rimd ? ((ImmediateInsight.Rimd)this).item : ((ImmediateInsight.UserAction)this).item;

    /// <summary>
    /// UserAction reads as Incoming, while EventPublisher and Rimd both read as Outgoing.
    /// </summary>
    public FlowDirection Direction => !(this is ImmediateInsight.EventPublisher) ? !(this is ImmediateInsight.Rimd) ? FlowDirection.Incoming : FlowDirection.Outgoing : FlowDirection.Outgoing;

    /// <summary>
    /// Two insights are equal only when they are the same case with the same item. UserAction(4)
    /// and Rimd(4) share a NodeId but are not equal, which agrees with CompareTo ordering them by
    /// tag.
    /// </summary>
    public bool Equals(ImmediateInsight obj)
    {
      if (obj is null) return false;
      return (this, obj) switch
      {
        (ImmediateInsight.UserAction x, ImmediateInsight.UserAction y) => x.item == y.item,
        (ImmediateInsight.EventPublisher x, ImmediateInsight.EventPublisher y) => x.item == y.item,
        (ImmediateInsight.Rimd x, ImmediateInsight.Rimd y) => x.item == y.item,
        _ => false
      };
    }

    public sealed override bool Equals(object obj) => obj is ImmediateInsight ? this.Equals((ImmediateInsight)obj) : false;

    /// <summary>
    /// Case 0 keeps its payload in a readonly field, so the value is fixed after construction. The
    /// debugger shows it through UserActionDebugView.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (ImmediateInsight.UserActionDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class UserAction : ImmediateInsight
    {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int item;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ImmediateInsight))]
        internal UserAction(int item) : base()
        {
          this.item = item;
        }

        /// <summary>
        /// Exposes the payload as field 0 of case 0 for F# pattern matching and reflection.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public int Item => this.item;
    }

    /// <summary>
    /// Case 1 stores its payload the same way; Direction reports it as Outgoing.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (ImmediateInsight.EventPublisherDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class EventPublisher : ImmediateInsight
    {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int item;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ImmediateInsight))]
        internal EventPublisher(int item) : base()
        {
          this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public int Item => this.item;
    }

    /// <summary>
    /// Case 2 is also Outgoing. Its debugger proxy is PropagationDebugView.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (ImmediateInsight.PropagationDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Rimd : ImmediateInsight
    {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int item;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ImmediateInsight))]
        internal Rimd(int item) : base()
        {
          this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public int Item => this.item;
    }

    /// <summary>
    /// Debugger type proxy for UserAction. The wrapped instance is hidden from the debugger, so the
    /// view shows only Item.
    /// </summary>
    [SpecialName]
    internal class UserActionDebugView
    {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ImmediateInsight.UserAction _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ImmediateInsight))]
        public UserActionDebugView(ImmediateInsight.UserAction obj)
        {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public int Item => this._obj.item;
    }

    [SpecialName]
    internal class EventPublisherDebugView
    {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ImmediateInsight.EventPublisher _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ImmediateInsight))]
        public EventPublisherDebugView(ImmediateInsight.EventPublisher obj)
        {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public int Item => this._obj.item;
    }

    /// <summary>
    /// Proxy for the Rimd case, wired up by the DebuggerTypeProxy attribute on Rimd.
    /// </summary>
    [SpecialName]
    internal class PropagationDebugView
    {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ImmediateInsight.Rimd _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ImmediateInsight))]
        public PropagationDebugView(ImmediateInsight.Rimd obj)
        {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public int Item => this._obj.item;
    }
}

/// <summary>
/// Record of two fields whose equality and hash both cover the two collections.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ContextFreeImmediateInsights : IEquatable<ContextFreeImmediateInsights>, IStructuralEquatable
    {
        /// <summary>
        /// Frozen map from an int key to the set of insights for that key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, FrozenSet<ImmediateInsight>> propagatedInsights;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> nodes;

        /// <summary>
        /// Stores both collections exactly as given, with no copying or validation.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ContextFreeImmediateInsights))]
        public ContextFreeImmediateInsights(FrozenDictionary<int, FrozenSet<ImmediateInsight>> propagatedInsights, FrozenSet<int> nodes)
        {
            this.propagatedInsights = propagatedInsights;
            this.nodes = nodes;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FrozenDictionary<int, FrozenSet<ImmediateInsight>> PropagatedInsights => propagatedInsights;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FrozenSet<int> Nodes => nodes;

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ContextFreeImmediateInsights, string>, Unit, string, string, ContextFreeImmediateInsights>("%+A")).Invoke(this);

        /// <summary>
        /// Hashes nodes first, then propagatedInsights, feeding each step's accumulator into the
        /// next, so swapping the two lines changes every hash. Starting from acc = 0, the first
        /// step gives -1640531527 + h(nodes).
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int acc = 0;
            acc = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenSet<int>>(comp, nodes) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, FrozenSet<ImmediateInsight>>>(comp, propagatedInsights) + ((acc << 6) + (acc >> 2)));
            return acc;
        }

        public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares the maps first and checks nodes only when the maps match. A null argument is
        /// never equal, and the supplied comparer is passed to both element comparisons.
        /// </summary>
        public bool Equals(ContextFreeImmediateInsights obj, IEqualityComparer comp)
            => obj is null 
                    ? false 
                    : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, FrozenSet<ImmediateInsight>>>(comp, propagatedInsights, obj.propagatedInsights) 
                        ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenSet<int>>(comp, nodes, obj.nodes) 
                        : false;

        public bool Equals(object obj, IEqualityComparer comp) => obj is ContextFreeImmediateInsights ? this.Equals((ContextFreeImmediateInsights)obj, comp) : false;

        /// <summary>
        /// Follows the same order as the overload above, but uses the F# equivalence-relation
        /// equality, which is the default behind the parameterless Equals.
        /// </summary>
        public bool Equals(ContextFreeImmediateInsights obj)
            => obj is null 
                    ? false 
                    : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, FrozenSet<ImmediateInsight>>>(propagatedInsights, obj.propagatedInsights) 
                        ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenSet<int>>(nodes, obj.nodes) 
                        : false;

        /// <summary>
        /// Any object that is not a ContextFreeImmediateInsights, including null, compares unequal.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is ContextFreeImmediateInsights ? this.Equals((ContextFreeImmediateInsights)obj) : false;
    }
