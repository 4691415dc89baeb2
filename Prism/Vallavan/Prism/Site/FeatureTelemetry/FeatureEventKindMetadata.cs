/*
 * Gives read-only access to feature-event metadata and to telemetry-to-feature mappings. Every
 * static property in both modules just returns a member of FeatureTelemetryTables, so the data,
 * its order and any caching live there. FeatureInfo is a record of a feature's kind, id,
 * introduced version, optional updated version and freshness. Its equality, hashing and ordering
 * all walk those five fields. Lookups go through frozen dictionaries and return FSharpValueOption,
 * so an absent key yields ValueNone rather than null. The small static classes and the three
 * freshness predicates each have one Invoke that projects or tests a FeatureInfo or a kind pair.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using App.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Prism.Site.FeatureTelemetry {

[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class FeatureEventKindMetadata {

    /// <summary>
    /// The properties that follow hold no state of their own. Each read goes straight to
    /// FeatureTelemetryTables, so any change to what they return belongs in that class.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Version prismVersion {
        get {
            return FeatureTelemetryTables.MinSupportedVersion;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Version MinimumPrismVersion {
        get {
            return FeatureTelemetryTables.MaxSupportedVersion;
        }
    }

    /// <summary>
    /// Gives the feature table as an ImmutableArray. FeatureList below gives an FSharpList from its
    /// own table member, and the two frozen dictionaries give keyed access.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ImmutableArray<FeatureInfo> features {
        get {
            return FeatureTelemetryTables.FeatureInfos;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<FeatureInfo> FeatureList {
        get {
            return FeatureTelemetryTables.FeatureInfoList;
        }
    }

    /// <summary>
    /// Keyed by FeatureEventKind. How duplicate kinds were resolved when the dictionary was built
    /// is decided where FeatureTelemetryTables builds it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FrozenDictionary<FeatureEventKind, FeatureInfo> featuresByKind {
        get {
            return FeatureTelemetryTables.FeatureInfoByKind;
        }
    }

    /// <summary>
    /// Keyed by the string id and used by tryFindById. Key matching, including case, follows the
    /// comparer the dictionary was built with.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FrozenDictionary<string, FeatureInfo> featuresById {
        get {
            return FeatureTelemetryTables.FeatureInfoByName;
        }
    }

    /// <summary>
    /// PrismVersion, Count and the four count properties below are the only public members of this
    /// class besides the two lookups; the rest are internal.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static Version PrismVersion {
        get {
            return FeatureTelemetryTables.CurrentVersion;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static int Count {
        get {
            return FeatureTelemetryTables.FeatureCount;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ImmutableArray<FeatureInfo> ChangedFeatures {
        get {
            return FeatureTelemetryTables.ActiveFeatures;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ImmutableArray<FeatureInfo> UnchangedFeatures {
        get {
            return FeatureTelemetryTables.DeprecatedFeatures;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static int UnchangedCount {
        get {
            return FeatureTelemetryTables.ActiveFeatureCount;
        }
    }

    /// <summary>
    /// Exposed as FSharpFunc so F# code can pass it straight to list or array filters. It is a
    /// predicate value, not a method.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpFunc<FeatureInfo, bool> IsUnchanged {
        get {
            return FeatureTelemetryTables.IsActivePredicate;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ImmutableArray<FeatureInfo> UnchangedFeatureItems {
        get {
            return FeatureTelemetryTables.InboundFeatures;
        }
    }

    /// <summary>
    /// Typed as IEnumerable, so the sequence may be enumerated lazily each time it is iterated,
    /// depending on what FeatureTelemetryTables stores.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static IEnumerable<FeatureInfo> UnchangedFeatureSequence {
        get {
            return FeatureTelemetryTables.FeatureSequence;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static int NewCount {
        get {
            return FeatureTelemetryTables.FeatureTotal;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpFunc<FeatureInfo, bool> IsNew {
        get {
            return FeatureTelemetryTables.IsDeprecatedPredicate;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ImmutableArray<FeatureInfo> NewFeatures {
        get {
            return FeatureTelemetryTables.ReportFeatures;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static IEnumerable<FeatureInfo> NewFeatureSequence {
        get {
            return FeatureTelemetryTables.ReportFeatureSequence;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static int UpdatedCount {
        get {
            return FeatureTelemetryTables.ReportFeatureCount;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpFunc<FeatureInfo, bool> IsUpdated {
        get {
            return FeatureTelemetryTables.IsSearchPredicate;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ImmutableArray<FeatureInfo> UpdatedFeatures {
        get {
            return FeatureTelemetryTables.SearchFeatures;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static IEnumerable<FeatureInfo> UpdatedFeatureSequence {
        get {
            return FeatureTelemetryTables.SearchFeatureSequence;
        }
    }

    /// <summary>
    /// This count, like the others, is read, not computed here. Any relation between it and the
    /// array lengths depends on how FeatureTelemetryTables builds them.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static int NewOrUpdatedCount {
        get {
            return FeatureTelemetryTables.SearchFeatureCount;
        }
    }

    /// <summary>
    /// Resolves a string id to its full record. A hit comes back wrapped in ValueSome, and a miss
    /// comes back as ValueNone without throwing.
    /// </summary>
    public static FSharpValueOption<FeatureInfo> tryFindById(string id) {
        FeatureInfo result;
        // TryGetValue does a single hash lookup and fills result only on success, so result is
        // read only inside the true branch.
        if (featuresById.TryGetValue(id, out result))
        {
            return FSharpValueOption<FeatureInfo>.NewValueSome(result);
        }
        else
        {
            return FSharpValueOption<FeatureInfo>.ValueNone;
        }
    }

    /// <summary>
    /// Builds on tryFindById, so both lookups share the same key rule. For example, an id whose
    /// record has kind K yields ValueSome K, and an unknown id yields ValueNone.
    /// </summary>
    public static FSharpValueOption<FeatureEventKind> tryFindFeatureKind(string id) {
        FSharpValueOption<FeatureInfo> option = tryFindById(id);
        if (option.IsSome)
        {
            // Item is read only after IsSome has been confirmed true on the line above.
            FeatureInfo item = option.Item;
            return FSharpValueOption<FeatureEventKind>.NewValueSome(item.kind);
        }
        else
        {
            return FSharpValueOption<FeatureEventKind>.ValueNone;
        }
    }

    /// <summary>
    /// Record type exposed through get-only properties. The CompilationMapping field indices 0 to 4
    /// give the record's field order, which is also the order CompareTo uses.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FeatureInfo
    : IEquatable<FeatureInfo>, IStructuralEquatable, IComparable<FeatureInfo>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Primary sort key. Only its low 8 bits enter the hash, because GetHashCode casts it to
        /// byte.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FeatureEventKind kind;

        /// <summary>
        /// Compared ordinally in both CompareTo and Equals. A null id hashes to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string featureId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Version introducedVersion;

        /// <summary>
        /// Optional version held as a struct option. Comparison, equality and hashing delegate to
        /// FSharpValueOption's own structural methods.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpValueOption<Version> updatedVersion;

        /// <summary>
        /// Last tie-breaker in ordering, and the field the three freshness predicates test.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FeatureFreshness freshness;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FeatureEventKind Kind {
            [DebuggerNonUserCode]
            get {
                return kind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Id {
            [DebuggerNonUserCode]
            get {
                return featureId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public Version IntroducedInVersion {
            [DebuggerNonUserCode]
            get {
                return introducedVersion;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpValueOption<Version> UpdatedInVersion {
            [DebuggerNonUserCode]
            get {
                return updatedVersion;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FeatureFreshness Freshness {
            [DebuggerNonUserCode]
            get {
                return freshness;
            }
        }

        /// <summary>
        /// DynamicDependency keeps this type's fields and properties from being removed by
        /// trimming. The constructor copies its arguments as given and does no validation.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureInfo))]
        public FeatureInfo(FeatureEventKind kind, string id, Version introducedInVersion, FSharpValueOption<Version> updatedInVersion, FeatureFreshness freshness) {
            this.kind = kind;
            featureId = id;
            introducedVersion = introducedInVersion;
            updatedVersion = updatedInVersion;
            this.freshness = freshness;
        }

        /// <summary>
        /// Formats the whole record with the F# %+A structured printer, so the output lists every
        /// field.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FeatureInfo, string>>(new PrintfFormat<FSharpFunc<FeatureInfo, string>, Unit, string, string, FeatureInfo>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null or a value of another type gives false. Otherwise comparison falls through to the
        /// typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is FeatureInfo other)
            {
                return Equals(other);
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Hashes with F#'s generic equality comparer. Records that are equal field by field
        /// therefore produce the same hash.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Orders by kind, then id, then introduced version, then updated version, then freshness.
        /// It stops at the first field that differs. For example, two records with the same kind
        /// and ids "a" and "b" return a negative value without looking at versions.
        /// </summary>
        public int CompareTo(FeatureInfo obj) {
            if (this is FeatureInfo)
            {
                // A null argument returns 1, so any record sorts after null.
                if (!(obj is FeatureInfo))
                {
                    return 1;
                }
                else
                {
                    int kindResult = (this.kind.CompareTo(obj.kind));
                    if (kindResult < 0)
                    {
                        return kindResult;
                    }
                    else
                    {
                        if (kindResult > 0)
                        {
                            return kindResult;
                        }
                        else
                        {
                            IComparer comparer = LanguagePrimitives.GenericComparer;
                            // Ordinal comparison compares UTF-16 code units without culture rules.
                            // For example, "B" (0x42) sorts before "a" (0x61).
                            int idResult = (string.CompareOrdinal(featureId, obj.featureId));
                            if (idResult < 0)
                            {
                                return idResult;
                            }
                            else
                            {
                                if (idResult > 0)
                                {
                                    return idResult;
                                }
                                else
                                {
                                    // Version comparison through the F# generic comparer uses
                                    // Version's numeric components. For example, 1.2 sorts before
                                    // 1.10 because minor 2 is less than 10.
                                    int introducedResult = (LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Version>(LanguagePrimitives.GenericComparer, introducedVersion, obj.introducedVersion));
                                    if (introducedResult < 0)
                                    {
                                        return introducedResult;
                                    }
                                    else
                                    {
                                        if (introducedResult > 0)
                                        {
                                            return introducedResult;
                                        }
                                        else
                                        {
                                            comparer = LanguagePrimitives.GenericComparer;
                                            int updatedResult = (updatedVersion.CompareTo(obj.updatedVersion, comparer));
                                            if (updatedResult < 0)
                                            {
                                                return updatedResult;
                                            }
                                            else
                                            {
                                                if (updatedResult > 0)
                                                {
                                                    return updatedResult;
                                                }
                                                else
                                                {
                                                    comparer = LanguagePrimitives.GenericComparer;
                                                    // Reached only when the first four fields tie. The
                                                    // result is zero only if freshness ties as well.
                                                    return (freshness.CompareTo(obj.freshness, comparer));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (obj is FeatureInfo)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        
        /// <summary>
        /// The cast accepts null, which then sorts as in the typed overload. A non-null object of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            FeatureInfo other = (FeatureInfo)obj;
            return CompareTo(other);
        }
        
        /// <summary>
        /// Same field order as the typed CompareTo. Here comp is used for the versions and
        /// freshness, but kind and id are still compared with their own rules regardless of comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            // The cast runs before the type check, so an object of another type throws here
            // instead of reaching the return of 1 below.
            FeatureInfo other = (FeatureInfo)obj;
            if (this is FeatureInfo)
            {
                if (!(obj is FeatureInfo))
                {
                    return 1;
                }
                else
                {
                    int kindResult = (this.kind.CompareTo(other.kind));
                    if (kindResult < 0)
                    {
                        return kindResult;
                    }
                    else
                    {
                        if (kindResult > 0)
                        {
                            return kindResult;
                        }
                        else
                        {
                            int idResult = (string.CompareOrdinal(featureId, other.featureId));
                            if (idResult < 0)
                            {
                                return idResult;
                            }
                            else
                            {
                                if (idResult > 0)
                                {
                                    return idResult;
                                }
                                else
                                {
                                    int introducedResult = (LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Version>(comp, introducedVersion, other.introducedVersion));
                                    if (introducedResult < 0)
                                    {
                                        return introducedResult;
                                    }
                                    else
                                    {
                                        if (introducedResult > 0)
                                        {
                                            return introducedResult;
                                        }
                                        else
                                        {
                                            int updatedResult = (updatedVersion.CompareTo(other.updatedVersion, comp));
                                            if (updatedResult < 0)
                                            {
                                                return updatedResult;
                                            }
                                            else
                                            {
                                                if (updatedResult > 0)
                                                {
                                                    return updatedResult;
                                                }
                                                else
                                                {
                                                    return (freshness.CompareTo(other.freshness, comp));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (obj is FeatureInfo)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        
        /// <summary>
        /// Folds the five field hashes into one int, starting with freshness and ending with kind.
        /// Each step shifts the running value, adds a fixed constant and then adds the field's
        /// hash. For example, the first step from num = 0 gives -1640531527 plus the freshness
        /// hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is FeatureInfo)
            {
                int num = 0;
                num = ((((num << 6) + (num >> 2)) + -1640531527) + (freshness.GetHashCode(comp)));
                num = ((((num << 6) + (num >> 2)) + -1640531527) + (updatedVersion.GetHashCode(comp)));
                num = ((((num << 6) + (num >> 2)) + -1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Version>(comp, introducedVersion)));
                // String hashes are randomized per process on modern .NET, so this hash must not
                // be persisted or compared across runs. The id hash ignores comp.
                num = ((((num << 6) + (num >> 2)) + -1640531527) + ((((object)(featureId)) == (null) ? 0 : (((object)(featureId)).GetHashCode()))));
                // The byte cast keeps only the low 8 bits of kind's value. Kinds whose values
                // differ only above those bits add the same amount here.
                num = ((((num << 6) + (num >> 2)) + -1640531527) + ((byte)(kind)));
                return num;
            }
            else
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Compares the same five fields in the same order as CompareTo and stops at the first
        /// mismatch. comp governs the versions and freshness, while kind and id use their own
        /// equality.
        /// </summary>
        public bool Equals(FeatureInfo obj, IEqualityComparer comp) {
            if (this is FeatureInfo && obj is FeatureInfo other)
            {
                if (!(kind.Equals(other.kind)))
                {
                    return false;
                }
                else
                {
                    if (!(string.Equals(featureId, other.featureId)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!(LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Version>(comp, introducedVersion, other.introducedVersion)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!(updatedVersion.Equals(other.updatedVersion, comp)))
                            {
                                return false;
                            }
                            else
                            {
                                return freshness.Equals(other.freshness, comp);
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when obj is null. The expression evaluates to false, so no record equals
                // null.
                return ((this is FeatureInfo) == (obj is FeatureInfo));
            }
        }
        
        /// <summary>
        /// Used by F# structural equality. Anything that is not a FeatureInfo, including null, is
        /// unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            if (obj is FeatureInfo other)
            {
                return this.Equals(other, comp);
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// IEquatable implementation with no external comparer. The versions use F#
        /// equality-relation semantics, so it agrees with GetHashCode().
        /// </summary>
        public bool Equals(FeatureInfo obj) {
            if (this is FeatureInfo && obj is FeatureInfo other)
            {
                if (!(kind.Equals(other.kind)))
                {
                    return false;
                }
                else
                {
                    if (!(string.Equals(featureId, other.featureId)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!(LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Version>(introducedVersion, other.introducedVersion)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!(LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<Version>>(updatedVersion, other.updatedVersion)))
                            {
                                return false;
                            }
                            else
                            {
                                return freshness.Equals(other.freshness);
                            }
                        }
                    }
                }
            }
            else
            {
                // As in the comparer overload, a null argument yields false.
                return ((this is FeatureInfo) == (obj is FeatureInfo));
            }
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class FeatureInfoKindSelector {
        /// <summary>
        /// Projects a record to its kind. It has the shape expected by key selectors that build
        /// kind-keyed collections.
        /// </summary>
        internal static FeatureEventKind Invoke(FeatureInfo x) {
            return x.kind;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class FeatureInfoPassthrough {
        /// <summary>
        /// Returns its argument unchanged and is usable as a value selector where the record itself
        /// is the value. FeatureInfoIdentity below does the same.
        /// </summary>
        internal static FeatureInfo Invoke(FeatureInfo delegateArg0) {
            return delegateArg0;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class FeatureInfoIdSelector {
        /// <summary>
        /// Projects a record to its string id, usable as a key selector for id-keyed collections. A
        /// null id passes through as null.
        /// </summary>
        internal static string Invoke(FeatureInfo x) {
            return x.featureId;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class FeatureInfoIdentity {
        internal static FeatureInfo Invoke(FeatureInfo delegateArg0) {
            return delegateArg0;
        }
    }
    
    /// <summary>
    /// Predicate object that is true when freshness equals Unchanged, tested with F#'s generic
    /// equality comparer.
    /// </summary>
    [Serializable]
    internal sealed class UnchangedFreshnessPredicate
    : FSharpFunc<FeatureInfo, bool> {
        [DebuggerNonUserCode]
        internal UnchangedFreshnessPredicate() : base() { }

        public override bool Invoke(FeatureInfo x) {
            return (x.freshness.Equals(FeatureFreshness.Unchanged, LanguagePrimitives.GenericEqualityComparer));
        }
        
        /// <summary>
        /// Single shared instance. The class has no fields, so one object serves every caller.
        /// </summary>
        internal static readonly UnchangedFreshnessPredicate Instance = new UnchangedFreshnessPredicate();
    }
    
    /// <summary>
    /// True when freshness equals New. It has the same structure as the Unchanged predicate above.
    /// </summary>
    [Serializable]
    internal sealed class NewFreshnessPredicate
    : FSharpFunc<FeatureInfo, bool> {
        [DebuggerNonUserCode]
        internal NewFreshnessPredicate() : base() { }

        public override bool Invoke(FeatureInfo x) {
            return (x.freshness.Equals(FeatureFreshness.New, LanguagePrimitives.GenericEqualityComparer));
        }
        
        internal static readonly NewFreshnessPredicate Instance = new NewFreshnessPredicate();
    }
    
    /// <summary>
    /// True when freshness equals Updated. Together the three predicates split records by
    /// freshness, one value each.
    /// </summary>
    [Serializable]
    internal sealed class UpdatedFreshnessPredicate
    : FSharpFunc<FeatureInfo, bool> {
        [DebuggerNonUserCode]
        internal UpdatedFreshnessPredicate() : base() { }

        public override bool Invoke(FeatureInfo x) {
            return (x.freshness.Equals(FeatureFreshness.Updated, LanguagePrimitives.GenericEqualityComparer));
        }
        
        internal static readonly UpdatedFreshnessPredicate Instance = new UpdatedFreshnessPredicate();
    }
}

/// <summary>
/// Maps TelemetryEventKind values and their names to FeatureEventKind. As in the module above,
/// every property reads a FeatureTelemetryTables member.
/// </summary>
[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static class TelemetryEventKindMetadata {

    /// <summary>
    /// Public list of telemetry-to-feature pairs as tuples. Item1 is the telemetry kind and Item2
    /// the feature kind.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static ImmutableArray<Tuple<TelemetryEventKind, FeatureEventKind>> kinds {
        get {
            return FeatureTelemetryTables.EventKindPairs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<Tuple<TelemetryEventKind, FeatureEventKind>> KindPairList {
        get {
            return FeatureTelemetryTables.EventKindPairList;
        }
    }

    /// <summary>
    /// Frozen map from telemetry kind to feature kind, read by tryFindFeatureByTelemetry.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FrozenDictionary<TelemetryEventKind, FeatureEventKind> featuresByTelemetry {
        get {
            return FeatureTelemetryTables.EventKindMap;
        }
    }

    /// <summary>
    /// Frozen map keyed by telemetry kind name, read by TryFindFeatureByTelemetryName. Name
    /// matching follows the comparer used to build it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FrozenDictionary<string, FeatureEventKind> featuresByTelemetryName {
        get {
            return FeatureTelemetryTables.EventKindByName;
        }
    }

    /// <summary>
    /// Returns ValueNone both when the map is null and when the kind is absent. A hit is wrapped in
    /// ValueSome.
    /// </summary>
    public static FSharpValueOption<FeatureEventKind> tryFindFeatureByTelemetry(TelemetryEventKind id) {
        if(featuresByTelemetry is null)
        {
            return FSharpValueOption<FeatureEventKind>.ValueNone;
        }

        // This second read of featuresByTelemetry fetches the map from FeatureTelemetryTables
        // again, not a copy saved by the null check.
        if (featuresByTelemetry.TryGetValue(id, out var feature))
        {
            return FSharpValueOption<FeatureEventKind>.NewValueSome(feature);
        }
        else
        {
            return FSharpValueOption<FeatureEventKind>.ValueNone;
        }
    }

    /// <summary>
    /// Looks up by the telemetry kind's name instead of the kind value. A hit gives ValueSome of
    /// the mapped feature kind, and a miss gives ValueNone.
    /// </summary>
    public static FSharpValueOption<FeatureEventKind> TryFindFeatureByTelemetryName(string name) {
        if (featuresByTelemetryName.TryGetValue(name, out var feature))
        {
            return FSharpValueOption<FeatureEventKind>.NewValueSome(feature);
        }
        else
        {
            return FSharpValueOption<FeatureEventKind>.ValueNone;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class PairTelemetryKindSelector {
        /// <summary>
        /// Projects a pair to its telemetry kind (Item1), usable as a dictionary key selector.
        /// </summary>
        internal static TelemetryEventKind Invoke(Tuple<TelemetryEventKind, FeatureEventKind> delegateArg0) {
            return delegateArg0.Item1;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class PairFeatureKindSelector {
        /// <summary>
        /// Projects a pair to its feature kind (Item2). PairFeatureSelector below returns the same
        /// item.
        /// </summary>
        internal static FeatureEventKind Invoke(Tuple<TelemetryEventKind, FeatureEventKind> delegateArg0) {
            return delegateArg0.Item2;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class TelemetryNameSelector {
        /// <summary>
        /// Keys a pair by the Name of its telemetry kind, matching the string keys of
        /// featuresByTelemetryName.
        /// </summary>
        internal static string Invoke(Tuple<TelemetryEventKind, FeatureEventKind> x) {
            TelemetryEventKind item = x.Item1;
            return item.Name;
        }
    }
    
    [Serializable]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class PairFeatureSelector {
        /// <summary>
        /// Returns Item2, the feature kind, with the same result as PairFeatureKindSelector for any
        /// pair.
        /// </summary>
        internal static FeatureEventKind Invoke(Tuple<TelemetryEventKind, FeatureEventKind> delegateArg0) {
            return delegateArg0.Item2;
        }
    }
}

}
