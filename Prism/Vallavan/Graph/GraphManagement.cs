/*
 * Holds, for three kinds of object, sets of frozen lookup tables that map an integer key, or a
 * declaration key for the data-item and field-validation tables, to an integer value. There is one
 * record each for reports, XML ports and queries. Each record gets its tables through its
 * constructor, which stores the given dictionaries by reference, and exposes them through get-only
 * properties. All three types share the same equality and hashing scheme: equality compares fields
 * in declaration order with FSharp.Core generic equality, and hashing folds the fields from last
 * to first into one integer. Because equality and hashing depend on the tables held, an index used
 * as a hashed key must keep the same field references while stored.
 */
namespace Vallavan.Graph
{
    using Microsoft.FSharp.Core;

    /// <summary>
    /// Record of four lookups for reports: three tables keyed by integers and one, DataItem, keyed
    /// by DeclarationNameDispatchKey. The numbered CompilationMapping on each property (0 to 3)
    /// gives the field order that FSharp.Core reflection and formatting use, and it matches the
    /// constructor parameter order.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ReportDispatchIndex : System.IEquatable<ReportDispatchIndex>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so only the properties show. They are
        /// internal and not readonly, so code in the same assembly can replace a table, and that
        /// changes the hash of an index already stored in a hashed collection.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> RunLookup;

        /// <summary>
        /// Returns the stored reference itself, so every caller shares the one table; a
        /// FrozenDictionary offers no mutating members, so sharing cannot change its contents.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Run { [System.Diagnostics.DebuggerNonUserCode] get => RunLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> RequestPageLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public System.Collections.Frozen.FrozenDictionary<int, int> RequestPage { [System.Diagnostics.DebuggerNonUserCode] get => RequestPageLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> ExecuteLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Execute { [System.Diagnostics.DebuggerNonUserCode] get => ExecuteLookup; }

        /// <summary>
        /// The only table in this record not keyed by an int, so its lookups depend on the equality
        /// and hashing of DeclarationNameDispatchKey.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<DeclarationNameDispatchKey, int> DataItemLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public System.Collections.Frozen.FrozenDictionary<DeclarationNameDispatchKey, int> DataItem { [System.Diagnostics.DebuggerNonUserCode] get => DataItemLookup; }

        /// <summary>
        /// The DynamicDependency attribute keeps every public and non-public field and property of
        /// this type from being trimmed whenever the constructor is kept, since the %+A formatting
        /// in ToString reads them by reflection at run time.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields, typeof(ReportDispatchIndex))]
        public ReportDispatchIndex(System.Collections.Frozen.FrozenDictionary<int, int> run, System.Collections.Frozen.FrozenDictionary<int, int> requestPage, System.Collections.Frozen.FrozenDictionary<int, int> execute, System.Collections.Frozen.FrozenDictionary<DeclarationNameDispatchKey, int> dataItem)
        {
            // Arguments are stored as given, with no null check; the caller and this record then
            // hold references to the same tables.
            this.RunLookup = run;
            this.RequestPageLookup = requestPage;
            this.ExecuteLookup = execute;
            this.DataItemLookup = dataItem;
        }

        /// <summary>
        /// Builds an FSharp.Core %+A printer on each call and formats the record with it, walking
        /// the dictionary contents, so the cost of the call grows with the size of the tables.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<ReportDispatchIndex, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ReportDispatchIndex, string>, Unit, string, string, ReportDispatchIndex>("%+A")).Invoke(this);

