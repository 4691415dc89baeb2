/*
 * Models four kinds of fatal workspace error as a closed F# union: a module Guid with a list of
 * WorkspaceDiscovery values, a dependency ModuleRef with a VersionConstraintsConflict, an empty
 * workspace, and a list of exceptions. Each instance carries an integer tag fixed by its case
 * constructor, from 0 to 3. The case checks, hashing and equality all branch on that tag or on the
 * runtime subclass. Callers build values through the New… factories or the shared EmptyWorkspace
 * instance. They then compare them, with Equals for full structural identity or EquivalentTo for a
 * looser same-problem test, or turn them into text with PrettyPrint. The nested debug-view classes
 * only expose case fields to the debugger.
 */
namespace Vallavan.Workspace;

/// <summary>
/// The SumType mapping lets FSharp.Core reflection and %A printing treat this class as a union with
/// cases. RequireQualifiedAccess makes F# callers write the type name before a case, as in
/// CriticalModuleError.EmptyWorkspace.
/// </summary>
[global::System.Serializable]
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
[global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public class CriticalModuleError :
    global::System.IEquatable<CriticalModuleError>, 
    global::System.Collections.IStructuralEquatable {
    /// <summary>
    /// Case number set once by the constructor: 0 DuplicateModuleId, 1 DependencyVersionConflict, 2
    /// EmptyWorkspace, 3 UnusableWorkspace. Equality casts obj to the subclass of this after only a
    /// tag match, so a subclass and its tag must always agree.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// EmptyWorkspace has no fields, so it has no subclass and one shared instance with tag 2
    /// serves every use. The fall-through branches of the members below treat anything not matched
    /// by a subclass test as this case.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CriticalModuleError _unique_EmptyWorkspace = new CriticalModuleError(2);

    /// <summary>
    /// DynamicDependency tells trimming tools to keep this type's fields, properties and nested
    /// types, which reflection-based %A printing reads at run time. Being internal, the constructor
    /// is reachable only inside this assembly, where the case subclasses and the singleton pass
    /// their fixed tags.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CriticalModuleError(int _tag)
    {
        this._tag = _tag;
    }

    /// <summary>
    /// Tag 0 factory. The union-case index in the mapping attribute matches the 0 that the
    /// DuplicateModuleId constructor passes to the base.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static CriticalModuleError NewDuplicateModuleId(global::System.Guid _originModuleId, global::Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> _files) => new DuplicateModuleId(_originModuleId, _files);

    /// <summary>
    /// The Is… properties compare Tag, not the runtime type, so they agree with the subclass tests
    /// elsewhere only because each subclass passes its own constant.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsDuplicateModuleId
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 0; }
    }

    /// <summary>
    /// Tag 1 factory. PrettyPrint later inspects which kind of VersionConstraintsConflict it holds
    /// to choose its message.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static CriticalModuleError NewDependencyVersionConflict(ModuleRef _dependencyModuleId, VersionConstraintsConflict _conflict) => new DependencyVersionConflict(_dependencyModuleId, _conflict);

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsDependencyVersionConflict
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 1; }
    }

    /// <summary>
    /// Every read returns the same object, so all EmptyWorkspace values are one reference as well
    /// as being equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static CriticalModuleError EmptyWorkspace
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_EmptyWorkspace; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsEmptyWorkspace
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 2; }
    }

    /// <summary>
    /// Tag 3 factory. The exception list may be empty; then the detailed PrettyPrint output holds
    /// only its header line.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static CriticalModuleError NewUnusableWorkspace(global::Microsoft.FSharp.Collections.FSharpList<global::System.Exception> item) => new UnusableWorkspace(item);

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsUnusableWorkspace
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 3; }
    }

    /// <summary>
    /// Public view of _tag, read by all four Is… properties.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return _tag;}
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    internal object __DebugDisplay()
    {
        // Feeds the DebuggerDisplay of this type and of every case subclass through FSharp.Core's
        // %A structured formatting, the same formatter ToString uses with a different format
        // string.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CriticalModuleError, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }
    public override string ToString()
    {
        // Structured %A output shows the case name and its fields, not the sentence PrettyPrint
        // builds.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CriticalModuleError, string>, global::Microsoft.FSharp.Core.Unit, string, string, CriticalModuleError>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Hash driven by the supplied comparer for each field, so it agrees with Equals(object,
    /// comparer) in comparer-aware collections. Each case with fields seeds an accumulator with its
    /// tag, then folds its fields from last to first as -1640531527 + (fieldHash + (acc &lt;&lt; 6)
    /// + (acc &gt;&gt; 2)). The sums wrap rather than throw in C#'s default unchecked context.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this is DuplicateModuleId)
        {
            // Seed 0 gives (0 << 6) + (0 >> 2) = 0, so the first step yields -1640531527 +
            // filesHash. The Guid hash is then mixed with that intermediate value.
            int num = 0;
            num = -1640531527 + (((DuplicateModuleId)this)._files.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ((DuplicateModuleId)this)._originModuleId) + ((num << 6) + (num >> 2)));
        }
        if (this is DependencyVersionConflict)
        {
            // Seed 1 gives (1 << 6) + (1 >> 2) = 64 + 0 = 64, so the conflict enters as
            // -1640531527 + conflictHash + 64 before the module ref is folded in.
            int num2 = 1;
            num2 = -1640531527 + (((DependencyVersionConflict)this)._conflict.GetHashCode(comp) + ((num2 << 6) + (num2 >> 2)));
            return -1640531527 + (((DependencyVersionConflict)this)._dependencyModuleId.GetHashCode(comp) + ((num2 << 6) + (num2 >> 2)));
        }
        if (this is UnusableWorkspace)
        {
            // With a single field, seed 3 adds (3 << 6) + (3 >> 2) = 192 + 0, giving -1640531527 +
            // listHash + 192.
            int num3 = 3;
            return -1640531527 + (((UnusableWorkspace)this).item.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
        }
        // Only EmptyWorkspace gets here, and it has no fields, so its hash is just its tag, 2.
        return _tag;
    }

    /// <summary>
    /// Sealed so every case subclass hashes by the same rule. It passes FSharp.Core's generic
    /// comparer so that nested F# lists and unions hash structurally.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality that hands the caller's comparer down to every field, serving
    /// IStructuralEquatable. Tags are compared first, so values of different cases are unequal
    /// without reading any field. The casts of obj below therefore act on a value already known to
    /// be the same case.
    /// </summary>
    public bool Equals(CriticalModuleError obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return obj == null;
        }
        if (obj == null)
        {
            return false;
        }
        if (_tag != obj._tag)
        {
            return false;
        }
        if (this is DuplicateModuleId)
        {
            // The Guid is compared first, and the files list, which may be long, only when the ids
            // match.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ((DuplicateModuleId)this)._originModuleId, ((DuplicateModuleId)obj)._originModuleId))
            {
                Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> files = ((DuplicateModuleId)this)._files;
                Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> files2 = ((DuplicateModuleId)obj)._files;
                return files.Equals(files2, (global::System.Collections.IEqualityComparer)comp);
            }
            return false;
        }
        if (this is DependencyVersionConflict)
        {
            // The module ref is compared before the conflict. The comparer is passed on so nested
            // values follow the same rules.
            if (((DependencyVersionConflict)this)._dependencyModuleId.Equals(((DependencyVersionConflict)obj)._dependencyModuleId, (global::System.Collections.IEqualityComparer)comp))
            {
                VersionConstraintsConflict conflict = ((DependencyVersionConflict)this)._conflict;
                VersionConstraintsConflict conflict2 = ((DependencyVersionConflict)obj)._conflict;
                return conflict.Equals(conflict2, (global::System.Collections.IEqualityComparer)comp);
            }
            return false;
        }
        if (this is UnusableWorkspace)
        {
            Microsoft.FSharp.Collections.FSharpList<global::System.Exception> item = ((UnusableWorkspace)this).item;
            Microsoft.FSharp.Collections.FSharpList<global::System.Exception> item2 = ((UnusableWorkspace)obj).item;
            // The lists are compared element by element through the comparer, so counts and order
            // must match. System.Exception does not override Equals, so its elements in practice
            // must be the same exception objects.
            return item.Equals(item2, (global::System.Collections.IEqualityComparer)comp);
        }
        // Matching tags with no subclass match means EmptyWorkspace, which has no fields to
        // compare.
        return true;
    }

    /// <summary>
    /// Any object that is not a CriticalModuleError, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        return obj is CriticalModuleError objTyped
             && Equals(objTyped, comp);
    }

    /// <summary>
    /// Looser than Equals, for telling whether two errors report the same problem.
    /// DuplicateModuleId matches on the origin id alone. DependencyVersionConflict needs both
    /// fields equal under FSharp.Core's generic comparer. Any two UnusableWorkspace values match,
    /// and EmptyWorkspace matches only EmptyWorkspace. Mixed cases fall through to false.
    /// </summary>
    public bool EquivalentTo(CriticalModuleError that)
    {
        if (this is DuplicateModuleId)
        {
            if (that is DuplicateModuleId)
            {
                global::System.Guid _originModuleId = ((DuplicateModuleId)that)._originModuleId;
                global::System.Guid originModuleId = ((DuplicateModuleId)this)._originModuleId;
                // Plain generic equality on the two Guids. The files lists are never read, so the
                // same id reported with different files still counts as equivalent.
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(originModuleId, _originModuleId);
            }
        }
        else if (this is DependencyVersionConflict)
        {
            if (that is DependencyVersionConflict)
            {
                ModuleRef _dependencyModuleId = ((DependencyVersionConflict)that)._dependencyModuleId;
                VersionConstraintsConflict _conflict = ((DependencyVersionConflict)that)._conflict;
                ModuleRef _dependencyModuleId2 = ((DependencyVersionConflict)this)._dependencyModuleId;
                VersionConstraintsConflict _conflict2 = ((DependencyVersionConflict)this)._conflict;
                // The conflict is only compared once the module refs match; either mismatch gives
                // false.
                if (_dependencyModuleId2.Equals(_dependencyModuleId, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                {
                    return _conflict2.Equals(_conflict, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }
        else if (this is UnusableWorkspace)
        {
            if (that is UnusableWorkspace)
            {
                // Exception lists are ignored: one failure with a single exception and another
                // with three are still equivalent.
                return true;
            }
        }
        else if (that.IsEmptyWorkspace)
        {
            // Reached only when this is the tag-2 case. Here that is read without a type test, so
            // a null argument throws NullReferenceException instead of yielding false.
            return true;
        }

        // Reached when this has fields but that is a different case, for example DuplicateModuleId
        // against EmptyWorkspace.
        return false;
    }

    /// <summary>
    /// Builds a readable message; detailed changes only the UnusableWorkspace text, adding each
    /// exception and its stack trace. The first three cases are tested by type or tag. Whatever is
    /// left is taken as UnusableWorkspace and cast to it.
    /// </summary>
    public string PrettyPrint(bool detailed)
    {
        if (this is DuplicateModuleId)
        {
            global::System.Guid _originModuleId = ((DuplicateModuleId)this)._originModuleId;
            // The %P() slot is filled from the object array, so the message names the duplicated
            // Guid but not the files.
            return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(new global::Microsoft.FSharp.Core.PrintfFormat<string, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Guid>("Duplicate module %P()", new object[] { _originModuleId }, null));
        }

        if (this is DependencyVersionConflict)
        {
            ModuleRef _dependencyModuleId = ((DependencyVersionConflict)this)._dependencyModuleId;
            VersionConstraintsConflict _conflict = ((DependencyVersionConflict)this)._conflict;
            string item;
            // Only ExactVersionBelowTopMinimumVersion prints its data. Its two constraints fill
            // the two %P() slots in the order exact, then min.
            if (_conflict is VersionConstraintsConflict.ExactVersionBelowTopMinimumVersion)
            {
                VersionConstraintsConflict.ExactVersionBelowTopMinimumVersion exactVersionBelowTopMinimumVersion = (VersionConstraintsConflict.ExactVersionBelowTopMinimumVersion)_conflict;
                TraceableVersionConstraint min = exactVersionBelowTopMinimumVersion._min;
                TraceableVersionConstraint exact = exactVersionBelowTopMinimumVersion._exact;
                item = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(new global::Microsoft.FSharp.Core.PrintfFormat<string, global::Microsoft.FSharp.Core.Unit, string, string, System.Tuple<TraceableVersionConstraint, TraceableVersionConstraint>>("Cannot add constraint for version %P() as it is below top minimum version %P()", new object[] { exact, min }, null));
            }
            else
            {
                // MultipleExactVersions prints a fixed text. Every other conflict kind is reported
                // with the unconstrained text.
                item = ((!(_conflict is VersionConstraintsConflict.MultipleExactVersions)) ? "Unconstrained (expected at least one version constraint)" : "Multiple exact versions");
            }

            // The conflict text follows the dependency's module ref, as in "Dependency version
            // conflict for dependency on X: Multiple exact versions".
            return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(new global::Microsoft.FSharp.Core.PrintfFormat<string, global::Microsoft.FSharp.Core.Unit, string, string, System.Tuple<ModuleRef, string>>("Dependency version conflict for dependency on %P(): %P()", new object[] { _dependencyModuleId, item }, null));
        }

        if (IsEmptyWorkspace)
        {
            return "Workspace is empty - nothing to do";
        }

        // Only UnusableWorkspace remains for values built through the factories, so this cast
        // holds for them.
        Microsoft.FSharp.Collections.FSharpList<global::System.Exception> item2 = ((UnusableWorkspace)this).item;
        if (detailed)
        {
            global::System.Text.StringBuilder obj = new global::System.Text.StringBuilder();
            global::System.Text.StringBuilder stringBuilder = obj.AppendLine("Workspace is unusable - errors:");
            // Walks the immutable list from head to tail. For an empty list the body never runs
            // and the result is the header line alone.
            for (Microsoft.FSharp.Collections.FSharpList<global::System.Exception> fSharpList = item2; !fSharpList.IsEmpty; fSharpList = fSharpList.Tail)
            {
                global::System.Exception headOrDefault = fSharpList.HeadOrDefault;
                stringBuilder = obj.AppendLine(((object)headOrDefault).ToString());
                // StackTrace is null for an exception that was never thrown, and
                // StringBuilder.AppendLine then writes just a line break.
                stringBuilder = obj.AppendLine(headOrDefault.StackTrace);
                // Separator after each exception, the last one included.
                stringBuilder = obj.AppendLine("====");
            }

            return ((object)obj).ToString();
        }

        // The short form drops the exceptions and their count.
        return "Workspace is unusable";
    }

    /// <summary>
    /// Typed equality used by Equals(object) and IEquatable. It keeps the tag check before any
    /// cast, like the comparer overload. The Guid and list fields use FSharp.Core's ER-mode generic
    /// equality, and the module ref and conflict use their own Equals, with no comparer passed in.
    /// </summary>
    public bool Equals(CriticalModuleError obj)
    {
        if (this == null)
        {
            return obj == null;
        }
        if (obj != null)
        {
            if (_tag == obj._tag)
            {
                if (this is DuplicateModuleId duplicateModuleId)
                {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(duplicateModuleId._originModuleId, ((DuplicateModuleId)obj)._originModuleId) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(duplicateModuleId._files, ((DuplicateModuleId)obj)._files);
                }

                if (this is DependencyVersionConflict dependencyVersionConflict)
                {
                    return dependencyVersionConflict._dependencyModuleId.Equals(((DependencyVersionConflict)obj)._dependencyModuleId) && dependencyVersionConflict._conflict.Equals(((DependencyVersionConflict)obj)._conflict);
                }

                if (this is UnusableWorkspace unusableWorkspace)
                {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(unusableWorkspace.item, ((UnusableWorkspace)obj).item);
                }

                // Equal tags without a subclass match mean EmptyWorkspace, which has no fields.
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Sealed like GetHashCode. A type test sends any CriticalModuleError to the typed Equals; null
    /// and other types give false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        return obj is CriticalModuleError objTyped
            && Equals(objTyped);
    }

    /// <summary>
    /// Case for tag 0, holding a module Guid and a list of WorkspaceDiscovery values. PrettyPrint
    /// and EquivalentTo use only the Guid, while Equals and GetHashCode cover both fields.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(DuplicateModuleIdDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class DuplicateModuleId :
        CriticalModuleError {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.Guid _originModuleId;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> _files;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DuplicateModuleId(global::System.Guid _originModuleId, global::Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> _files) : base(0)
        {
            this._originModuleId = _originModuleId;
            this._files = _files;
        }
        
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::System.Guid originModuleId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _originModuleId; }
        }
        
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> files
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _files; }
        }
    }

    /// <summary>
    /// Case for tag 1, pairing a dependency's ModuleRef with its VersionConstraintsConflict. Both
    /// fields take part in Equals, GetHashCode and EquivalentTo.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(DependencyVersionConflictDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class DependencyVersionConflict :
        CriticalModuleError {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModuleRef _dependencyModuleId;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly VersionConstraintsConflict _conflict;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DependencyVersionConflict(ModuleRef _dependencyModuleId, VersionConstraintsConflict _conflict) : base(1)
        {
            this._dependencyModuleId = _dependencyModuleId;
            this._conflict = _conflict;
        }
        
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public ModuleRef dependencyModuleId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _dependencyModuleId; }
        }
        
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public VersionConstraintsConflict conflict
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _conflict; }
        }
    }
    
    /// <summary>
    /// Case for tag 3, carrying a list of exceptions. Equals compares the list element by element,
    /// while EquivalentTo ignores it.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(UnusableWorkspaceDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class UnusableWorkspace :
        CriticalModuleError {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::System.Exception> item;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal UnusableWorkspace(global::Microsoft.FSharp.Collections.FSharpList<global::System.Exception> item) : base(3)
        {
            this.item = item;
        }

        /// <summary>
        /// The single unlabelled field is exposed as Item; the mapping attribute records it as
        /// field 0 of case 3.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.FSharp.Collections.FSharpList<global::System.Exception> Item
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return item; }
        }
    }

    /// <summary>
    /// Debugger proxy for DuplicateModuleId. The case's backing fields are hidden from the
    /// debugger, so the variables window shows these two properties instead.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    internal class DuplicateModuleIdDebugView
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal DuplicateModuleId _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public DuplicateModuleIdDebugView(DuplicateModuleId obj)
        {
            _obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::System.Guid originModuleId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _obj._originModuleId; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.FSharp.Collections.FSharpList<WorkspaceDiscovery> files
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _obj._files; }
        }
    }

    /// <summary>
    /// Debugger proxy for DependencyVersionConflict, exposing its module ref and conflict in place
    /// of the hidden fields.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    internal class DependencyVersionConflictDebugView
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal DependencyVersionConflict _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public DependencyVersionConflictDebugView(DependencyVersionConflict obj)
        {
            _obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public ModuleRef dependencyModuleId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _obj._dependencyModuleId; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public VersionConstraintsConflict conflict
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _obj._conflict; }
        }
    }

    /// <summary>
    /// Debugger proxy for UnusableWorkspace, exposing its exception list under the Item name.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    internal class UnusableWorkspaceDebugView
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal UnusableWorkspace _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CriticalModuleError))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public UnusableWorkspaceDebugView(UnusableWorkspace obj)
        {
            // Keeps only a reference to the inspected value, and each property reads through it
            // when the debugger asks.
            _obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.FSharp.Collections.FSharpList<global::System.Exception> Item
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return _obj.item; }
        }
    }
}
