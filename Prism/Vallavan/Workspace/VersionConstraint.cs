/*
 * Models the version constraints placed on a module and folds all the constraints gathered on one
 * module into a single result. VersionConstraint holds one System.Version, tagged Exact or
 * AtLeast. ResolvableVersionConstraints keeps a list of traceable constraints and grows it through
 * Add. Its Resolve returns either the one constraint the list amounts to or a
 * VersionConstraintsConflict saying why the constraints cannot all hold. Both union types follow
 * F# unions: each case has a Tag number and a nested sealed class, and equality is structural, so
 * two values are equal when their case and contents match.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Workspace;

// A constraint on a module's version: exactly one version (a module's own) or at least one (a dependency's, as AL reads it) (F# union).
[Serializable]
public abstract class VersionConstraint : IEquatable<VersionConstraint>, IStructuralEquatable
{
    /// <summary>
    /// Tag numbers follow the case order. Tag below maps every value that is not Exact to AtLeast,
    /// so a further case would need its own branch there.
    /// </summary>
    public static class Tags { public const int Exact = 0, AtLeast = 1; }
    /// <summary>
    /// The bounded version. Resolve reads this field directly to compare and order constraints.
    /// </summary>
    internal readonly global::System.Version item;
    internal VersionConstraint(global::System.Version item) => this.item = item;
    public static VersionConstraint NewExact(global::System.Version item) => new Exact(item);
    public static VersionConstraint NewAtLeast(global::System.Version item) => new AtLeast(item);
    public int Tag => this is Exact ? Tags.Exact : Tags.AtLeast;
    public bool IsExact => this is Exact;
    public bool IsAtLeast => this is AtLeast;
    public global::System.Version Item => item;

    /// Writes the constraint on the current log line.
    public void Write(ILogWriter writer) => writer.Text(ToString());

    /// Writes the constraint as a log line of its own.
    public void SummarizeConstraints(ILogWriter writer) => writer.Eq("Version constraint", ToString());

    /// <summary>
    /// Equal only when both the case and the version match. System.Version's == compares component
    /// values, so = 1.2 equals another = 1.2 but not &gt;= 1.2.
    /// </summary>
    public bool Equals(VersionConstraint obj) => obj is not null && Tag == obj.Tag && item == obj.item;
    /// <summary>
    /// The comparer is not used; the result is that of plain Equals.
    /// </summary>
    public bool Equals(VersionConstraint obj, IEqualityComparer comp) => Equals(obj);
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as VersionConstraint);
    public override bool Equals(object obj) => Equals(obj as VersionConstraint);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    /// <summary>
    /// Combines the same two parts Equals compares, so equal constraints hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Tag, item);
    /// <summary>
    /// For example, Exact 1.2.0 prints as "= 1.2.0" and AtLeast 2.0 prints as "&gt;= 2.0".
    /// </summary>
    public override string ToString() => IsExact ? $"= {item}" : $">= {item}";

    [Serializable] public sealed class Exact : VersionConstraint { internal Exact(global::System.Version item) : base(item) { } }
    [Serializable] public sealed class AtLeast : VersionConstraint { internal AtLeast(global::System.Version item) : base(item) { } }
}

// Why the version constraints on one module cannot all hold (F# union).
[Serializable]
public abstract class VersionConstraintsConflict : IEquatable<VersionConstraintsConflict>, IStructuralEquatable
{
    public static class Tags { public const int MultipleExactVersions = 0, ExactVersionBelowTopMinimumVersion = 1, Unconstrained = 2; }
    internal VersionConstraintsConflict() { }
    public static VersionConstraintsConflict NewMultipleExactVersions(FSharpList<TraceableVersionConstraint> exacts) => new MultipleExactVersions(exacts);
    public static VersionConstraintsConflict NewExactVersionBelowTopMinimumVersion(TraceableVersionConstraint exact, TraceableVersionConstraint min) => new ExactVersionBelowTopMinimumVersion(exact, min);
    /// <summary>
    /// Unconstrained carries no data, so this one shared instance serves every use.
    /// </summary>
    public static VersionConstraintsConflict Unconstrained { get; } = new _Unconstrained();
    public int Tag => this switch { MultipleExactVersions => Tags.MultipleExactVersions, ExactVersionBelowTopMinimumVersion => Tags.ExactVersionBelowTopMinimumVersion, _ => Tags.Unconstrained };
    public bool IsMultipleExactVersions => this is MultipleExactVersions;
    public bool IsExactVersionBelowTopMinimumVersion => this is ExactVersionBelowTopMinimumVersion;
    public bool IsUnconstrained => this is _Unconstrained;

    /// <summary>
    /// Tags are compared first, so each cast to obj's case class runs only when both values are the
    /// same case. The data-less Unconstrained is then equal on its tag alone.
    /// </summary>
    public bool Equals(VersionConstraintsConflict obj, IEqualityComparer comp) => obj is not null && Tag == obj.Tag
        && (this is not ExactVersionBelowTopMinimumVersion e || e._exact.Equals(((ExactVersionBelowTopMinimumVersion)obj)._exact, comp) && e._min.Equals(((ExactVersionBelowTopMinimumVersion)obj)._min, comp))
        && (this is not MultipleExactVersions m || m._exacts.Equals(((MultipleExactVersions)obj)._exacts, comp));
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as VersionConstraintsConflict, comp);
    public bool Equals(VersionConstraintsConflict obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    public override bool Equals(object obj) => Equals(obj as VersionConstraintsConflict);
    /// <summary>
    /// Mixes the tag with the case's data, hashed through the same comparer. Unconstrained hashes
    /// to its tag, 2.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => this switch
    {
        ExactVersionBelowTopMinimumVersion e => HashCode.Combine(Tag, e._exact.GetHashCode(comp), e._min.GetHashCode(comp)),
        MultipleExactVersions m => HashCode.Combine(Tag, m._exacts.GetHashCode(comp)),
        _ => Tag
    };
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    [Serializable]
    public sealed class MultipleExactVersions : VersionConstraintsConflict
    {
        /// <summary>
        /// Holds every exact constraint Resolve found, duplicates of one version included.
        /// </summary>
        internal readonly FSharpList<TraceableVersionConstraint> _exacts;
        internal MultipleExactVersions(FSharpList<TraceableVersionConstraint> exacts) => _exacts = exacts;
        public FSharpList<TraceableVersionConstraint> exacts => _exacts;
    }
    [Serializable] public sealed class _Unconstrained : VersionConstraintsConflict { internal _Unconstrained() { } }

    [Serializable]
    public sealed class ExactVersionBelowTopMinimumVersion : VersionConstraintsConflict
    {
        internal readonly TraceableVersionConstraint _exact, _min;
        internal ExactVersionBelowTopMinimumVersion(TraceableVersionConstraint exact, TraceableVersionConstraint min) => (_exact, _min) = (exact, min);
        public TraceableVersionConstraint exact => _exact;
        public TraceableVersionConstraint min => _min;
    }
}

// The version constraints gathered on one module, resolved into the one constraint they amount to (F# record over the constraint list).
[Serializable]
public sealed class ResolvableVersionConstraints(FSharpList<TraceableVersionConstraint> constraints)
{
    public FSharpList<TraceableVersionConstraint> Constraints => constraints;

    /// These constraints and the given one, if any.
    public ResolvableVersionConstraints Add(FSharpOption<TraceableVersionConstraint> constraint) =>
        constraint is null ? this : new(FSharpList<TraceableVersionConstraint>.Cons(constraint.Value, constraints));

    /// The one exact version, if it is not below the highest minimum, else the highest minimum.
    public FSharpResult<VersionConstraint, VersionConstraintsConflict> Resolve
    {
        get
        {
            // Exact constraints keep their list order, so exacts[0] is the most recently added.
            var exacts = constraints.Where(c => c.Constraint.IsExact).ToList();
            // Picks the highest minimum; on a tie, the stable sort keeps the earliest in the list.
            // Null when there is no AtLeast constraint.
            var top = constraints.Where(c => c.Constraint.IsAtLeast).OrderByDescending(c => c.Constraint.item).FirstOrDefault();
            // Only distinct versions count. [=1.2, =1.2] passes on, while [=1.2, =1.3] fails, and
            // the error lists every exact constraint.
            if (exacts.Select(c => c.Constraint.item).Distinct().Count() > 1)
                return FSharpResult<VersionConstraint, VersionConstraintsConflict>.NewError(VersionConstraintsConflict.NewMultipleExactVersions(ListModule.OfSeq(exacts)));
            // By now all exacts share one version, so exacts[0] stands for them all. With [=1.2,
            // >=1.0, >=1.5], top is >=1.5 and 1.2 < 1.5 gives the conflict. With =1.5 instead, an
            // equal version is not below, so the result is Ok =1.5.
            if (exacts.Count > 0)
                return top is not null && exacts[0].Constraint.item < top.Constraint.item
                    ? FSharpResult<VersionConstraint, VersionConstraintsConflict>.NewError(VersionConstraintsConflict.NewExactVersionBelowTopMinimumVersion(exacts[0], top))
                    : FSharpResult<VersionConstraint, VersionConstraintsConflict>.NewOk(exacts[0].Constraint);
            // With no exact constraint, [>=1.0, >=2.0] resolves to >=2.0, and an empty list gives
            // Unconstrained.
            return top is not null
                ? FSharpResult<VersionConstraint, VersionConstraintsConflict>.NewOk(top.Constraint)
                : FSharpResult<VersionConstraint, VersionConstraintsConflict>.NewError(VersionConstraintsConflict.Unconstrained);
        }
    }

    /// <summary>
    /// The lists are compared element by element through comp.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is ResolvableVersionConstraints other && constraints.Equals(other.Constraints, comp);

    /// Writes every constraint, one block each.
    public void Write(ILogWriter writer)
    {
        // Writes in list order, newest first.
        foreach (var constraint in constraints) constraint.Write(writer);
    }
}
