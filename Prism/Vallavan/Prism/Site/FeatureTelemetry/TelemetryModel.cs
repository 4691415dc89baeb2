/*
 * Three immutable telemetry records with fixed JSON property names are defined here: per-feature
 * usage statistics, a short reference to a syntax object, and a single named event that may point
 * at a workspace, an object and free-form arguments. Each record is filled only through its
 * constructor and has no setters, so any change means building a new instance.
 * TelemetryEventKindMetric and TelemetryObject provide structural equality, hashing and ordering.
 * The metric hands its hashing, its structural equality and the last part of its ordering to
 * MetricComparison. TelemetryEvent defines none of these and relies on reference identity.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;
using App.Serialization;
using Vallavan.Syntax;
using ObjectType = Vallavan.Syntax.ObjectType;

namespace Vallavan.Prism.Site.FeatureTelemetry;

/// <summary>
/// TelemetryEventKindMetric holds usage statistics for one feature event kind: a count, optional
/// first and last timestamps with version tags, and a dismissed flag. Equality covers all seven
/// fields, and ordering starts with Feature, then Usages, then FirstAt.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[System.Serializable]
public sealed class TelemetryEventKindMetric : System.IEquatable<TelemetryEventKindMetric>, System.Collections.IStructuralEquatable, System.IComparable<TelemetryEventKindMetric>, System.IComparable, System.Collections.IStructuralComparable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<FeatureEventKind> featureKind;

    /// <summary>
    /// The dedicated converter reads and writes the whole optional FeatureEventKind under
    /// "feature", in place of the serializer's default handling.
    /// </summary>
    [JsonConverter(typeof (TelemetryFeatureEventKindJsonConverter))]
    [JsonPropertyName("feature")]
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpValueOption<FeatureEventKind> Feature
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.featureKind;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int usageCount;

    [JsonPropertyName("usages")]
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int Usages
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.usageCount;
        }
    }

    /// <summary>
    /// ValueNone means no first-seen timestamp was recorded; a DateTimeOffset keeps its offset, so
    /// equal instants with different offsets remain distinct values.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<System.DateTimeOffset> firstSeenAt;

    [JsonPropertyName("first-at")]
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpValueOption<System.DateTimeOffset> FirstAt
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.firstSeenAt;
        }
    }

    /// <summary>
    /// An optional version tag paired with firstSeenAt; nothing ties the two, so one can be set
    /// while the other is ValueNone.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<string> firstVersionTag;

    [JsonPropertyName("first-version")]
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpValueOption<string> FirstVersion
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.firstVersionTag;
        }
    }

    /// <summary>
    /// The last-seen pair mirrors the first-seen pair; no check keeps lastSeenAt at or after
    /// firstSeenAt.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<System.DateTimeOffset> lastSeenAt;

    [JsonPropertyName("last-at")]
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpValueOption<System.DateTimeOffset> LastAt
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.lastSeenAt;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<string> lastVersionTag;

    [JsonPropertyName("last-version")]
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpValueOption<string> LastVersion
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.lastVersionTag;
        }
    }

    /// <summary>
    /// Dismissed takes part in equality but not in the first three ordering steps.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly bool isDismissed;

    [JsonPropertyName("dismissed")]
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public bool Dismissed
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.isDismissed;
        }
    }

    /// <summary>
    /// DynamicDependency tells the trimmer to keep this type's fields and properties, which the
    /// reflection-based JSON serializer reads.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof( TelemetryEventKindMetric))]
    public TelemetryEventKindMetric(FSharpValueOption<FeatureEventKind> feature, int usages, FSharpValueOption<System.DateTimeOffset> firstAt, FSharpValueOption<string> firstVersion, FSharpValueOption<System.DateTimeOffset> lastAt, FSharpValueOption<string> lastVersion, bool dismissed)
    {
        // All seven arguments are stored exactly as passed, with no validation or defaults.
        featureKind = feature;
        usageCount = usages;
        firstSeenAt = firstAt;
        firstVersionTag = firstVersion;
        lastSeenAt = lastAt;
        lastVersionTag = lastVersion;
        isDismissed = dismissed;
    }

    public override string ToString()
    {
        // "%+A" prints the record structurally with field names, which suits diagnostics but is
        // not a stable text format to parse.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<TelemetryEventKindMetric,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<TelemetryEventKindMetric, string>, Microsoft.FSharp.Core.Unit, string, string, TelemetryEventKindMetric>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders lexicographically: Feature first, then Usages, then FirstAt. After that,
    /// MetricComparison.CompareMetrics supplies the result.
    /// </summary>
    public int CompareTo(TelemetryEventKindMetric obj)
    {
        if ((object) this != null)
        {
            if (obj != null)
            {
                int num = 0;
                FSharpValueOption<FeatureEventKind> _this = this.Feature;
                FSharpValueOption<FeatureEventKind> _obj = obj.Feature;
                System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // Feature is compared through F#'s GenericComparer, which knows how to order value
                // options and the FeatureEventKind inside them.
                num = _this.CompareTo((object) _obj, comp);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num_1 = 0;
                    int _this_1 = this.Usages;
                    int _obj_1 = obj.Usages;
                    // Explicit branches avoid subtraction, so extreme counts cannot overflow: 3
                    // against 7 gives -1, and int.MaxValue against -1 gives 1, where subtraction
                    // would wrap to a negative number.
                    num_1 = _this_1 > _obj_1 ? 1 : (_this_1 < _obj_1 ? -1 : 0);
                    if (num_1 < 0)
                    {
                        return num_1;
                    }
                    else if (num_1 > 0)
                    {
                        return num_1;
                    }
                    else
                    {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        FSharpValueOption<System.DateTimeOffset> _this_2 = this.FirstAt;
                        FSharpValueOption<System.DateTimeOffset> _obj_2 = obj.FirstAt;
                        // Unlike the two steps above, only a negative FirstAt result returns at
                        // once here.
                        num_1 = _this_2.CompareTo((object) _obj_2, comp);
                        if (num_1 < 0)
                        {
                            return num_1;
                        }
                        else
                        {
                            // The FirstAt result, either zero or positive, is passed with both
                            // records to CompareMetrics, and its return value becomes the
                            // comparison result.
                            return MetricComparison.CompareMetrics(this, obj, num_1, null);
                        }
                    }
                }
            }
            else
            {
                // A non-null metric sorts after a null one.
                return 1;
            }
        }
        else
        {
            if (obj != null)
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
    /// The cast throws InvalidCastException when obj is another type; a null obj casts to null and
    /// yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((TelemetryEventKindMetric) obj);
    }

    /// <summary>
    /// Follows the same field order as CompareTo(TelemetryEventKindMetric), but uses the caller's
    /// comparer for Feature and FirstAt and passes it on to CompareMetricsWith.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        // The cast runs before any null check, so an argument of the wrong type throws before any
        // field is compared.
        TelemetryEventKindMetric _obj = ((TelemetryEventKindMetric) obj);
        if ((object) this != null)
        {
            if (((TelemetryEventKindMetric) obj) != null)
            {
                int num = 0;
                FSharpValueOption<FeatureEventKind> _this = this.Feature;
                FSharpValueOption<FeatureEventKind> _obj_1 = _obj.Feature;
                num = _this.CompareTo((object) _obj_1, comp);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    int num_1 = 0;
                    int _this_1 = this.Usages;
                    int _obj_2 = _obj.Usages;
                    num_1 = _this_1 > _obj_2 ? 1 : (_this_1 < _obj_2 ? -1 : 0);
                    if (num_1 < 0)
                    {
                        return num_1;
                    }
                    else if (num_1 > 0)
                    {
                        return num_1;
                    }
                    else
                    {
                        FSharpValueOption<System.DateTimeOffset> _this_2 = this.FirstAt;
                        FSharpValueOption<System.DateTimeOffset> _obj_3 = _obj.FirstAt;
                        num_1 = _this_2.CompareTo((object) _obj_3, comp);
                        if (num_1 < 0)
                        {
                            return num_1;
                        }
                        else
                        {
                            return MetricComparison.CompareMetricsWith(comp, this, _obj, num_1, null);
                        }
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (((TelemetryEventKindMetric) obj) != null)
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
    /// Hashing is handed entirely to MetricComparison.HashMetric with the caller's comparer.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if ((object) this != null)
        {
            return MetricComparison.HashMetric(comp, this, null);
        }
        else
        {
            return 0;
        }
    }

    public override int GetHashCode()
    {
        // Passes F#'s GenericEqualityComparer into the structural overload, so both hashing entry
        // points go through HashMetric.
        return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Field comparison is handed to MetricComparison.MetricsEqual with the given comparer; a null
    /// obj gives false.
    /// </summary>
    public bool Equals(TelemetryEventKindMetric obj, System.Collections.IEqualityComparer comp)
    {
        if ((object) this != null)
        {
            if (obj != null)
            {
                return MetricComparison.MetricsEqual(this, obj, comp, null);
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        // A null or non-metric argument returns false instead of throwing, unlike
        // CompareTo(object).
        TelemetryEventKindMetric _obj = (obj as TelemetryEventKindMetric);
        if (_obj != null)
        {
            return this.Equals(_obj, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Checks fields in declaration order, stops at the first mismatch, and does not call
    /// MetricComparison. For example, ValueSome "1.2" matches ValueSome "1.2" but not ValueNone.
    /// </summary>
    public bool Equals(TelemetryEventKindMetric obj)
    {
        if ((object) this != null)
        {
            if (obj != null)
            {
                // Value options are compared with F#'s generic equality, so the payloads inside
                // ValueSome are compared by value.
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<FeatureEventKind>>(this.featureKind, obj.featureKind))
                {
                    if (this.usageCount == obj.usageCount)
                    {
                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<System.DateTimeOffset>>(this.firstSeenAt, obj.firstSeenAt))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<string>>(this.firstVersionTag, obj.firstVersionTag))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<System.DateTimeOffset>>(this.lastSeenAt, obj.lastSeenAt))
                                {
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<string>>(this.lastVersionTag, obj.lastVersionTag))
                                    {
                                        // Every earlier field has matched, so Dismissed alone
                                        // decides: two metrics that differ only in true against
                                        // false are unequal.
                                        return this.isDismissed == obj.isDismissed;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    public override bool Equals(object obj)
    {
        // `as` yields null for a null or foreign argument, which leads to false.
        TelemetryEventKindMetric _obj = (obj as TelemetryEventKindMetric);
        if (_obj != null)
        {
            return this.Equals(_obj);
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// TelemetryObject identifies the target of an event by Id and ObjectType; equality, hashing and
/// ordering all use exactly these two fields.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[System.Serializable]
public sealed class TelemetryObject : System.IEquatable<TelemetryObject>, System.Collections.IStructuralEquatable, System.IComparable<TelemetryObject>, System.IComparable, System.Collections.IStructuralComparable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string objectId;

    /// <summary>
    /// StringLength(8) caps Id at eight characters only when DataAnnotations validation runs; the
    /// constructor does not enforce it.
    /// </summary>
    [StringLength(8)]
    [JsonPropertyName("id")]
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Id
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.objectId;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly ObjectType objectType;

    /// <summary>
    /// JsonStringEnumConverter writes Type as the enum member name instead of its number, and reads
    /// names back.
    /// </summary>
    [JsonConverter(typeof (JsonStringEnumConverter))]
    [JsonPropertyName("type")]
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ObjectType Type
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.objectType;
        }
    }

    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof( TelemetryObject))]
    public TelemetryObject(string id, ObjectType type)
    {
        // The id is stored as passed, null included; later comparisons, hashing and equality all
        // tolerate a null Id.
        objectId = id;
        objectType = type;
    }

    public override string ToString()
    {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<TelemetryObject,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<TelemetryObject, string>, Microsoft.FSharp.Core.Unit, string, string, TelemetryObject>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by Id first and uses Type only to break ties between equal Ids.
    /// </summary>
    public int CompareTo(TelemetryObject obj)
    {
        if ((object) this != null)
        {
            if (obj != null)
            {
                int num = 0;
                string _this = this.Id;
                string _obj = obj.Id;
                // Ordinal comparison works on UTF-16 code units regardless of culture, so "B" (66)
                // sorts before "a" (97), and a null Id sorts before any non-null Id.
                num = string.CompareOrdinal(_this, _obj);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    ObjectType _this_1 = this.Type;
                    ObjectType _obj_1 = obj.Type;
                    // Type is compared by its underlying value cast to uint; for example, values 1
                    // and 2 give -1.
                    return ((uint) _this_1 > (uint) _obj_1) ? 1 : (((uint) _this_1 < (uint) _obj_1) ? -1 : 0);
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public int CompareTo(object obj)
    {
        return this.CompareTo((TelemetryObject) obj);
    }

    /// <summary>
    /// Produces the same result as CompareTo(TelemetryObject); comp is never consulted, because
    /// both fields use fixed comparisons.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        // Casting first means an argument of another type throws InvalidCastException.
        TelemetryObject _obj = ((TelemetryObject) obj);
        if ((object) this != null)
        {
            if (((TelemetryObject) obj) != null)
            {
                int num = 0;
                string _this = this.Id;
                string _obj_1 = _obj.Id;
                num = string.CompareOrdinal(_this, _obj_1);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    ObjectType _this_1 = this.Type;
                    ObjectType _obj_2 = _obj.Type;
                    return ((uint) _this_1 > (uint) _obj_2) ? 1 : (((uint) _this_1 < (uint) _obj_2) ? -1 : 0);
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (((TelemetryObject) obj) != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        // The comparer argument is ignored; the hash is built from Type, then Id.
        if ((object) this != null)
        {
            int num = 0;
            // Each step computes num = -1640531527 + value + (num << 6) + (num >> 2). Starting
            // from 0 with an underlying Type of 2, this gives -1640531525. Overflow wraps rather
            // than throwing in the default unchecked context.
            num = ((-1640531527) + (((int) this.Type) + (((num << 6)) + ((num >> 2)))));
            var _this = this.Id;
            // A null Id contributes 0 and does not throw. string.GetHashCode is randomized per
            // process, so these hashes must not be stored or compared across runs.
            num = ((-1640531527) + (((_this != null) ? _this.GetHashCode() : 0) + (((num << 6)) + ((num >> 2)))));
            return num;
        }
        else
        {
            return 0;
        }
    }

    public override int GetHashCode()
    {
        return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// comp is unused. string.Equals compares ordinally, which matches CompareOrdinal, so equal
    /// objects also compare as 0.
    /// </summary>
    public bool Equals(TelemetryObject obj, System.Collections.IEqualityComparer comp)
    {
        if ((object) this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.Id, obj.Id))
                {
                    return this.Type == obj.Type;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        // A null or foreign argument gives false instead of the InvalidCastException that
        // CompareTo(object) raises.
        TelemetryObject _obj = (obj as TelemetryObject);
        if (_obj != null)
        {
            return this.Equals((_obj), comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same two-field check as the structural overload: ordinal Id equality first, then Type.
    /// </summary>
    public bool Equals(TelemetryObject obj)
    {
        if ((object) this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.Id, obj.Id))
                {
                    return this.Type == obj.Type;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    public override bool Equals(object obj)
    {
        // Falls back to false for null or any type other than TelemetryObject.
        TelemetryObject _obj = (obj as TelemetryObject);
        if (_obj != null)
        {
            return this.Equals((_obj));
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// TelemetryEvent is one recorded event. It has no equality or ordering members, so Equals and
/// GetHashCode are the reference-based ones inherited from object.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[System.Serializable]
[Microsoft.FSharp.Core.NoEquality]
[Microsoft.FSharp.Core.NoComparison]
public sealed class TelemetryEvent
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly System.Ulid eventId;

    [JsonPropertyName("id")]
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public System.Ulid Id
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.eventId;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string eventName;

    /// <summary>
    /// MaxLength(80) bounds Name only when DataAnnotations validation runs; the constructor accepts
    /// any length or null.
    /// </summary>
    [MaxLength(80)]
    [JsonPropertyName("name")]
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Name
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.eventName;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<string> workspaceIdValue;

    /// <summary>
    /// An optional workspace id, ValueNone when absent; the eight-character limit matches
    /// TelemetryObject.Id.
    /// </summary>
    [StringLength(8)]
    [JsonPropertyName("workspace")]
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpValueOption<string> WorkspaceId
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.workspaceIdValue;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpValueOption<TelemetryObject> eventObject;

    /// <summary>
    /// ValueNone when the event is not tied to a particular object; otherwise it holds a
    /// TelemetryObject with its own id and type.
    /// </summary>
    [JsonPropertyName("object")]
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpValueOption<TelemetryObject> Object
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.eventObject;
        }
    }

    /// <summary>
    /// Declared as object, so any value can be stored, including null.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly object eventArguments;

    /// <summary>
    /// System.Text.Json serializes an object-typed property by its runtime type, so whatever is
    /// stored here decides the JSON shape under "arguments".
    /// </summary>
    [JsonPropertyName("arguments")]
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public object Arguments
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.eventArguments;
        }
    }

    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof( TelemetryEvent))]
    public TelemetryEvent(System.Ulid id, string name, FSharpValueOption<string> workspaceId, FSharpValueOption<TelemetryObject> @object, object arguments)
    {
        // Fields are stored as passed, with no validation; the attributes above apply only when a
        // validator is run.
        eventId = id;
        eventName = name;
        workspaceIdValue = workspaceId;
        eventObject = @object;
        eventArguments = arguments;
    }

    public override string ToString()
    {
        // Structural "%+A" output includes Arguments printed in F#'s generic format, so large
        // argument objects produce long strings.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<TelemetryEvent,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<TelemetryEvent, string>, Microsoft.FSharp.Core.Unit, string, string, TelemetryEvent>("%+A")).Invoke(this);
    }
}