        /// <summary>
        /// Hash used through IStructuralEquatable; each field's hash comes from the supplied
        /// comparer, so two comparers can give different results for the same index.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Starting at zero means the shifts in the first step add nothing, so after it the
            // running value is just the constant plus the DataItem hash.
            int hashArg = 0;
            // Each step computes constant + fieldHash + (hashArg << 6) + (hashArg >> 2), wrapping
            // on overflow in an unchecked context. For example, a running value of 4 and a field
            // hash of 10 give the constant plus 10 + 256 + 1, that is constant + 267. Fields are
            // folded from DataItem back to Run, so swapping two tables of equal hash still changes
            // the result.
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, DataItemLookup) + ((hashArg << 6) + (hashArg >> 2)));
            // On a negative running value, >> is an arithmetic shift in C#, so the sign bit is
            // copied into the high bits of the shifted term.
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ExecuteLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RequestPageLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RunLookup) + ((hashArg << 6) + (hashArg >> 2)));
            return hashArg;
        }

        /// <summary>
        /// Delegates to the comparer overload with FSharp.Core's generic equality comparer, so the
        /// parameterless hash uses the same per-field generic hashing as the structural overload.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Structural equality with a supplied comparer, reached when the index is compared through
        /// IStructuralEquatable, for instance as part of another structural value.
        /// </summary>
        public bool Equals(ReportDispatchIndex obj, System.Collections.IEqualityComparer comp)
            {
                // A null argument is unequal, which also keeps the later reads of obj's fields
                // from throwing.
                if (obj == null)
                    return false ;
                // Compares Run, RequestPage and Execute in that order and returns false at the
                // first mismatch without touching the remaining tables; once all three match, the
                // DataItem comparison alone decides the result.
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RunLookup, obj.RunLookup))
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RequestPageLookup, obj.RequestPageLookup))
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ExecuteLookup, obj.ExecuteLookup))
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, DataItemLookup, obj.DataItemLookup) ;
                        else
                            return false ;
                    else
                        return false ;
                else
                    return false ;
            }

        /// <summary>
        /// A null or an object of another type fails the pattern and gives false before any field
        /// is compared.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is ReportDispatchIndex a && Equals(a, comp);

        /// <summary>
        /// Uses the ER equality intrinsic instead of a caller's comparer, so the outcome depends
        /// only on the two records' tables.
        /// </summary>
        public bool Equals(ReportDispatchIndex obj)
            {
                if (obj == null)
                    return false ;
                // Same order and short-circuit as the comparer overload: Run, RequestPage,
                // Execute, then DataItem.
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(RunLookup, obj.RunLookup))
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(RequestPageLookup, obj.RequestPageLookup))
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(ExecuteLookup, obj.ExecuteLookup))
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<DeclarationNameDispatchKey, int>>(DataItemLookup, obj.DataItemLookup) ;
                        else
                            return false ;
                    else
                        return false ;
                else
                    return false ;
            }

        /// <summary>
        /// Sends object-typed comparisons, including those made by hashed collections with the
        /// default comparer, to the typed overload.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is ReportDispatchIndex a && Equals(a);
    }

    /// <summary>
    /// Record of five lookups for XML ports: Run and RequestPage as in the report index, separate
    /// Import and Export tables in place of Execute, and a FieldValidation table keyed by
    /// DeclarationIdDispatchKey rather than a name key.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class XmlPortDispatchIndex : System.IEquatable<XmlPortDispatchIndex>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Hidden, assembly-writable backing field as in the report index; the numbered
        /// CompilationMapping entries (0 to 4) must stay aligned with the constructor parameter
        /// order.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> RunLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Run { [System.Diagnostics.DebuggerNonUserCode] get => RunLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> RequestPageLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public System.Collections.Frozen.FrozenDictionary<int, int> RequestPage { [System.Diagnostics.DebuggerNonUserCode] get => RequestPageLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> ImportLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Import { [System.Diagnostics.DebuggerNonUserCode] get => ImportLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> ExportLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Export { [System.Diagnostics.DebuggerNonUserCode] get => ExportLookup; }

        /// <summary>
        /// The only table in this record keyed by DeclarationIdDispatchKey, so its lookups,
        /// equality and hashing rely on that key type.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<DeclarationIdDispatchKey, int> FieldValidationLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public System.Collections.Frozen.FrozenDictionary<DeclarationIdDispatchKey, int> FieldValidation { [System.Diagnostics.DebuggerNonUserCode] get => FieldValidationLookup; }

        /// <summary>
        /// As with the report index, the DynamicDependency attribute keeps all fields and
        /// properties available for reflection-based formatting after trimming.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields, typeof(XmlPortDispatchIndex))]
        public XmlPortDispatchIndex(System.Collections.Frozen.FrozenDictionary<int, int> run, System.Collections.Frozen.FrozenDictionary<int, int> requestPage, System.Collections.Frozen.FrozenDictionary<int, int> import, System.Collections.Frozen.FrozenDictionary<int, int> export, System.Collections.Frozen.FrozenDictionary<DeclarationIdDispatchKey, int> fieldValidation)
        {
            // Stored in parameter order run, requestPage, import, export, fieldValidation. Passing
            // import and export the wrong way round would still be accepted because both are
            // int-keyed tables, but lookups would then read the wrong table.
            this.RunLookup = run;
            this.RequestPageLookup = requestPage;
            this.ImportLookup = import;
            this.ExportLookup = export;
            this.FieldValidationLookup = fieldValidation;
        }

        /// <summary>
        /// Same per-call %+A formatting as the report index, here printing five tables.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<XmlPortDispatchIndex, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<XmlPortDispatchIndex, string>, Unit, string, string, XmlPortDispatchIndex>("%+A")).Invoke(this);

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            int hashArg = 0;
            // Five folding steps, from FieldValidation back to Run. Each step shifts the running
            // value left by 6, so bits from the earliest-folded field are pushed highest and, once
            // they pass bit 31, drop off.
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<DeclarationIdDispatchKey, int>>(comp, FieldValidationLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ExportLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ImportLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RequestPageLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RunLookup) + ((hashArg << 6) + (hashArg >> 2)));
            return hashArg;
        }

        /// <summary>
        /// Parameterless hash through FSharp.Core's generic equality comparer, covering all five
        /// tables.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(XmlPortDispatchIndex obj, System.Collections.IEqualityComparer comp)
            {
                // Null is unequal and stops before any field of obj is read.
                if (obj == null)
                    return false ;
                // Checks Run, RequestPage, Import and Export in turn, returning false at the first
                // table that differs; FieldValidation decides the result only when the other four
                // match.
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RunLookup, obj.RunLookup))
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RequestPageLookup, obj.RequestPageLookup))
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ImportLookup, obj.ImportLookup))
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ExportLookup, obj.ExportLookup))
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<DeclarationIdDispatchKey, int>>(comp, FieldValidationLookup, obj.FieldValidationLookup) ;
                            else
                                return false ;
                        else
                            return false ;
                    else
                        return false ;
                else
                    return false ;
            }

        /// <summary>
        /// A non-matching type or null gives false without calling the typed overload.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is XmlPortDispatchIndex a && Equals(a, comp);

        /// <summary>
        /// Comparer-free equality over the same five fields, using the ER intrinsic.
        /// </summary>
        public bool Equals(XmlPortDispatchIndex obj)
            {
                if (obj == null)
                    return false ;
                // Same five-field order and early exit as the comparer overload.
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(RunLookup, obj.RunLookup))
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(RequestPageLookup, obj.RequestPageLookup))
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(ImportLookup, obj.ImportLookup))
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(ExportLookup, obj.ExportLookup))
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<DeclarationIdDispatchKey, int>>(FieldValidationLookup, obj.FieldValidationLookup) ;
                            else
                                return false ;
                        else
                            return false ;
                    else
                        return false ;
                else
                    return false ;
            }

        /// <summary>
        /// Routes object-typed comparisons to the typed overload so boxed comparisons and the
        /// default comparer agree with it.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is XmlPortDispatchIndex a && Equals(a);
    }

    /// <summary>
    /// Record of four lookups for queries, all keyed by integers: Run, Open, Execute and
    /// ReadColumns, with no declaration-keyed table.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class QueryDispatchIndex : System.IEquatable<QueryDispatchIndex>, System.Collections.IStructuralEquatable
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> RunLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Run { [System.Diagnostics.DebuggerNonUserCode] get => RunLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> OpenLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Open { [System.Diagnostics.DebuggerNonUserCode] get => OpenLookup; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> ExecuteLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public System.Collections.Frozen.FrozenDictionary<int, int> Execute { [System.Diagnostics.DebuggerNonUserCode] get => ExecuteLookup; }

        /// <summary>
        /// Last field of the record, so it is compared last in Equals but folded first into the
        /// hash.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Collections.Frozen.FrozenDictionary<int, int> ReadColumnsLookup;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public System.Collections.Frozen.FrozenDictionary<int, int> ReadColumns { [System.Diagnostics.DebuggerNonUserCode] get => ReadColumnsLookup; }

        /// <summary>
        /// Keeps the fields and properties of this type for reflection after trimming, as for the
        /// other two records.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields, typeof(QueryDispatchIndex))]
        public QueryDispatchIndex(System.Collections.Frozen.FrozenDictionary<int, int> run, System.Collections.Frozen.FrozenDictionary<int, int> open, System.Collections.Frozen.FrozenDictionary<int, int> execute, System.Collections.Frozen.FrozenDictionary<int, int> readColumns)
        {
            // All four parameters have the same type, FrozenDictionary<int, int>, so the argument
            // order is not checked by types: passing open and execute the wrong way round is
            // accepted and silently swaps the tables.
            this.RunLookup = run;
            this.OpenLookup = open;
            this.ExecuteLookup = execute;
            this.ReadColumnsLookup = readColumns;
        }

        /// <summary>
        /// Formats through %+A like the other records, listing the four integer-keyed tables.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<QueryDispatchIndex, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<QueryDispatchIndex, string>, Unit, string, string, QueryDispatchIndex>("%+A")).Invoke(this);

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            int hashArg = 0;
            // With a hypothetical ReadColumns hash of 0, this first step yields just the constant.
            // The next step then adds the Execute hash plus the constant shifted left by 6 and
            // right by 2.
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ReadColumnsLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ExecuteLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, OpenLookup) + ((hashArg << 6) + (hashArg >> 2)));
            hashArg = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RunLookup) + ((hashArg << 6) + (hashArg >> 2)));
            return hashArg;
        }

        /// <summary>
        /// Parameterless hash through FSharp.Core's generic equality comparer, so it depends only
        /// on the four tables.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(QueryDispatchIndex obj, System.Collections.IEqualityComparer comp)
            {
                // Null is unequal, which protects the field reads on obj that follow.
                if (obj == null)
                    return false ;
                // Compares Run, Open, Execute and ReadColumns in that order, stopping at the first
                // table that differs.
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, RunLookup, obj.RunLookup))
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, OpenLookup, obj.OpenLookup))
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ExecuteLookup, obj.ExecuteLookup))
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(comp, ReadColumnsLookup, obj.ReadColumnsLookup) ;
                        else
                            return false ;
                    else
                        return false ;
                else
                    return false ;
            }

        /// <summary>
        /// A null or an object of another type gives false before any table is compared.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is QueryDispatchIndex a && Equals(a, comp);

        /// <summary>
        /// Comparer-free variant using the ER intrinsic on the same four fields.
        /// </summary>
        public bool Equals(QueryDispatchIndex obj)
            {
                if (obj == null)
                    return false ;
                // Same order and early exit as the comparer overload, ending with ReadColumns.
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(RunLookup, obj.RunLookup))
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(OpenLookup, obj.OpenLookup))
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(ExecuteLookup, obj.ExecuteLookup))
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Frozen.FrozenDictionary<int, int>>(ReadColumnsLookup, obj.ReadColumnsLookup) ;
                        else
                            return false ;
                    else
                        return false ;
                else
                    return false ;
            }

        /// <summary>
        /// Sends object-typed comparisons, including those from hashed collections, to the typed
        /// overload.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is QueryDispatchIndex a && Equals(a);
    }
}
